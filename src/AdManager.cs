/*
 * Holds a lazily built list of ad modules, shows or hides every module whose Type contains the
 * given name, and passes module events to the OnEvent subscribers. Since matching is by substring,
 * one name can select several modules.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 広告管理
/// </summary>
public static class AdManager
{
	/// <summary>
	/// 広告のイベント（モジュール、イベント名）
	/// </summary>
	public static event Action<AdModule, string> OnEvent;

	private static List<AdModule> modules;

	public static IList<AdModule> Modules {
		get {
			// Built on first access and kept for the rest of the run: one Unity Ads module and one
			// AdMob banner typed "AdMobBanner".
			if (modules == null) {
				modules = new List<AdModule> () { new AdModuleUnityAds (), new AdModuleAdMob ("AdMobBanner") };
			}
			return modules;
		}
	}

	/// <summary>
	/// Typeに名前を含むモジュールを表示（準備はモジュールごとに確認）
	/// </summary>
	public static void Show (string name)
	{
		foreach (AdModule module in Modules) {
			// Contains is an ordinal, case-sensitive match, so "Banner" selects "AdMobBanner" but
			// "banner" does not.
			if (module.Type.Contains (name)) {
				module.Show ();
			}
		}
	}

	public static void Hide (string name)
	{
		foreach (AdModule module in Modules) {
			if (module.Type.Contains (name)) {
				module.Hide ();
			}
		}
	}

	public static void RaiseEvent (AdModule module, string eventName)
	{
		// With no subscribers the event is null, and calling it would throw.
		if (OnEvent != null) {
			OnEvent (module, eventName);
		}
	}
}
