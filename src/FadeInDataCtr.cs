/// <summary>
/// Scene singleton that supplies the shared wave node transforms read by Wave fade-ins.
/// </summary>
public class FadeInDataCtr : MonoSingleton<FadeInDataCtr>
{
    public UnityEngine.Transform[] m_waveNodes;

    private void OnDestroy()
    {
        UnityEngine.Object.Destroy(m_Instance);
    }
}
