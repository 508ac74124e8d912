/*
 * Each time the object is enabled, writes the string for Key in the current language into the Text
 * component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キーの文字列を現在の言語でTextに表示する
/// </summary>
public class TextLocalization : MonoBehaviour
{
    public string Key;

    public string GetKey()
    {
        return Key;
    }

    void OnEnable()
    {
        GetComponent<Text>().text = LanguageManager.Get(Key);
    }
}
