/// <summary>
/// The game's screens. The value is the index of the screen's prefab in ApolloScreenManager.
/// </summary>
public enum ScreenID
{
    START_SCREEN,
    GAMEPLAY_SCREEN,
    RESULT_SCREEN,
    CHALLENGES_MAP_SCREEN,
    SHOP_SCREEN
}
