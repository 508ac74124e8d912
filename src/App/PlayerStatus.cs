/*
 * Player values kept in PlayerPrefs. Each getter returns a default when the key is absent, and
 * each setter writes without calling Save.
 */
using UnityEngine;
using System;
using I2.Loc;

namespace App
{
	/// <summary>
	/// 設定画面
	/// </summary>
	[AppUtil.TitleAttribute("ステータス")]
	public static class PlayerStatus
	{
		//▼ステータス
		[AppUtil.TitleAttribute("サンプル１")]
		[AppUtil.ArrayValueAttribute("LIST")]
		public static string Sample1
		{
			// Defaults to LIST[0], "A".
			get{ return PlayerPrefs.GetString ("Sample1", PlayerStatus.LIST [0]); }
			set {
				// Rejects anything not in LIST, such as "D". It logs an error and leaves the
				// stored value unchanged.
				if (Array.IndexOf (PlayerStatus.LIST, value) < 0) {
					Debug.LogError (value + "は存在しません");
					return;
				}
				PlayerPrefs.SetString ("Sample1", value);
			}
		}
		public static readonly string[] LIST = new string[]{"A","B","C"};

		[AppUtil.TitleAttribute("サンプル２")]
		public static int Sample2
		{
			get{ return PlayerPrefs.GetInt ("Sample2", 0); }
			set { PlayerPrefs.SetInt ("Sample2",value); }
		}

		[AppUtil.TitleAttribute("国")]
		public static string CountryName
		{
			get{ return PlayerPrefs.GetString ("CountryName", "日本"); }
			set { PlayerPrefs.SetString ("CountryName",value); }
		}

		[AppUtil.TitleAttribute("次のおしり")]
		public static DateTime NextTimeOsiri
		{
			// Stored as a tick-count string. The default "0" yields DateTime.MinValue.
			get{ return new DateTime (long.Parse (PlayerPrefs.GetString ("NextTimeOsiri", "0"))); }
			set { PlayerPrefs.SetString ("NextTimeOsiri",value.Ticks.ToString ()); }
		}

		[AppUtil.TitleAttribute("イベント回数")]
		public static int EventCount
		{
			get{ return PlayerPrefs.GetInt ("EventCount", 0); }
			set { PlayerPrefs.SetInt ("EventCount",value); }
		}
		//▲ステータス
	}
}
