/// <summary>
/// HELICOPTER is the rocket suit's index (suit 6); ACHIEVEMENT_REWARD is its level slot in
/// PlayerData (GameData.Item.Suit7), which the achievement unlock sets.
/// </summary>
public enum ITEM
{
    HELICOPTER = 6,
    ACHIEVEMENT_REWARD = (int)GameData.Item.Suit7,
}
