// Stand-in for the AdMob ads plugin: shows no ads, only records whether the game asked for them to show.
public static class AdMobUnityPlugin
{
	public static bool AdsShown;

	public static void ShowAds()
	{
		AdsShown = true;
	}

	public static void HideAds()
	{
		AdsShown = false;
	}
}
