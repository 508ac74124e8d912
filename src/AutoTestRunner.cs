/*
 * Plays scripted test scenarios from tab-separated text: Start groups rows into scenarios, then
 * for each scenario resets the watcher, loads InitScene and waits on each step in turn, logging
 * the first failing step and going on to the next scenario. Click presses an object by name and
 * posts an operation-log row for each press. The status methods give App.AutoTest properties and
 * the current scenario label. The runner survives scene loads and creates AutoTestEndCanvas when
 * it is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 自動テスト（テストケースのシナリオを順に再生し、GameStateWatcherで状態を待つ）
/// </summary>
public class AutoTestRunner : MonoBehaviour
{
    // テストケース（TSV、未設定ならAutoTest/testdata.txt）
    public static string AllTestCases;
    // シナリオを始めるシーン
    public static string InitScene;
    // 実行するシナリオ番号（空なら全部）
    public static string UCBTestTarget;

    // 実行中のシナリオとステップ
    private static string CurrentScenario = string.Empty;

    /// <summary>
    /// テストケースの１行（ScenarioNo, ScenarioLabel, Type, WaitTime, Target）
    /// </summary>
    public class TestSetTSV
    {
        public string ScenarioNo;
        public string ScenarioLabel;
        public string Type;
        public float WaitTime;
        public string Target;

        public TestSetTSV(string[] fields)
        {
            ScenarioNo = fields[0];
            // Missing columns give empty strings, WaitTime stays 0 when absent or unparsable, and
            // Target is null with fewer than five columns.
            ScenarioLabel = fields.Length > 1 ? fields[1] : string.Empty;
            Type = fields.Length > 2 ? fields[2] : string.Empty;
            if (fields.Length > 3) float.TryParse(fields[3], out WaitTime);
            // ５列ないとTargetなし
            Target = fields.Length > 4 ? fields[4].TrimEnd('\r') : null;
        }
    }

    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        // The watcher must sit on the same GameObject as this runner.
        GameStateWatcher watcher = GetComponent<GameStateWatcher>();
        // AllTestCases, when set, replaces the bundled resource.
        string testData = AllTestCases ?? Resources.Load<TextAsset>("AutoTest/testdata.txt").text;

        // シナリオ番号の行から次のシナリオ番号の行の前までが１シナリオ（タイトルと見出しの２行は除く）
        List<List<TestSetTSV>> scenarioList = new List<List<TestSetTSV>>();
        // TrimEnd removes trailing newlines, so no empty last row is parsed.
        string[] rows = testData.TrimEnd().Split('\n');
        // Rows 0 and 1 are the title and the header.
        for (int i = 2; i < rows.Length; i++)
        {
            TestSetTSV testSet = new TestSetTSV(rows[i].Split('\t'));
            // A row with a number opens a scenario and rows with an empty first column extend it,
            // so rows numbered 1, empty, 2 give [[1, empty], [2]]; the first data row always opens
            // one.
            if (testSet.ScenarioNo != string.Empty || scenarioList.Count == 0)
            {
                scenarioList.Add(new List<TestSetTSV>());
            }
            scenarioList[scenarioList.Count - 1].Add(testSet);
        }

        foreach (List<TestSetTSV> scenario in scenarioList)
        {
            // With a target set, only the scenario whose number equals it runs.
            if (!string.IsNullOrEmpty(UCBTestTarget) && scenario[0].ScenarioNo != UCBTestTarget)
            {
                continue;
            }

            watcher.Init();
            // The load completes on a later frame, so the first step starts while the old scene
            // may still be active.
            SceneManager.LoadScene(InitScene);
            for (int step = 0; step < scenario.Count; step++)
            {
                TestSetTSV testSet = scenario[step];
                // For example "3. Label 2" is the second step of scenario 3.
                CurrentScenario = scenario[0].ScenarioNo + ". " + scenario[0].ScenarioLabel + " " + (step + 1);
                // An unknown type name makes Enum.Parse throw, which ends the whole run.
                GameStateWatcher.TYPE type = (GameStateWatcher.TYPE)Enum.Parse(typeof(GameStateWatcher.TYPE), testSet.Type);
                yield return watcher.WaitEvent(type, testSet.WaitTime, testSet.Target);
                if (!watcher.Result)
                {
                    Debug.LogError("[AutoTest]NG " + CurrentScenario + " " + testSet.Type + " " + testSet.Target);
                    // Stops this scenario at its first failure; later scenarios still run.
                    break;
                }
            }
            CurrentScenario = string.Empty;
        }

        // 終了の合図
        new GameObject("AutoTestEndCanvas");
    }

    /// <summary>
    /// 名前のオブジェクトが今押せるか（checkOnlyでなければ押す）
    /// </summary>
    public static bool Click(string name, bool checkOnly = true)
    {
        GameObject target = GameObject.Find(name);
        if (target == null)
        {
            return false;
        }
        Button button = target.GetComponent<Button>();
        Collider2D collider = target.GetComponent<Collider2D>();
        // Clickable means an interactable, enabled Button, or an enabled Collider2D.
        bool clickable = (button != null && button.interactable && button.enabled) || (collider != null && collider.enabled);
        // With the default checkOnly of true, Click only reports and presses nothing.
        if (!clickable || checkOnly)
        {
            return clickable;
        }

        if (button != null && button.interactable)
        {
            button.onClick.Invoke();
        }
        else
        {
            // タッチと同じく、Rigidbody2Dがあればそのオブジェクトに送る
            GameObject receiver = collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : target;
            receiver.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            receiver.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
            receiver.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
        }
        // Only actual presses are logged, with the target's hierarchy path.
        AnalyticsManager.SendEventAutoTest("Click", target.transform);
        return true;
    }

    /// <summary>
    /// App.AutoTest.TypeListのstaticプロパティを「名前=値」の行で
    /// </summary>
    public static string GetStatusString()
    {
        StringBuilder status = new StringBuilder();
        foreach (Type type in App.AutoTest.TypeList)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // One "Name=value" line per public static property, for example "Coin=10".
                status.Append(property.Name + "=" + property.GetValue(null, null) + "\n");
            }
        }
        return status.ToString();
    }

    /// <summary>
    /// ステータスと、実行中のシナリオとステップ（なければ空）
    /// </summary>
    public static string[] GetStatusStringArray()
    {
        // Two elements: the status text and the scenario label, which is empty between scenarios.
        return new string[] { GetStatusString(), CurrentScenario };
    }
}
