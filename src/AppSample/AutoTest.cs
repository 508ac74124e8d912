using UnityEngine;
using System;
using UnityEngine.UI;

namespace AppSample
{
	/// <summary>
	/// AutoTest
	/// </summary>
	public static class AutoTest
	{
		//GUI設定
		public static Type[] TypeList = new Type[] {typeof(AppSample.PlayerStatus)};
	}
}
