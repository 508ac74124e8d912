/*
 * Tests that rows posted by the game come back through Rows as tab-separated strings, and that
 * AppUtil downloads return the server's content. Posting and downloading finish asynchronously, so
 * RowsWhen polls in real time and Download steps the Host frame loop. Each posting test first
 * counts the rows already in the sheet and compares only the rows added after that.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using UnityEngine;

public class NetworkTests : GameTest
{
    /// <summary>Rows of a sheet once there are at least count of them, waiting in real time.</summary>
    static string[] RowsWhen(string ssid, string sheet, int count)
    {
        // Polls at most 100 times with 50 ms sleeps, about 5 seconds in all; if the count is never
        // reached it returns the rows it has, and the caller's assertions then fail.
        for (int i = 0; i < 100 && Rows(ssid, sheet).Length < count; i++) Thread.Sleep(50);
        return Rows(ssid, sheet);
    }

    static void Download(IEnumerator routine)
    {
        Coroutine run = Host.StartCoroutine(routine);
        // Steps at most 600 frames of 1/60 s, 10 simulated seconds; a routine still unfinished
        // then leaves its callback unset.
        for (int i = 0; i < 600 && !run.IsFinished; i++) Host.Step(1 / 60f);
    }

    [Test]
    public void ShareButtonPostsAnalyticsRowsWithOneDeviceInfo()
    {
        EnterWorld();
        // Baseline count, so rows left by earlier runs are skipped below.
        int before = Rows(App.AppInfo.GAS_SSID_ANALYTICS, App.BuildInfo.APP_NAME).Length;
        Click("ShareButton待機");
        Frames(0.5f);
        Click("ShareButton待機");
        // Two clicks half a second apart should add exactly two rows, and Skip(before) keeps only
        // those.
        string[] rows = RowsWhen(App.AppInfo.GAS_SSID_ANALYTICS, App.BuildInfo.APP_NAME, before + 2).Skip(before).ToArray();
        Assert.AreEqual(2, rows.Length);
        string[] first = rows[0].Split('\t'), second = rows[1].Split('\t');
        Assert.AreEqual("", first[0]);
        Assert.IsTrue(DateTime.TryParse(first[1], out _));
        Assert.AreEqual("1334x750", first[5]);
        Assert.AreEqual("0.0.0", first[6]);
        Assert.AreEqual(new[] { "SNSシェア", "待機", "日本", "" }, first.Skip(7).ToArray());
        // Columns 2 to 6 of both rows must match: the guid checked below, the screen size and the
        // version included.
        Assert.AreEqual(first.Skip(2).Take(5), second.Skip(2).Take(5));
        Assert.IsTrue(Guid.TryParse(first[2], out _));
    }

    [Test]
    public void OperationLogRowCarriesTheHierarchyPath()
    {
        var button = new GameObject("Button");
        button.transform.parent = new GameObject("Panel").transform;
        button.transform.parent.parent = new GameObject("Canvas").transform;
        int before = Rows(App.AppInfo.GAS_SSID_AUTOTEST, "操作ログ").Length;
        AnalyticsManager.SendEventAutoTest("Click", button.transform);
        // Index before is the first row added after the baseline; Skip(1) below drops its first
        // column.
        string[] row = RowsWhen(App.AppInfo.GAS_SSID_AUTOTEST, "操作ログ", before + 1)[before].Split('\t');
        // The fourth column holds the path from the root, joined with '/'.
        Assert.AreEqual(new[] { "", "Click", "Button", "Canvas/Panel/Button", "" }, row.Skip(1).ToArray());
    }

    [Test]
    public void SpreadsheetDownloadsGiveWhatTheServerHolds()
    {
        byte[] sheet = null, missing = null, list = null;
        // Each download is run to completion before the next starts, so the three callbacks are
        // set in order.
        Download(AppUtil.GetGSSData(App.AppInfo.GAS_SSID_AUTOTEST, "Category", result => sheet = result));
        // An unknown sheet still yields bytes, because GetWWWData passes the server's body even
        // when the request reports an error.
        Download(AppUtil.GetGSSData(App.AppInfo.GAS_SSID_AUTOTEST, "NoSuchSheet", result => missing = result));
        Download(AppUtil.GetWWWData(App.AppInfo.GAS_URL, result => list = result));
        StringAssert.StartsWith("Category\n1\t", System.Text.Encoding.UTF8.GetString(sheet));
        StringAssert.Contains("No sheet NoSuchSheet", System.Text.Encoding.UTF8.GetString(missing));
        StringAssert.Contains(App.AppInfo.GAS_SSID_AUTOTEST, System.Text.Encoding.UTF8.GetString(list));
    }
}
