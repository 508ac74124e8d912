using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// UnityAds
/// </summary>
public class AdModuleUnityAds : AdModule
{
	/// <summary>
	/// Setup.
	/// </summary>
	public AdModuleUnityAds ()
	{
		Type = "UnityAds";
	}

	public override void Show ()
	{
		// Cleared on every call, even when no rewarded video is ready; then nothing is shown and
		// no event is raised.
		IsRewarded = false;
		if(Advertisement.IsReady("rewardedVideo"))
		{
			ShowOptions options = new ShowOptions ();
			options.resultCallback = OnUnityAdsResult;
			Advertisement.Show("rewardedVideo", options);
		}
	}

	/// <summary>
	/// Determines whether this instance is ready.
	/// </summary>
	/// <returns><c>true</c> if this instance is ready; otherwise, <c>false</c>.</returns>
	public override bool IsReady()
	{
		IsLoaded = Advertisement.IsReady("rewardedVideo");
		return base.IsReady ();
	}

	/// <summary>
	/// Unitys the video ad completed.
	/// </summary>
	/// <param name="result">Result.</param>
	private void OnUnityAdsResult (ShowResult result)
	{
		switch(result)
		{
		// A finished video raises OnFinished before OnClosed; a skip only closes, and a failure
		// raises OnFailed without OnClosed.
		case ShowResult.Finished:
			OnEvent ("OnFinished");
			OnEvent ("OnClosed");
			break;
		case ShowResult.Skipped:
			OnEvent ("OnClosed");
			break;
		case ShowResult.Failed:
			OnEvent ("OnFailed");
			break;
		}
	}
}
