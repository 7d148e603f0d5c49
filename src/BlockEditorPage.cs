/// <summary>
/// The block editor page; its presence in a scene switches the stage to editing.
/// </summary>
public class BlockEditorPage : MonoSingleton<BlockEditorPage>
{
}
