/*
 * Checks the game's data classes: a status that only takes values from its list, the range class,
 * GameData updates from JSON or Shift JIS sheets according to their date row, and the language
 * lookup.
 */
using System;
using System.Linq;
using System.Text;
using NUnit.Framework;
using UnityEngine;

public class AppDataTests : GameTest
{
    [Test]
    public void Sample1KeepsOnlyValuesOfList()
    {
        Assert.AreEqual("A", App.PlayerStatus.Sample1);
        App.PlayerStatus.Sample1 = "C";
        string error = null;
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) error = text; };
        Application.logMessageReceivedThreaded += onLog;
        // "Z" is refused: the value stays "C" and an error is logged whose text starts with the
        // rejected value.
        App.PlayerStatus.Sample1 = "Z";
        Application.logMessageReceivedThreaded -= onLog;
        Assert.AreEqual("C", App.PlayerStatus.Sample1);
        StringAssert.StartsWith("Z", error);
    }

    [Test]
    public void DataRangeClassTitlesAndUnclampedLevels()
    {
        Assert.AreEqual(new[] { "A", "B", "C" }, Enumerable.Range(1, 3).Select(App.DataRangeClass.GetTitle).ToArray());
        App.DataRangeClass.Add("Sword");
        App.DataRangeClass.Add("Sword", 5);
        Assert.AreEqual(7, App.DataRangeClass.Get("Sword"));
    }

    /// <summary>
    /// Builds {"string_array":[...]} from a date row, the sheet-name row, a header row and then the
    /// given rows, with tabs written as \t. For example, Json("d", "\tA\t1\t2") yields four
    /// strings.
    /// </summary>
    static string Json(string date, params string[] rows)
    {
        var all = new[] { date, "[[SheetName]]GameData", "\tName\tKey\tValue" }.Concat(rows);
        return "{\"string_array\":[" + string.Join(",", all.Select(r => "\"" + r.Replace("\t", "\\t") + "\"")) + "]}";
    }

    [Test]
    public void GameDataUpdatesOnlyFromNewerRows()
    {
        try
        {
            Assert.AreEqual(new[] { 10, 20, 30 }, App.Data.StepDataList["Osiri1"]);
            // Per the asserts, the non-numeric "x" is read as 0, and a row with a blank name
            // carries on the previous name, Enemy.
            Assert.IsTrue(App.Data.UpdateGameData(Json("2999/01/01", "\tEnemy\t1\t5\tx", "\t\t2\t7")));
            Assert.AreEqual(new[] { 5, 0 }, App.Data.StepDataList["Enemy1"]);
            Assert.AreEqual(new[] { 7 }, App.Data.StepDataList["Enemy2"]);
            Assert.IsTrue(LanguageManager.STRINGS_TABLE.ContainsKey("[App]SHORT_NAME"));

            // The same date as the sheet already applied is not newer, so nothing is taken and
            // Boss1 never appears.
            Assert.IsFalse(App.Data.UpdateGameData(Json("2999/01/01", "\tBoss\t1\t9")));
            Assert.IsFalse(App.Data.StepDataList.ContainsKey("Boss1"));

            // .NET Core needs this provider before shift_jis can be fetched by name.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string sheet = "3000/01/01\r\n[[SheetName]]GameData\r\n\tName\tKey\tValue\r\n\t敵\t1\t3\r\n";
            Assert.IsTrue(App.Data.UpdateGameData(Encoding.GetEncoding("shift_jis").GetBytes(sheet)));
            Assert.AreEqual(new[] { 3 }, App.Data.StepDataList["敵1"]);
        }
        finally
        {
            // Puts the date far back and reloads the defaults, so other tests see Osiri1 as { 10,
            // 20, 30 } again.
            App.Data.LastUpdateTime = DateTime.Parse("1900/1/1");
            App.Data.Init();
        }
    }

    [Test]
    public void LanguageManagerAnswersInTheSetLanguage()
    {
        LanguageManager.Get("[App]FULL_NAME");
        // Index 0 holds the Japanese text and index 1 the English. The default language answers
        // English, and 日本語 answers index 0.
        LanguageManager.STRINGS_TABLE["Hello"] = new[] { "こんにちは", "Hello" };
        Assert.AreEqual("Hello", LanguageManager.Get("Hello"));
        App.Settings.LANGUAGE = "日本語";
        Assert.AreEqual("こんにちは", LanguageManager.Get("Hello"));
    }
}
