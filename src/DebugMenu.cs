/*
 * Builds a debug menu at run time under its own object. It makes a toggle button and a hidden
 * panel holding a reset-all button and one group per type in App.DebugMenu.TypeList, with a row
 * for each public static property. Each row gets a label, a current-value text, an input field, a
 * check box, a dropdown and a reset button, and its edits go to the row's DebugItem. Closing the
 * panel after a change saves the preferences and reloads the active scene.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// デバッグメニュー（App.DebugMenu.TypeListのクラスごとにstaticプロパティの行を出す）
/// </summary>
public class DebugMenu : MonoBehaviour
{
    // 値が変更されたか（閉じたときにシーンを読み直す）
    public bool HasChanged;

    private GameObject Panel;

    void Awake()
    {
        // The button sits directly under this object, outside the panel, so it stays clickable
        // while the panel is hidden and can open it again.
        CreateButton(transform, "DebugButton").onClick.AddListener(OnClickDebugButton);

        Panel = new GameObject("DebugPanel");
        Panel.transform.parent = transform;
        // 行のAwakeは開いたときに動く
        Panel.SetActive(false);
        CreateButton(Panel.transform, "ResetAllButton").onClick.AddListener(OnClickResetAll);

        foreach (Type type in App.DebugMenu.TypeList)
        {
            GameObject group = new GameObject(type.Name);
            group.transform.parent = Panel.transform;
            // Only public static properties give rows, so a type with none still gets a group
            // object with no rows.
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                CreateItem(group.transform, property.Name);
            }
        }
    }

    private void CreateItem(Transform group, string name)
    {
        GameObject row = new GameObject(name);
        row.transform.parent = group;
        CreateChild<Text>(row.transform, "LabelText").alignment = App.DebugMenu.GUIDETEXT_POSITION;
        CreateChild<Text>(row.transform, "CurrentValue");
        InputField input = CreateChild<InputField>(row.transform, "InputField");
        Toggle toggle = CreateChild<Toggle>(row.transform, "CheckBox");
        Dropdown dropdown = CreateChild<Dropdown>(row.transform, "Dropdown");
        Button reset = CreateButton(row.transform, "ResetButton");

        DebugItem item = row.AddComponent<DebugItem>();
        // Input, check box and dropdown all report to the item's OnEndEdit, so any of the three
        // can change the row's value.
        input.onEndEdit.AddListener(item.OnEndEdit);
        toggle.onValueChanged.AddListener(item.OnEndEdit);
        dropdown.onValueChanged.AddListener(item.OnEndEdit);
        reset.onClick.AddListener(item.Clear);
    }

    private static T CreateChild<T>(Transform parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        return child.AddComponent<T>();
    }

    private static Button CreateButton(Transform parent, string name)
    {
        Button button = CreateChild<Button>(parent, name);
        button.gameObject.AddComponent<Text>().text = name;
        return button;
    }

    private void OnClickDebugButton()
    {
        Panel.SetActive(!Panel.activeSelf);

        // 変更があれば閉じたときに保存してシーンを読み直す
        if (!Panel.activeSelf && HasChanged)
        {
            HasChanged = false;
            PlayerPrefs.Save();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    private void OnClickResetAll()
    {
        DebugUtility.ResetData();
        // The save and the scene reload wait until the panel is closed.
        HasChanged = true;
    }
}
