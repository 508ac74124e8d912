/*
 * Endpoint and sheet IDs used when posting log rows. GAS_URL comes from the same-named environment
 * variable when it is set.
 */
using UnityEngine;

namespace App
{
	/// <summary>
	/// AppInfo
	/// </summary>
	public static class AppInfo
	{
		/// <summary>
		/// GasのURL
		/// </summary>
		public static readonly string GAS_URL = System.Environment.GetEnvironmentVariable("GAS_URL") ?? "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";
		/// <summary>
		/// SendEvent posts to this sheet, and SendEventAutoTest posts to the next one.
		/// </summary>
		public static readonly string GAS_SSID_ANALYTICS = "YOUR_ANALYTICS_SPREADSHEET_ID";
		public static readonly string GAS_SSID_AUTOTEST = "YOUR_OPERATION_SPREADSHEET_ID";
		public static readonly string SHARE_URL = "";
	}
}
