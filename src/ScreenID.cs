/// <summary>
/// Index into SpillzScreenManager.ScreenNames; the order must match it.
/// </summary>
public enum ScreenID
{
    NONE,
    START_SCREEN,
    GAMEPLAY_SCREEN,
    SHOP_SCREEN,
    CHALLENGES_SCREEN,
    ENDLESS_CUP_SELECTION_SCREEN,
    CHALLENGES_MAP_SCREEN,
}
