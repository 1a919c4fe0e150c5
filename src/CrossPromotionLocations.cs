/// <summary>
/// Cross-promotion slot names; boot passes INTERSTITIAL, BOOT_INTERS and BANNER to the
/// configuration calls. These are static, not const, fields.
/// </summary>
public static class CrossPromotionLocations
{
	public static string AMBIENT = "Ambient";
	public static string INTERSTITIAL = "Interstitial";
	public static string BANNER = "Banner";
	public static string BOOT_INTERS = "Boot";
    public static string FEATURED = "Feature";
    public static string SETTINGS = "Settings Popup";
}
