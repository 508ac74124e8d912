using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;

namespace App
{
	/// <summary>
	/// デモ
	/// </summary>
	public static class Demo
	{
		//デモを開始するステージ
		public static readonly string DemoScene = "Battle";
		//デモのスタート画面
		public static readonly string StartScene = "Opening";

		/// <summary>
		/// デモ設定
		/// </summary>
		/// <returns>The demo.</returns>
		public static IEnumerator SetDemo()
		{
			// Yields once and ends, so a caller waiting on it resumes on the next frame with
			// nothing set.
			yield return null;
		}
	}
}
