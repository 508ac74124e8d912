namespace App
{
	/// <summary>
	/// BuildInfo
	/// </summary>
	public static class BuildInfo
	{
			/// <summary>
			/// 使用次言語
			/// </summary>
			public static readonly string[] LANG_TYPE = new string[]{ "日本語", "英語"};
			/// <summary>
			/// デフォルト言語
			/// </summary>
			public static readonly string LANG_DEFAULT = "英語";
			/// <summary>
			/// アプリ名
			/// </summary>
			public static readonly string APP_NAME = "アプリ名";
			/// <summary>
			/// アプリＩＤ
			/// </summary>
			public static readonly string APP_ID = "App";
			/// <summary>
			/// BundleID
			/// </summary>
			public static readonly string APP_BUNDLE_ID = "com.zalrito.xxxxxx";
			/// <summary>
			/// アプリバージョン
			/// </summary>
			public static readonly string APP_VERSION = "0.0.0";
			/// <summary>
			/// アプリバージョンコード
			/// </summary>
			public static readonly int APP_VERSION_CODE = 1;
			/// <summary>
			/// リリース
			/// </summary>
			public static bool IsRelease = true;
	}
}
