/*
 * AdMob banner module: the first Show creates the banner at position 0,0, requests an ad and shows
 * it, and later calls only show it again. Hide does nothing until a banner exists.
 */
using GoogleMobileAds.Api;

/// <summary>
/// AdMobバナー
/// </summary>
public class AdModuleAdMob : AdModule
{
	private BannerView Banner;

	public AdModuleAdMob (string type)
	{
		Type = type;
	}

	public override void Show ()
	{
		if (Banner == null) {
			// [1]がGoogleの広告ID
			Banner = new BannerView (App.AdInfo.AD_ID [Type] [1], AdSize.Banner, 0, 0);
			Banner.LoadAd (new AdRequest.Builder ().Build ());
			// Set right after the request is sent, not when an ad arrives.
			IsLoaded = true;
		}
		Banner.Show ();
	}

	public override void Hide ()
	{
		if (Banner != null) {
			Banner.Hide ();
		}
	}
}
