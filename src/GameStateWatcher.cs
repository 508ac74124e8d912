/*
 * Waits, up to a time limit, for one kind of game condition and reports the outcome in Result.
 * WaitEvent resets Result, scales the limit and the polling step by App.Settings.GAME_SPEED, and
 * dispatches on TYPE to a polling coroutine that sets Result once the condition is decided. Scene
 * loads and log messages are captured by handlers registered in Start and removed in OnDestroy;
 * they fill LoadedSceneName and LogMessageList, which Init clears between waits. Callers yield on
 * WaitEvent and then read Result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// 状態確認用
public class GameStateWatcher : MonoBehaviour
{
    /// <summary>
    /// Outcome of the last WaitEvent; it stays false unless the polling coroutine decides the
    /// condition before the limit.
    /// </summary>
    public bool Result;

    /// <summary>
    /// Timeout in real seconds for the current wait, derived in WaitEvent.
    /// </summary>
    float LimitTime;
    /// <summary>
    /// Polling interval for the WaitForSecondsRealtime loops; WaitEvent divides the 0.5 s base by
    /// the game speed, so speed 5 gives 0.1 s.
    /// </summary>
    float WaitUnitTime = WaitUnitTimeBase;
    static readonly float WaitUnitTimeBase = 0.5f;

    /// <summary>
    /// Name of the most recently loaded scene; WaitScene compares it and clears it on a match.
    /// </summary>
    string LoadedSceneName;

    /// <summary>
    /// Selects which condition WaitEvent polls; how the target string is read depends on the type.
    /// </summary>
    public enum TYPE
    {
        /// <summary>
        /// NONE waits until GameObject.Find no longer finds the named object.
        /// </summary>
        NONE,
        SCENE,

        OBJECT_ACTIVE,
        OBJECT_POS,

        LOG,
        LEVEL,
        STATUS,
        CLICK,
        CLICKABLE,
        /// <summary>
        /// NON_CLICKABLE waits until AutoTestRunner.Click returns false for the target.
        /// </summary>
        NON_CLICKABLE,
        TEXT,
    }

    bool LogMessageReceived;
    /// <summary>
    /// Filled by the threaded log callback, which can run off the main thread; WaitLog drains it
    /// from the front.
    /// </summary>
    List<string> LogMessageList = new List<string>();
    private void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        Application.logMessageReceivedThreaded += OnLogMessageReceived;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        Application.logMessageReceivedThreaded -= OnLogMessageReceived;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode SceneMode)
    {
        Debug.Log("[UnitTest]OnSceneLoaded " + scene.name);
        LoadedSceneName = scene.name;
    }

    /// <summary>
    /// Clears the captured scene name and log messages, so the next wait only sees events that come
    /// after this call.
    /// </summary>
    public void Init()
    {
        LoadedSceneName = string.Empty;
        LogMessageList.Clear();
    }

    public IEnumerator WaitEvent(TYPE type, float waitTime)
    {
        // Passes null as the target to the three-argument form.
        yield return StartCoroutine(WaitEvent(type, waitTime, null));
    }

    public IEnumerator WaitEvent(TYPE type, float waitTime, string target)
    {
        Result = false;
        // Example: waitTime 10 at GAME_SPEED 5 gives a 2 s limit and a 0.1 s step. The Max keeps
        // the limit at least one step, so every polling loop checks at least once.
        LimitTime = waitTime / App.Settings.GAME_SPEED;
        WaitUnitTime = WaitUnitTimeBase / App.Settings.GAME_SPEED;
        LimitTime = Mathf.Max(LimitTime, WaitUnitTime);

        switch (type)
        {
            // NONE and NON_CLICKABLE wait for absence, found by lookup or by clickability.
            // OBJECT_ACTIVE, CLICKABLE and CLICK wait for presence, and CLICK also clicks the
            // target once it is found.
            case TYPE.NONE:
                yield return StartCoroutine(WaitObjectDisabled(target, false)); break;
            case TYPE.NON_CLICKABLE:
                yield return StartCoroutine(WaitObjectDisabled(target, true)); break;
            case TYPE.OBJECT_ACTIVE:
                yield return StartCoroutine(WaitObjectEnabled(new string[] { target }, false)); break;
            case TYPE.CLICK:
                yield return StartCoroutine(WaitObjectEnabled(new string[] { target }, true, true)); break;
            case TYPE.CLICKABLE:
                yield return StartCoroutine(WaitObjectEnabled(new string[] { target }, true)); break;
            case TYPE.OBJECT_POS:
                yield return StartCoroutine(WaitObjectPosition(target)); break;
            case TYPE.SCENE:
                yield return StartCoroutine(WaitScene(target)); break;
            case TYPE.LOG:
                yield return StartCoroutine(WaitLog(target)); break;
            case TYPE.LEVEL:
                yield return StartCoroutine(WaitLevel(target)); break;
            case TYPE.STATUS:
                yield return StartCoroutine(WaitStatus(target)); break;
            case TYPE.TEXT:
                yield return StartCoroutine(WaitText(target)); break;
        }
    }

    /// <summary>
    /// Counts unscaled time, so the wait ignores Time.timeScale. Each frame drains every queued
    /// message, and messages that do not contain the target are dropped.
    /// </summary>
    IEnumerator WaitLog(string target)
    {
        var waittime = 0f;
        LogMessageReceived = false;

        while (waittime < LimitTime)
        {
            // The [UnitTest] prefix keeps these progress logs out of LogMessageList.
            Debug.Log("[UnitTest]WaitLog " + target + " " + waittime);
            waittime += Time.unscaledDeltaTime;
            while (LogMessageList.Count > 0)
            {
                var message = LogMessageList.Shift();
                if (message.Contains(target))
                {
                    Result = true;
                    yield break;
                }
            }
            yield return null;
        }
    }

    void OnLogMessageReceived(string logString, string stackTrace, LogType type)
    {
        if (logString.Contains("[UnitTest]")) return; //Expect,Was系ログは除外

        // Only messages containing AutoTestEvent are queued, so a LOG target must occur inside
        // such a message.
        if (!logString.Contains("AutoTestEvent")) return;
        LogMessageList.Add(logString);
    }

    private IEnumerator WaitScene(string scene)
    {
        // Checks LimitTime / WaitUnitTime times with one real-time step between checks; for
        // example, 2 / 0.1 gives 20 checks.
        for (var i = 0; i < LimitTime / WaitUnitTime; i++)
        {
            Debug.Log("[UnitTest]WaitScene " + i + "/" + LimitTime / WaitUnitTime + " " + scene + ":" + LoadedSceneName);
            if (LoadedSceneName == scene)
            {
                // Cleared on a match, so a later wait for the same scene needs a new load.
                LoadedSceneName = string.Empty;
                Result = true;
                yield break;
            }

            yield return new WaitForSecondsRealtime(WaitUnitTime);
        }
    }

    IEnumerator WaitStatus(string waitStatus)
    {
        // The appended line break requires the text to be followed by a newline in the status
        // string. For example, "A" does not match a line reading "AB".
        waitStatus += "\n";
        for (var i = 0; i < LimitTime / WaitUnitTime; i++)
        {
            var status = AutoTestRunner.GetStatusString();
            Debug.Log("[UnitTest]WaitStatus " + i + "/" + LimitTime / WaitUnitTime + " " + waitStatus + ":" + status);
            if (status.Contains(waitStatus))
            {
                Result = true;
                yield break;
            }

            yield return new WaitForSecondsRealtime(WaitUnitTime);
        }
    }

    /// <summary>
    /// Target is a PlayerPrefs key, an operator and a number, such as "Stage&gt;=3".
    /// </summary>
    IEnumerator WaitLevel(string waitLevel)
    {
        // Two-character operators are tested first, so ">=" is not taken as ">".
        string[] operators = { ">=", "<=", ">", "<", "=" };

        string ope = "=";

        foreach (var op in operators)
        {
            if (waitLevel.Contains(op))
            {
                ope = op;
                break;
            }
        }
        // Splitting on every operator character leaves an empty piece inside a two-character
        // operator, so the number sits at index ope.Length. For example, "Stage>=3" gives
        // ["Stage","","3"], and index 2 holds the number.
        var levelList = waitLevel.Split('>', '=', '<');
        Debug.Log("levelList=" + string.Join(",", levelList));
        var expected = float.Parse(levelList[ope.Length]);
        // When the expected value is 0, the default becomes -1, so an unset key does not satisfy
        // "=0".
        var defaultLv = 0f;
        if (defaultLv == expected) defaultLv = -1;

        JudgeLevel judge = (float x) => { return x == expected; };
        switch (ope)
        {
            case ">=": judge = (float x) => { return x >= expected; }; break;
            case "<=": judge = (float x) => { return x <= expected; }; break;
            case ">": judge = (float x) => { return x > expected; }; break;
            case "<": judge = (float x) => { return x < expected; }; break;
            case "=": judge = (float x) => { return x == expected; }; break;
        }

        for (var i = 0; i < LimitTime / WaitUnitTime; i++)
        {
            // The key is read again at every step, so a value saved during the wait is picked up.
            var lv = PlayerPrefs.GetFloat(levelList[0], defaultLv);
            Debug.Log("[UnitTest]WaitLevel " + i + "/" + LimitTime / WaitUnitTime + " " + levelList[0] + ":" + lv);
            if (judge(lv))
            {
                Result = true;
                yield break;
            }

            yield return new WaitForSecondsRealtime(WaitUnitTime);
        }
    }

    IEnumerator WaitObjectPosition(string target)
    {
        Debug.Log("[UnitTest]WaitObjectPosition " + target);
        // Target format is "name:x"; it passes once the object's x is at or below x, and the
        // object is looked up on each frame, so it may appear while waiting.
        var objectDataList = target.Split(':');
        var objectName = objectDataList[0];
        var objectPos = float.Parse(objectDataList[1]);
        var waittime = 0f;
        while (waittime < LimitTime)
        {
            var foundObject = GameObject.Find(objectName);
            if (foundObject != null && foundObject.transform.position.x <= objectPos)
            {
                Result = true;
                break;
            }
            yield return null;
            waittime += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Passes once the object is gone. With collider true, that is when AutoTestRunner.Click
    /// returns false; otherwise it is when GameObject.Find returns null. The first check happens
    /// only after one frame.
    /// </summary>
    IEnumerator WaitObjectDisabled(string objectName, bool collider)
    {
        var waittime = 0f;
        while (waittime < LimitTime)
        {
            Debug.Log("[UnitTest]WaitObjectDisabled " + objectName);

            yield return null;
            waittime += Time.unscaledDeltaTime;
            if (collider)
            {
                // continue returns to the loop test, so polling goes on until the object is gone
                // or the limit runs out.
                if (AutoTestRunner.Click(objectName)) continue;
            }
            else
            {
                var foundObject = GameObject.Find(objectName);
                if (foundObject != null) continue;
            }
            Result = true;
            yield break;
        }
    }

    /// <summary>
    /// Each frame tries the names in order and passes on the first one that is found. With collider
    /// true, a name passes only when AutoTestRunner.Click returns true for it.
    /// </summary>
    IEnumerator WaitObjectEnabled(string[] objectNameList, bool collider, bool click = false)
    {
        var waittime = 0f;
        while (waittime < LimitTime)
        {
            Debug.Log("[UnitTest]WaitObjectEnabled " + string.Join(",", objectNameList));
            foreach (string objectName in objectNameList)
            {
                if (collider)
                {
                    if (AutoTestRunner.Click(objectName))
                    {
                        // With click set, Click is called again with false as its second argument
                        // before success is reported.
                        if (click) AutoTestRunner.Click(objectName, false);
                        Result = true;
                        yield break;
                    }
                }
                else
                {
                    var foundObject = GameObject.Find(objectName);
                    if (foundObject != null)
                    {
                        Result = true;
                        yield break;
                    }
                }
            }
            yield return null;
            waittime += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Target format is "objectName=key1|key2". Result is whether the object's TextLocalization key
    /// equals any listed key, and it is decided on the first frame the object is found. A mismatch
    /// therefore ends the wait with false instead of polling further.
    /// </summary>
    IEnumerator WaitText(string text)
    {
        var objectDataList = text.Split('=');
        var waittime = 0f;
        while (waittime < LimitTime)
        {
            var foundObject = GameObject.Find(objectDataList[0]);
            if (foundObject != null && foundObject.GetComponent<TextLocalization>() != null)
            {
                var key = foundObject.GetComponent<TextLocalization>().GetKey();
                string[] expected = objectDataList[1].Split('|');
                var result = false;
                foreach (string exp in expected)
                {
                    Debug.Log("[UnitTest]Expected:" + exp + " Was:" + key);
                    result = (key == exp);
                    if (result) break;
                }
                Result = result;
                yield break;
            }
            yield return null;
            waittime += Time.unscaledDeltaTime;
        }
    }

}
