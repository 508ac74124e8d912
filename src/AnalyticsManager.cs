/*
 * Builds tab-separated log rows and posts them with AppUtil.PostData. SendEvent writes analytics
 * rows that carry a per-device record cached in PlayerPrefs. SendEventAutoTest writes
 * operation-log rows that name the active scene and a UI object's hierarchy path. Both kinds of
 * row end with the second element of AutoTestRunner.GetStatusStringArray().
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// AnalyticsManager
/// </summary>
public class AnalyticsManager
{
	private static readonly string DeviceInfoKey = "DeviceInfo";
	/// <summary>
	/// On first use, creates the record from a new GUID, OS, device model, screen size and app
	/// version, then saves it. Later calls return the stored string, so the GUID stays the same
	/// until PlayerPrefs is cleared.
	/// </summary>
	private static string GetDeviceInfo()
	{
		if(!PlayerPrefs.HasKey(DeviceInfoKey))
		{
			List<string> values = new List<string>();
			values.Add(Guid.NewGuid().ToString());
			values.Add(SystemInfo.operatingSystem);
			values.Add(SystemInfo.deviceModel);
			// Height comes first, so a 1080-wide, 1920-high screen gives "1920x1080".
			values.Add(Screen.height + "x" + Screen.width);
			values.Add(App.BuildInfo.APP_VERSION);
			PlayerPrefs.SetString(DeviceInfoKey, string.Join("\t", values.ToArray()));
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(DeviceInfoKey);
	}

	/// <summary>
	/// Sends the event.
	/// </summary>
	/// <param name="eventDataList">Event list.</param>
	public static void SendEvent(params string[] eventDataList)
	{
		if(!PlayerPrefs.HasKey(DeviceInfoKey))
		{
			GetDeviceInfo();
		}

		// The leading tab leaves the first column empty. SendEvent("Start","1") gives tab, local
		// time, device fields, Start, 1, status.
		string data = "\t";
		data += DateTime.Now.ToString() + "\t";
		data += GetDeviceInfo() + "\t";
		data += string.Join("\t", eventDataList);
		data += "\t";
		data += AutoTestRunner.GetStatusStringArray()[1];
		AppUtil.PostData (App.AppInfo.GAS_SSID_ANALYTICS, App.BuildInfo.APP_NAME, data, string.Empty);
	}

	/// <summary>
	/// Sends the auto test.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	/// <param name="target">Target.</param>
	public static void SendEventAutoTest(string eventData, Transform target)
	{
		var list = new List<string> ();
		// Fixed format here, unlike SendEvent's culture-dependent timestamp.
		list.Add(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
		list.Add(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		list.Add(eventData);
		list.Add(target.name);
		list.Add (GetHierarchyPath (target));
		list.Add(AutoTestRunner.GetStatusStringArray()[1]);
		AppUtil.PostData(App.AppInfo.GAS_SSID_AUTOTEST, "操作ログ", string.Join ("\t", list.ToArray ()), string.Empty);
	}

	/// <summary>
	/// Gets the hierarchy path.
	/// </summary>
	/// <returns>The hierarchy path.</returns>
	/// <param name="main">Main.</param>
	public static string GetHierarchyPath(Transform main)
	{
		string path = main.name;
		// Prefixes each ancestor up to the root, e.g. Canvas/Panel/Button.
		for (Transform parent = main.parent; parent != null; parent=parent.parent) 
		{
			path = parent.name + "/" + path;
		}
		//Hierarchyパス
		return path;
	}
}
