/// <summary>
/// Where a cross-promotion can appear. Global: SettingsPopup names it without importing Kanga.
/// </summary>
public enum CrossPromotionLocations
{
    FEATURED,
    AMBIENT,
    INTERSTITIAL,
    BOOT_INTERS,
    BANNER,
    SETTINGS,
}
