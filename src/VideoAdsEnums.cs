/// <summary>
/// Names the video ads tables: the default one first, then the variants of the ads test groups
/// (UserModel's adsConfigIndex picks one).
/// </summary>
public static class VideoAdsEnums
{
	public static readonly string[] fileNames = new string[] { "VideoAdsConfig", "VideoAdsConfig_a", "VideoAdsConfig_b" };
}
