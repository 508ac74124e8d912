/*
 * Opens the debug menu in World and checks that its rows edit PlayerStatus and Settings by type,
 * that bad or empty input leaves values alone, that a country change applies on closing, and that
 * reset clears everything.
 */
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuTests : GameTest
{
    static DebugMenu Menu { get { return Find("DebugMenu").GetComponent<DebugMenu>(); } }

    /// <summary>
    /// Fails the test, naming the row, if typing into that row's input field is refused.
    /// </summary>
    static void Type(string row, string text)
    {
        Assert.IsTrue(Find(row).GetComponentInChildren<InputField>().Type(text), row);
    }

    [SetUp]
    public void OpenMenuInWorld()
    {
        // A development build, so that World offers the DebugButton.
        App.BuildInfo.IsRelease = false;
        EnterWorld();
        Click("DebugButton");
    }

    [Test]
    public void RowsEditTheSettingsTheirTypesAllow()
    {
        Assert.AreEqual("サンプル１", Find("PlayerStatus/Sample1/LabelText").GetComponent<Text>().text);
        Assert.AreEqual("ゲーム速度", Find("Settings/GAME_SPEED/LabelText").GetComponent<Text>().text);
        Assert.IsNotNull(Find("DebugTemp/OsiriScale"));

        Type("Sample2", "5");
        Type("GAME_SPEED", "2.5");
        // Entry 2 of the list is "C"; list rows carry a dropdown and no input field.
        Assert.IsTrue(Find("Sample1").GetComponentInChildren<Dropdown>().Pick(2));
        Assert.AreEqual(5, App.PlayerStatus.Sample2);
        Assert.AreEqual(2.5f, App.Settings.GAME_SPEED);
        Assert.AreEqual("C", App.PlayerStatus.Sample1);
        Assert.IsNull(Find("Sample1/InputField"));

        // Empty input leaves the value, and the shown current value, as they were, and does not
        // mark the menu changed.
        Menu.HasChanged = false;
        Type("Sample2", "");
        Assert.AreEqual(Find("Sample2/CurrentValue").GetComponent<Text>().text, App.PlayerStatus.Sample2.ToString());
        Assert.IsFalse(Menu.HasChanged);

        var errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
        Application.logMessageReceivedThreaded += onLog;
        // Text that is not a number logs a FormatException, and the row still takes the next valid
        // entry.
        Type("Sample2", "abc");
        Application.logMessageReceivedThreaded -= onLog;
        StringAssert.StartsWith("FormatException", errors[0]);
        Type("Sample2", "7");
        Assert.AreEqual(7, App.PlayerStatus.Sample2);
    }

    [Test]
    public void ClosingAfterACountryChangeReloadsAndSwitches()
    {
        Type("CountryName", "LA");
        // A second click on DebugButton closes the menu, which reloads World with LA instead of
        // 日本.
        Click("DebugButton");
        Until(() => Find("DefaultGroup/LA") != null, 5, "LA shown");
        Assert.IsNull(Find("DefaultGroup/日本"));
    }

    [Test]
    public void ResetAllClearsPreferencesAndRunsInit()
    {
        // Reset sets Sample2 back to 0, marks the menu changed and restores the default step data.
        App.PlayerStatus.Sample2 = 5;
        Click("ResetAllButton");
        Assert.AreEqual(0, App.PlayerStatus.Sample2);
        Assert.IsTrue(Menu.HasChanged);
        Assert.AreEqual(new[] { 10, 20, 30 }, App.Data.StepDataList["Osiri1"]);
    }
}
