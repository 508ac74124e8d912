/*
 * Drives scenario-based auto tests under NUnit and the Unity test framework. LoadTestCategory and
 * LoadTestCase download sheets with AppUtil.GetGSSData and write them as assets under
 * Resources/AutoTest. LoadTestCase also hands the data to AutoTestRunner and takes the initial
 * scene from the fifth field of the third row. AutoTestCase turns the stored rows into named test
 * cases, and EachAutoTest runs one scenario through the AutoTestRunner prefab until
 * AutoTestEndCanvas appears, then unloads the scene. The static InitScene and sCategoryIndex are
 * shared across tests.
 */
using System.Collections;
using System.IO;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using Object = UnityEngine.Object;
using System.Text;

public class UCBTestRunner
{
    /// <summary>
    /// Counter used as a prefix in generated test names. AutoTestCase increments it on each
    /// enumeration, giving "1-" and then "2-", and ClearIndex resets it to 0.
    /// </summary>
    private static int sCategoryIndex = 0;
    /// <summary>
    /// Null until LoadTestCase runs; EachAutoTest loads it on demand.
    /// </summary>
    static string InitScene = null;

    [OneTimeSetUp]
    public void OneTimeSetUp()
    {
        InitScene = null;
    }

    /// <summary>
    /// The test itself is ignored; its case source ClearIndex resets sCategoryIndex when cases are
    /// built.
    /// </summary>
    [Ignore("Indexリセット用")]
    [TestCaseSource("ClearIndex")]
    public IEnumerator Dummy()
    {
        yield return null;
    }

    [Timeout(100000000)]
    [UnityTest]
    public IEnumerator LoadTestCategory()
    {
        var DATA_SSID = App.AppInfo.GAS_SSID_AUTOTEST;
        byte[] rawData = null;
        string filePath = "Assets/AppData/Resources/AutoTest/testcategory.txt.bytes";

        yield return AppUtil.GetGSSData(DATA_SSID, "Category", (result) =>
        {
            rawData = result;
        });

        // CreateText truncates the file, so it is opened only once the data has come.
        StreamWriter sw = File.CreateText(filePath);
        sw.Write(Encoding.UTF8.GetString(rawData));
        sw.Flush();
        sw.Close();
    }

    [Timeout(100000000)]
    [UnityTest]
    public IEnumerator LoadTestCase()
    {
        var DATA_SSID = App.AppInfo.GAS_SSID_AUTOTEST;
        byte[] rawData = null;
        string filePath = "Assets/AppData/Resources/AutoTest/testdata.txt.bytes";

        yield return AppUtil.GetGSSData(DATA_SSID, App.AutoTest.TESTCASE_SHEET, (result) =>
        {
            rawData = result;
        });

        // Trailing whitespace is trimmed so the stored data ends at the last row.
        var testCaseData = Encoding.UTF8.GetString(rawData).TrimEnd();
        StreamWriter sw = File.CreateText(filePath);
        sw.Write(testCaseData);
        sw.Flush();
        sw.Close();
        AutoTestRunner.AllTestCases = testCaseData;

        // Row index 2, field index 4 holds the initial scene, which is the third line and its
        // fifth tab-separated field.
        var testCaseList = testCaseData.Split('\n');
        var fieldList = testCaseList[2].Split('\t');
        InitScene = fieldList[4];
    }


    [Timeout(100000000)]
    [UnityTest]
    public IEnumerator DoTest()
    {
        // Reloads the case data, then runs the whole set at game speed 5 in a single runner until
        // AutoTestEndCanvas appears.
        yield return LoadTestCase();

        App.Settings.GAME_SPEED = 5.0f;
        GameObject testRunner = Object.Instantiate(Resources.Load<GameObject>("AutoTestRunner"));
        AutoTestRunner.InitScene = InitScene;

        while (GameObject.Find("AutoTestEndCanvas") == null) yield return null;
        // The canvas is removed so that a later wait for it does not pass at once.
        Object.Destroy(GameObject.Find("AutoTestEndCanvas"));
        GameObject.Destroy(testRunner);
    }

    [Timeout(100000000)]
    [UnityTest]
    [TestCaseSource("AutoTestCase")]
    public IEnumerator Set1_NormalSpeed(string scenarioNo)
    {
        yield return EachAutoTest(scenarioNo: scenarioNo, 1.0f, Vector2.zero);
    }

    [Timeout(100000000)]
    [UnityTest]
    [TestCaseSource("AutoTestCase")]
    public IEnumerator Set2_HighSpeed(string scenarioNo)
    {
        yield return EachAutoTest(scenarioNo: scenarioNo, 5.0f, Vector2.zero);
    }

    [Timeout(100000000)]
    [UnityTest]
    [TestCaseSource("AutoTestCase")]
    public IEnumerator Set2_HighSpeed全言語(string scenarioNo)
    {
        // Runs the scenario once for each language in App.BuildInfo.LANG_TYPE.
        yield return AutoTest(scenarioNo: scenarioNo, 5.0f, Vector2.zero);
    }


    public IEnumerator AutoTest(string scenarioNo, float speed, Vector2 screenSize)
    {
        foreach (var lang in App.BuildInfo.LANG_TYPE)
        {
            App.Settings.LANGUAGE = lang;
            yield return EachAutoTest(scenarioNo, speed, screenSize);
        }
    }

    public IEnumerator EachAutoTest(string scenarioNo, float speed, Vector2 screenSize)
    {
        // Scenario tests can run without DoTest, so InitScene is fetched here when it is missing.
        if (InitScene == null) yield return LoadTestCase();
        // An empty scenario number ends the test without running anything.
        if ("" == scenarioNo) yield break;

        //Nで終わるテストは速度一定で
        if ('N' == scenarioNo[scenarioNo.Length - 1])
        {
            // Example: scenario "12N" runs at speed 1.0 even when it is called from
            // Set2_HighSpeed.
            speed = 1.0f;
        }
        App.Settings.GAME_SPEED = speed;

        var activeScene = SceneManager.GetActiveScene();
        if (activeScene.name.Contains("TestScene"))
        {
            foreach (GameObject obj in activeScene.GetRootGameObjects())
            {
                //UnityMainThreadDispatcherやEasingの初期化を二重に走らせないため、Sceneを残す
                Object.DontDestroyOnLoad(obj);
            }
        }

        // A runner left over from an earlier test is destroyed before the new one starts.
        var preRunner = GameObject.Find("AutoTestRunner(Clone)");
        if (preRunner != null)
        {
            Object.Destroy(preRunner);
        }

        GameObject testRunner = Object.Instantiate(Resources.Load<GameObject>("AutoTestRunner"));
        // Static fields hand the scenario and the start scene to the new runner.
        AutoTestRunner.UCBTestTarget = scenarioNo;
        AutoTestRunner.InitScene = InitScene;

        while (GameObject.Find("AutoTestEndCanvas") == null) yield return null;
        Object.Destroy(GameObject.Find("AutoTestEndCanvas"));
        GameObject.Destroy(testRunner);

        var testScene = SceneManager.GetActiveScene();

        //各テスト終了後にUnityの初期状態に戻す
        Scene emptyScene = SceneManager.CreateScene("Empty");
        // The empty scene is made active before the unload, so the test scene is neither the
        // active scene nor the only loaded scene when it goes.
        SceneManager.SetActiveScene(emptyScene);
        AsyncOperation async = SceneManager.UnloadSceneAsync(testScene);
        while (!async.isDone) yield return null;
        (new GameObject()).AddComponent<AudioListener>(); //カメラ得られず、AudioListenerが2つあると赤エラーが発生する対策
    }

    /// <summary>
    /// Sets the counter back to 0 and yields a single case that is expected to return true.
    /// </summary>
    static IEnumerable ClearIndex()
    {
        sCategoryIndex = 0;

        yield return new TestCaseData().Returns(true);
    }

    static IEnumerable AutoTestCase()
    {
        sCategoryIndex++;
        var index = sCategoryIndex + "-";

        // Reads the testdata asset that LoadTestCase writes, trimming trailing newlines so no
        // empty last row is parsed.
        string testData = Resources.Load<TextAsset>("AutoTest/testdata.txt").text.TrimEnd('\n');
        string[] tsvdataList = testData.Split('\n');

        foreach (string line in tsvdataList)
        {
            var fieldList = line.Split('\t');
            var testSet = new AutoTestRunner.TestSetTSV(fieldList);
            // Rows whose TestSetTSV has a null Target or an empty ScenarioNo are skipped. Names
            // read like "1-12. label".
            if (testSet.Target != null && "" != testSet.ScenarioNo)
            {
                yield return new TestCaseData(testSet.ScenarioNo).SetName(index + testSet.ScenarioNo + ". " + testSet.ScenarioLabel).Returns(true);
            }
        }
    }
}
