/*
 * Settings kept in PlayerPrefs: each getter reads its key with a default, either game speed 1,
 * interval 5 minutes, time speed 1 or the build's default language, and each setter writes at
 * once. Nothing is cached, so every read goes to PlayerPrefs, and the Title attributes supply
 * display names.
 */
using UnityEngine;

namespace App
{
	/// <summary>
	/// 設定
	/// </summary>
	[AppUtil.TitleAttribute("設定")]
	public static class Settings
	{
		[AppUtil.TitleAttribute("ゲーム速度")]
		public static float GAME_SPEED
		{
			get{ return PlayerPrefs.GetFloat ("GAME_SPEED", 1); }
			set { PlayerPrefs.SetFloat ("GAME_SPEED",value); }
		}

		// おしりが来る間隔（分）
		[AppUtil.TitleAttribute("おしりの間隔（分）")]
		public static float INTERVAL
		{
			// Minutes; a value of 5 means a creature every 300 seconds.
			get{ return PlayerPrefs.GetFloat ("INTERVAL", 5); }
			set { PlayerPrefs.SetFloat ("INTERVAL",value); }
		}

		[AppUtil.TitleAttribute("時間の速度")]
		public static float TIME_SPEED
		{
			get{ return PlayerPrefs.GetFloat ("TIME_SPEED", 1); }
			set { PlayerPrefs.SetFloat ("TIME_SPEED",value); }
		}

		[AppUtil.TitleAttribute("言語")]
		public static string LANGUAGE
		{
			get{ return PlayerPrefs.GetString ("LANGUAGE", BuildInfo.LANG_DEFAULT); }
			set { PlayerPrefs.SetString ("LANGUAGE",value); }
		}
	}
}
