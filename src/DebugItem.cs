/*
 * Binds one row of a debug menu to a static setting found by reflection. Awake resolves the group
 * type from the parent object's name. It then uses either a property named after this object or
 * the group's static GetTitle, GetLabel, Get and Set methods, and shows a matching input field,
 * toggle or dropdown. Show reads the current value into the row, each OnEndEdit overload writes an
 * edit back and flags the parent DebugMenu as changed, and Clear restores the value shown before
 * editing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class DebugItem : MonoBehaviour
{
    /// <summary>
    /// Static class whose members back this row; every later read or write goes through it.
    /// </summary>
    Type Group;
    Text CurrentValue;
    PropertyInfo Property;

    /// <summary>
    /// Fixed string choices for a dropdown; null means either an enum dropdown or no dropdown.
    /// </summary>
    string[] ValueArray;

    void Awake()
    {
        CurrentValue = transform.Find("CurrentValue").GetComponent<Text>();

        var groupName = transform.parent.name;

        Group = Type.GetType("App." + groupName);

        var isPropertyUsed = true;

        var isToggled = false;
        var isDropdown = false;

        // Range-attributed groups hold numbered entries reached through static methods, not one
        // property per row, so Property stays null and later code branches on that.
        if (AppUtil.HasDataRangeAttribute(Group))
        {
            var method = Group.GetMethod("GetTitle");
            if (method != null)
            {
                // The entry number is the object name minus the group's type name, e.g. "Stage12"
                // under group Stage gives key 12.
                var key = int.Parse(gameObject.name.Replace(Group.Name, string.Empty));
                var value = method.Invoke(null, new object[] { key }).ToString();

                transform.Find("LabelText").GetComponent<Text>().text = key + ". " + value;
                // After this rename, Show and OnEndEdit pass the title, not the number, to Get and
                // Set.
                gameObject.name = value;
            }

            method = Group.GetMethod("GetLabel");
            if (method != null)
            {
                var key = int.Parse(gameObject.name.Replace(Group.Name, string.Empty));
                var value = method.Invoke(null, new object[] { key }).ToString();

                transform.Find("LabelText").GetComponent<Text>().text = value;
            }

            method = Group.GetMethod("Get");
            if (method != null)
            {
                // Get is called with an empty key only to learn the value type; an Int32 result
                // limits the field to integers.
                var value = method.Invoke(null, new object[] { string.Empty });
                if (value is Int32)
                {
                    GetComponentInChildren<InputField>().contentType = InputField.ContentType.IntegerNumber;
                }
            }
        }
        else
        {
            // Assign property from game object name
            Property = Group.GetProperty(gameObject.name);

            transform.Find("LabelText").GetComponent<Text>().text = AppUtil.GetTitle(Property);

            // Enable control for only read-and-write-enabled properties
            if (Property.CanWrite)
            {
                // A bool property gets a toggle, and an enum or a property with a value array gets
                // a dropdown; anything else uses the text field.
                isToggled = Property.PropertyType == typeof(Boolean);
                isDropdown = Property.PropertyType.IsEnum;
                ValueArray = AppUtil.GetValueArray(Property);

                if (ValueArray != null)
                    isDropdown = true;

                // Change input field content type
                if (Property.PropertyType == typeof(Int32))
                {
                    GetComponentInChildren<InputField>().contentType = InputField.ContentType.IntegerNumber;
                }
                else if (Property.PropertyType == typeof(Single))
                {
                    GetComponentInChildren<InputField>().contentType = InputField.ContentType.DecimalNumber;
                }
            }
            else
            {
                // Read-only properties get no control, leaving only the current-value text.
                isPropertyUsed = false;
                isToggled = false;
                isDropdown = false;
            }
        }

        // Hide controls based on property specification
        GetComponentInChildren<InputField>().gameObject.SetActive(isPropertyUsed && !isToggled && !isDropdown);
        // At most one control stays active, and Show later tests these active states to decide
        // what to refresh.
        GetComponentInChildren<Toggle>().gameObject.SetActive(isToggled);
        GetComponentInChildren<Dropdown>().gameObject.SetActive(isDropdown);

        if (isDropdown)
        {
            if (ValueArray != null)
            {
                // Option order follows the array, which OnEndEdit(int) and Show rely on to map
                // between index and value.
                GetComponentInChildren<Dropdown>().AddOptions(new List<string>(ValueArray));
            }
            else
            {
                // OnEndEdit(int) and Show treat the selected index as the enum's integer value.
                GetComponentInChildren<Dropdown>().AddOptions(new List<string>(Enum.GetNames(Property.PropertyType)));
            }
        }
    }

    void OnEnable()
    {
        // Refreshing on every enable picks up any change made while the row was hidden.
        Show();
    }

    // This is for debug toggle
    public void OnEndEdit(bool input)
    {
        // Only rows with a bool Property show a toggle, so Property is set here.
        Property.SetValue(null, input, null);
        GetComponentInParent<DebugMenu>().HasChanged = true;
    }

    // This is for debug text input
    public void OnEndEdit(string input)
    {
        // Empty or unchanged input keeps the displayed value, so the write below re-stores it
        // without flagging the menu; e.g. typing "5" over "3" writes 5 and sets HasChanged.
        var value = CurrentValue.text;
        if (input != string.Empty && input != value)
        {
            value = input;
            GetComponentInParent<DebugMenu>().HasChanged = true;
        }

        // Rows without a property go through the group's static Set(name, value); the int and
        // string overloads are each tried only if the group declares them.
        if (Property == null)
        {
            // int type
            var method = Group.GetMethod("Set", new Type[] { typeof(string), typeof(int) });
            if (method != null)
                method.Invoke(null, new object[] { gameObject.name, int.Parse(value) });

            // string type
            method = Group.GetMethod("Set", new Type[] { typeof(string), typeof(string) });
            if (method != null)
                method.Invoke(null, new object[] { gameObject.name, value });

            // Returning here keeps the property path below from using a null Property.
            return;
        }

        // Save to setting as needed
        if (Property.CanWrite)
        {
            // Parse throws on text that doesn't fit the type; the content type set in Awake limits
            // what can be typed for int and float.
            if (Property.PropertyType == typeof(Single))
            {
                Property.SetValue(null, Single.Parse(value), null);
            }
            else if (Property.PropertyType == typeof(Int32))
            {
                Property.SetValue(null, Int32.Parse(value), null);
            }
            else if (Property.PropertyType == typeof(String))
            {
                Property.SetValue(null, value, null);
            }
            else
            {
                // For custom classes, the method CreateInstance is called.
                var method = Property.PropertyType.GetMethod("CreateInstance");
                // A custom type is rebuilt from the text by its static CreateInstance(string);
                // without that method the edit is dropped.
                if (method != null)
                    Property.SetValue(null, method.Invoke(null, new object[] { value }), null);
            }
        }
    }

    // This is for debug dropdown
    public void OnEndEdit(int input)
    {
        // Index 2 stores ValueArray[2]; for an enum property the raw index is passed instead.
        if (ValueArray != null)
        {
            Property.SetValue(null, ValueArray[input], null);
        }
        else
        {
            Property.SetValue(null, input, null);
        }
        GetComponentInParent<DebugMenu>().HasChanged = true;
    }

    // This is for reset button
    public void Clear()
    {
        // GetComponentInChildren skips inactive objects, so only toggle rows take this branch;
        // CurrentValue still holds the text from the last Show, e.g. "True", which is parsed back.
        if (GetComponentInChildren<Toggle>() != null)
        {
            Property.SetValue(null, Boolean.Parse(CurrentValue.text), null);
        }
        else
        {
            // An empty string makes OnEndEdit write back the displayed value without flagging a
            // change.
            OnEndEdit(string.Empty);
        }

        Show();
    }

    public void Show()
    {
        string value;

        if (Property != null)
        {
            // The ToString text lands in CurrentValue, which Clear later parses back for toggles.
            value = Property.GetValue(null, null).ToString();
        }
        else
        {
            value = string.Empty;

            // Group rows are read by object name, which is the GetTitle result when that method
            // exists.
            var method = Group.GetMethod("Get");
            if (method != null)
            {
                value = method.Invoke(null, new object[] { gameObject.name }).ToString();
            }
        }

        CurrentValue.text = value;

        // Only the control left active in Awake is refreshed; an active input field is emptied so
        // that ending an edit unchanged keeps the current value.
        if (transform.Find("CheckBox").gameObject.activeSelf)
        {
            GetComponentInChildren<Toggle>().isOn = (Boolean)Property.GetValue(null, null);
        }
        else if (transform.Find("Dropdown").gameObject.activeSelf)
        {
            if (ValueArray != null)
            {
                GetComponentInChildren<Dropdown>().value = Array.IndexOf(ValueArray, (string)Property.GetValue(null, null));
            }
            else
            {
                GetComponentInChildren<Dropdown>().value = (Int32)Property.GetValue(null, null);
            }
        }
        else if (transform.Find("InputField").gameObject.activeSelf)
        {
            // Clear the field
            GetComponentInChildren<InputField>().text = string.Empty;
        }
    }
}
