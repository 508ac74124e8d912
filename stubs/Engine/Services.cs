// Plain stand-ins for the services that the game uses and that are not rebuilt here: Unity Ads,
// Unity Cloud Bug Reporting, and Google Mobile Ads. They answer as a quiet service would; tests
// may set what they answer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Whether a placement has an ad loaded; none has until a test says so.</summary>
        public static bool Ready;
        /// <summary>How the next shown ad ends.</summary>
        public static ShowResult Result = ShowResult.Finished;
        public static bool IsReady(string placementId) { return Ready; }
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement.Show " + placementId + " " + Result);
            options?.resultCallback?.Invoke(Result);
        }
    }
}

namespace Unity.Cloud.BugReporting
{
    public class BugReport
    {
        public string Summary;
    }
}

namespace Unity.Cloud.BugReporting.Plugin
{
    /// <summary>A client that keeps the reports it sent.</summary>
    public class BugReportingClient
    {
        public readonly List<BugReport> Sent = new List<BugReport>();
        public void SendBugReport(BugReport report)
        {
            Sent.Add(report);
            Debug.Log("BugReport sent: " + report.Summary);
        }
    }

    public static class UnityBugReporting
    {
        public static BugReportingClient CurrentClient { get; set; }
        public static int ConfigureCount { get; private set; }
        public static void Configure()
        {
            ConfigureCount++;
            CurrentClient = new BugReportingClient();
        }
    }
}

namespace UnityEngine
{
    using Unity.Cloud.BugReporting;
    using Unity.Cloud.BugReporting.Plugin;

    /// <summary>The bug-report plugin's monitor: Trigger sends a report named after the monitor.</summary>
    public class BugReportingMonitor : MonoBehaviour
    {
        public void Trigger()
        {
            if (UnityBugReporting.CurrentClient == null) UnityBugReporting.Configure();
            UnityBugReporting.CurrentClient.SendBugReport(new BugReport { Summary = GetType().Name });
        }
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    /// <summary>A banner that says when it is shown or hidden.</summary>
    public class BannerView
    {
        public readonly string AdUnitId;
        public BannerView(string adUnitId, AdSize adSize, int x, int y) { AdUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { }
        public void Show() { Debug.Log("BannerView.Show " + AdUnitId); }
        public void Hide() { Debug.Log("BannerView.Hide " + AdUnitId); }
    }
}
