/// <summary>
/// One value, Dungeon, which the scene sets on RoundController.
/// </summary>
public enum Theme
{
    Dungeon
}
