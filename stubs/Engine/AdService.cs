// Stand-in for the ad service: there is no ad network here. Nothing is paid for, so ads are never
// turned off; a banner only keeps whether it shows, and a (blank) rewarded video is always ready.
public static class AdService
{
	public static bool bannerShown { get; private set; }
	public static bool adsRemovedPaid { get { return false; } }
	public static bool videoReady = true;

	public static void ShowBanner() { bannerShown = true; }
	public static void HideBanner() { bannerShown = false; }
}
