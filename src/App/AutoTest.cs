using UnityEngine;
using System;
using UnityEngine.UI;

namespace App
{
	/// <summary>
	/// AutoTest
	/// </summary>
	public static class AutoTest
	{
		//GUI設定
		public static Type[] TypeList = new Type[] {typeof(App.PlayerStatus)};
		//テストケースのシート名
		public static readonly string TESTCASE_SHEET = "TestCase";
	}
}
