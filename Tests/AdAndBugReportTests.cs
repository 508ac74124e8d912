/*
 * Checks the banner, the rewarded video and bug reporting from outside: through log lines,
 * AdManager events and the counters and sent list of UnityBugReporting. Each test starts on the
 * clean engine and empty preferences that GameTest gives.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Unity.Cloud.BugReporting.Plugin;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdAndBugReportTests : GameTest
{
    [Test]
    public void WorldShowsTheBannerAndTheTitleHidesIt()
    {
        var banner = new List<string>();
        // Keeps only the first word of each banner log line, such as "BannerView.Show".
        Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("BannerView.")) banner.Add(text.Split(' ')[0]); };
        Application.logMessageReceivedThreaded += onLog;
        EnterWorld();
        UnityEngine.SceneManagement.SceneManager.LoadScene("タイトル");
        Frames(0.1f);
        Application.logMessageReceivedThreaded -= onLog;
        // SkipWhile drops any Hide lines logged before the first Show. The test then compares only
        // Show, from World, followed by Hide, from the title.
        Assert.AreEqual(new[] { "BannerView.Show", "BannerView.Hide" }, banner.SkipWhile(b => b == "BannerView.Hide").ToArray());
    }

    /// <summary>
    /// Each case gives whether an ad is ready, the result it ends with, the events expected in
    /// order, and whether the reward flag stays set.
    /// </summary>
    [TestCase(true, ShowResult.Finished, "OnFinished,OnClosed", true)]
    [TestCase(true, ShowResult.Skipped, "OnClosed", false)]
    [TestCase(true, ShowResult.Failed, "OnFailed", false)]
    [TestCase(false, ShowResult.Finished, "", false)]
    public void RewardedVideo(bool ready, ShowResult result, string events, bool rewarded)
    {
        var raised = new List<string>();
        System.Action<AdModule, string> onEvent = (module, name) => raised.Add(name);
        AdModule unityAds = AdManager.Modules.Single(m => m.Type == "UnityAds");
        unityAds.IsRewarded = true;
        Advertisement.Ready = ready;
        Advertisement.Result = result;
        AdManager.OnEvent += onEvent;
        AdManager.Show("UnityAds");
        AdManager.OnEvent -= onEvent;
        // Ready goes back to false so that later tests start with no ad ready.
        Advertisement.Ready = false;
        Assert.AreEqual(events, string.Join(",", raised));
        Assert.AreEqual(rewarded, unityAds.IsRewarded);
    }

    [Test]
    public void BugReportingIsConfiguredOnlyWithoutAClient()
    {
        UnityBugReporting.CurrentClient = null;
        int count = UnityBugReporting.ConfigureCount;
        // Two configure components in one frame should raise the count only once.
        new GameObject().AddComponent<BugReportingConfigureOnly>();
        new GameObject().AddComponent<BugReportingConfigureOnly>();
        Host.Step(1 / 60f);
        Assert.AreEqual(count + 1, UnityBugReporting.ConfigureCount);
    }

    [Test]
    public void FramerateMonitorReportsALongSlumpOnce()
    {
        UnityBugReporting.CurrentClient = null;
        UnityEngine.SceneManagement.SceneManager.LoadScene("タイトル");
        Frames(0.1f);
        var sent = UnityBugReporting.CurrentClient.Sent;
        // The asserts expect 95 slow frames, one quicker frame, then 95 more to send nothing. Ten
        // more slow frames send one report, and a further 90 send no second one.
        for (int i = 0; i < 95; i++) Host.Step(0.1f);
        Host.Step(0.05f);
        for (int i = 0; i < 95; i++) Host.Step(0.1f);
        Assert.AreEqual(0, sent.Count);
        for (int i = 0; i < 10; i++) Host.Step(0.1f);
        Assert.AreEqual(1, sent.Count);
        Assert.AreEqual("FramerateMonitor", sent[0].Summary);
        for (int i = 0; i < 90; i++) Host.Step(0.1f);
        Assert.AreEqual(1, sent.Count);
    }
}
