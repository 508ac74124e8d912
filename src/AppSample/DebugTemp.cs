using UnityEngine;
using I2.Loc;

namespace App
{
	/// <summary>
	/// 設定画面
	/// </summary>
	public static class DebugTemp
	{
		[AppUtil.TitleAttribute("DebugSample")]
		public static float Item2 { get;set;}
		[AppUtil.TitleAttribute("おしりの大きさ")]
		public static float Item7 { get;set;}
		static DebugTemp()
		{
			// Not kept in PlayerPrefs; it returns to 3 on every app start.
			Item2 = 3;
			Item7 = 1;
		}
	}
}
