/*
 * Creature level helpers over DataRangeClass: IsMax compares the stored level with MAX_LEVEL, and
 * Next advances it through DataRangeClass.Add.
 */
namespace App
{
	/// <summary>
	/// おしりのレベル（もふもふの段階）。DataRangeClassと同じく「名前+Lv」で保存する
	/// </summary>
	public static class OsiriStatus
	{
		//最大レベル
		public static readonly int MAX_LEVEL = 3;

		public static bool IsMax(string name)
		{
			// Equality only, so a level of 4 is not reported as max.
			return DataRangeClass.Get (name) == MAX_LEVEL;
		}

		public static void Next(string name)
		{
			DataRangeClass.Add (name);
		}
	}
}
