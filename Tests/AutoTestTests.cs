/*
 * Drives GameStateWatcher's waits one by one, plus one whole scenario run by AutoTestRunner. Each
 * wait runs as a coroutine that the test steps frame by frame until it finishes, then reads
 * Result. The watcher is made in SetUp after GameTest's clean, and kept across scene loads.
 */
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TYPE = GameStateWatcher.TYPE;

public class AutoTestTests : GameTest
{
    GameStateWatcher Watcher;

    [SetUp]
    public void StartWatcher()
    {
        Watcher = new GameObject("Watcher").AddComponent<GameStateWatcher>();
        // Kept across loads, since several tests load Puzzle while the watcher is still in use.
        Object.DontDestroyOnLoad(Watcher.gameObject);
        Host.Step(1 / 60f);
    }

    /// <summary>
    /// Steps 1/60 s frames until the coroutine ends, which with the default 0.5 s limit is about 30
    /// frames if the condition never holds.
    /// </summary>
    bool Wait(TYPE type, string target, float seconds = 0.5f)
    {
        Coroutine run = Host.StartCoroutine(Watcher.WaitEvent(type, seconds, target));
        while (!run.IsFinished) Host.Step(1 / 60f);
        return Watcher.Result;
    }

    [Test]
    public void ScenarioWhoseWaitFailsIsReported()
    {
        var errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceivedThreaded += onLog;
        // A case table with one header row and case 9, which has two steps. The second waits for
        // an object that never exists, so the expected error names case 9, its label and step 2.
        AutoTestRunner.AllTestCases = "T\n\tLabel\tType\tWaitTime\tTarget\n9\t失敗\tSCENE\t5\tPuzzle\n\t\tOBJECT_ACTIVE\t1\tNoSuchObject";
        AutoTestRunner.InitScene = "Puzzle";
        AutoTestRunner.UCBTestTarget = "";
        try
        {
            Object.Instantiate(Resources.Load<GameObject>("AutoTestRunner"));
            Until(() => Find("AutoTestEndCanvas") != null, 10);
        }
        finally
        {
            Application.logMessageReceivedThreaded -= onLog;
            AutoTestRunner.AllTestCases = null;
        }
        Assert.AreEqual(1, errors.Count);
        StringAssert.Contains("9. 失敗 2", errors[0]);
    }

    [Test]
    public void SceneObjectAndPositionWaits()
    {
        SceneManager.LoadScene("Puzzle");
        Host.Step(1 / 60f);
        Assert.IsTrue(Wait(TYPE.SCENE, "Puzzle"));
        Assert.IsFalse(Wait(TYPE.SCENE, "Puzzle"));
        Assert.IsTrue(Wait(TYPE.OBJECT_ACTIVE, "WaitDog"));
        // NONE holds only while the named object is absent.
        Assert.IsFalse(Wait(TYPE.NONE, "WaitDog"));
        Assert.IsTrue(Wait(TYPE.NONE, "NoSuchObject"));
        Assert.IsTrue(Wait(TYPE.OBJECT_POS, "WaitDog:-2"));
        Assert.IsFalse(Wait(TYPE.OBJECT_POS, "WaitDog:-3"));

        // The object is created after the wait has started, at position 0, so the wait must keep
        // looking rather than fail at once.
        Coroutine later = Host.StartCoroutine(Watcher.WaitEvent(TYPE.OBJECT_POS, 0.5f, "Later:0"));
        new GameObject("Later");
        while (!later.IsFinished) Host.Step(1 / 60f);
        Assert.IsTrue(Watcher.Result);
    }

    [Test]
    public void ClickWaits()
    {
        SceneManager.LoadScene("Puzzle");
        Until(() => Find("BackButton") != null);
        Assert.IsTrue(Wait(TYPE.CLICKABLE, "BackButton"));
        Assert.IsFalse(Wait(TYPE.NON_CLICKABLE, "BackButton"));
        Assert.IsTrue(Wait(TYPE.NON_CLICKABLE, "OutOfFrame1"));
        Assert.IsTrue(Wait(TYPE.CLICK, "BackButton"));
        // Clicking BackButton in the last wait should lead to World within two seconds.
        Until(() => SceneManager.GetActiveScene().name == "World", 2);
    }

    [Test]
    public void LogLevelStatusAndTextWaits()
    {
        // Per the asserts, only a log line carrying the "AutoTestEvent " prefix counts; the bare
        // word does not.
        Debug.Log("AutoTestEvent Start");
        Assert.IsTrue(Wait(TYPE.LOG, "Start"));
        Debug.Log("Start");
        Assert.IsFalse(Wait(TYPE.LOG, "Start"));

        PlayerPrefs.SetInt("Lv", 2);
        // Every comparison operator is tried against the stored Lv of 2.
        Assert.IsTrue(Wait(TYPE.LEVEL, "Lv>=2") && Wait(TYPE.LEVEL, "Lv<=2") && Wait(TYPE.LEVEL, "Lv>1") && Wait(TYPE.LEVEL, "Lv<3") && Wait(TYPE.LEVEL, "Lv=2"));
        // A key that was never set fails even an "=0" test.
        Assert.IsFalse(Wait(TYPE.LEVEL, "Lv>2") || Wait(TYPE.LEVEL, "Lv<2") || Wait(TYPE.LEVEL, "None=0"));

        App.PlayerStatus.Sample2 = 12;
        Assert.IsTrue(Wait(TYPE.STATUS, "Sample2=12"));
        Assert.IsFalse(Wait(TYPE.STATUS, "Sample2=1"));

        var label = new GameObject("Label");
        label.AddComponent<Text>();
        label.AddComponent<TextLocalization>().Key = "[App]FULL_NAME";
        // Alternatives are separated by "|". The label matches through its localization key even
        // though the first alternative fails.
        Assert.IsTrue(Wait(TYPE.TEXT, "Label=Other|[App]FULL_NAME"));
        Assert.IsFalse(Wait(TYPE.TEXT, "Label=Other"));
    }
}
