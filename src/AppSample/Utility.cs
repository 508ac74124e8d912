using UnityEngine;
using UnityEngine.UI;
using AppSample;
using I2.Loc;

namespace AppSample
{
	/// <summary>
	/// Utility
	/// </summary>
	public static class Utility
	{
		//サウンド再生
		public static string GetSoundName(params string[] eventList)
		{
			// Only the first name is used; calling with no arguments throws.
			return eventList[0];
		}
	}
}
