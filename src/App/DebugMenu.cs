using UnityEngine;
using System;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// DebugMenu
	/// </summary>
	public static class DebugMenu
	{
		//テキスト位置
		public static readonly TextAnchor GUIDETEXT_POSITION = TextAnchor.UpperLeft;
		//GUI設定（Settingはデフォルトでテスト系でも使用するため省略不可）
		public static Type[] TypeList = new Type[] {typeof(App.PlayerStatus),typeof(App.Settings),typeof(App.DebugTemp)};
	}
}
