/*
 * Returns the first argument as the sound name, so ("Tap","Menu") gives "Tap". Calling it with no
 * arguments throws.
 */
using UnityEngine;
using UnityEngine.UI;
using App;
using I2.Loc;

namespace App
{
	/// <summary>
	/// Utility
	/// </summary>
	public static class Utility
	{
		//サウンド再生
		public static string GetSoundName(params string[] eventList)
		{
			return eventList[0];
		}
	}
}
