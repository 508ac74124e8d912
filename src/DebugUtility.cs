/*
 * Wipes all PlayerPrefs, then calls the static Init of each type in App.DebugMenu.TypeList that
 * has one, then App.Data.Init.
 */
using System.Reflection;
using UnityEngine;

public static class DebugUtility
{
    public static void ResetData()
    {
        // Reset shared preference
        PlayerPrefs.DeleteAll();

        var types = App.DebugMenu.TypeList;

        foreach (var type in types)
        {
            var method = type.GetMethod("Init");

            if (method != null)
            {
                method.Invoke(null, null);
            }
        }

        App.Data.Init();
    }
}
