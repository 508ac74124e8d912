/*
 * Titled float values listed in DebugMenu.TypeList; the static constructor starts them at 3 and 1.
 */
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
		public static float DebugSample { get;set;}
		[AppUtil.TitleAttribute("おしりの大きさ")]
		public static float OsiriScale { get;set;}
		static DebugTemp()
		{
			DebugSample = 3;
			OsiriScale = 1;
		}
	}
}
