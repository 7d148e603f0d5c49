/// <summary>
/// PlayerData slots: SUIT1 is the first suit-level slot.
/// </summary>
public static class GemType
{
    public const int SUIT1 = (int)GameData.Item.Suit1;
}
