using UnityEngine;

namespace App
{
	/// <summary>
	/// DataRangeクラスのサンプル
	/// </summary>
	[AppUtil.DataRange]
	[AppUtil.Title("LV")]
	public static class DataRangeClass
	{
		/// <summary>
		/// 最小値
		/// </summary>
		/// <value>1</value>
		public static int Min{ get{ return 1; } }
		/// <summary>
		/// 最大値
		/// </summary>
		/// <value>3</value>
		public static int Max{ get{ return PlayerStatus.LIST.Length; } }
		/// <summary>
		/// ラベル名
		/// </summary>
		static string label = "Lv";
		/// <summary>
		/// タイトル名を日本語で返す
		/// </summary>
		/// <returns>The title.</returns>
		/// <param name="no">No.</param>
		public static string GetTitle(int no)
		{
			// no is 1-based from Min to Max, e.g. 1 gives "A" and 3 gives "C"; 0 or anything above
			// LIST length throws.
			return PlayerStatus.LIST[no-1];
		}
		/// <summary>
		/// Get the specified name.
		/// </summary>
		/// <param name="name">Name.</param>
		public static int Get(string name)
		{
			// The key is name plus "Lv", e.g. "Sword" reads "SwordLv"; an unset level reads as 1.
			return PlayerPrefs.GetInt (name+label, 1);
		}
		/// <summary>
		/// Set the specified name and value.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		public static void Set(string name,int value)
		{
			PlayerPrefs.SetInt(name + label, value);
		}
		/// <summary>
		/// Add the specified name and add.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="add">Add.</param>
		public static void Add(string name, int add = 1)
		{
			// No clamping, so the stored level can go above Max or below Min.
			Set (name, Get (name) + add);
		}
	}
}
