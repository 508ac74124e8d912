/*
 * Looks up a key in the shared string table, filling the table through App.Data.Init while it is
 * null. It returns the entry at the position of App.Settings.LANGUAGE in App.BuildInfo.LANG_TYPE.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 言語ごとの文字列
/// </summary>
public static class LanguageManager
{
    // キー → App.BuildInfo.LANG_TYPEの順の文字列（App.Dataが設定する）
    public static IDictionary<string, string[]> STRINGS_TABLE;

    /// <summary>
    /// App.Settings.LANGUAGEの文字列（キーがなければキーのまま）
    /// </summary>
    public static string Get(string key)
    {
        if (STRINGS_TABLE == null)
        {
            App.Data.Init();
        }
        string[] strings;
        int index = Array.IndexOf(App.BuildInfo.LANG_TYPE, App.Settings.LANGUAGE);
        // A language that is not in LANG_TYPE also returns the key unchanged.
        if (index < 0 || !STRINGS_TABLE.TryGetValue(key, out strings))
        {
            return key;
        }
        return strings[index];
    }
}
