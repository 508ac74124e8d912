using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// 広告情報
	/// </summary>
	public static class AdInfo
	{
		/// <summary>
		/// 『Type』In_App & 広告ＩＤ
		/// </summary>
		public static readonly IDictionary<string, string[]> AD_ID = new Dictionary<string, string[]> () {
			{"AdMobBanner",new string[]{
					"ca-app-pub-3940256099942544~3347511713",		//広告IDAppleID
					"ca-app-pub-3940256099942544/6300978111"		//広告IDGoogleID
			}},
			{"AdMobRectangle",new string[]{
					"ca-app-pub-3940256099942544~3347511713",		//広告IDAppleID
					"ca-app-pub-3940256099942544/6300978111"		//広告IDGoogleID
			}},
			{"AdMobReward",new string[]{
					"ca-app-pub-3940256099942544~3347511713",		//広告IDAppleID
					"ca-app-pub-3940256099942544/5224354917"		//広告IDGoogleID
			}},
		};
	}
}
