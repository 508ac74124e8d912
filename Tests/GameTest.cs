using System.IO;
using System.Net;
using System.Net.Sockets;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Once for all tests: preferences in a temporary file, the GAS stand-in on a free local port with
/// the spreadsheets of Tests/GasData, and the Player's scenes and prefabs.
/// </summary>
[SetUpFixture]
public class GameTestSetup
{
    public static string GasFolder;
    HttpListener gas;

    [OneTimeSetUp]
    public void Start()
    {
        string temp = Path.Combine(Path.GetTempPath(), "osiri-tests-" + System.Guid.NewGuid());
        PlayerPrefs.FilePath = Path.Combine(temp, "playerprefs.json");
        GasFolder = Path.Combine(temp, "gas");
        foreach (string file in Directory.GetFiles(Path.Combine(TestContext.CurrentContext.TestDirectory, "GasData"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(GasFolder, Path.GetRelativePath(Path.Combine(TestContext.CurrentContext.TestDirectory, "GasData"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        gas = GasServer.Start(GasFolder, port);
        System.Environment.SetEnvironmentVariable("GAS_URL", "http://127.0.0.1:" + port + "/exec");
        Debug.Quiet = true;
        GameScenes.Register();
    }

    [OneTimeTearDown]
    public void Stop()
    {
        gas.Stop();
    }
}

/// <summary>
/// A test on a clean engine and empty preferences, with frames of 1/60 second.
/// </summary>
public abstract class GameTest
{
    [SetUp]
    [TearDown]
    public void Clean()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        App.BuildInfo.IsRelease = true;
    }

    protected static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f) Host.Step(1 / 60f);
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds; then asserts it.</summary>
    protected static void Until(System.Func<bool> condition, float seconds = 10, string what = "condition")
    {
        for (float t = 0; t < seconds && !condition(); t += 1 / 60f) Host.Step(1 / 60f);
        Assert.IsTrue(condition(), what + " within " + seconds + " s");
    }

    protected static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    protected static void Click(string name)
    {
        Assert.IsTrue(Host.Click(Find(name)), name + " clicked");
    }

    /// <summary>From the title scene into World, as a player would.</summary>
    protected static void EnterWorld()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("タイトル");
        Until(() => Find("TitleScreen") != null, 5, "TitleScreen");
        Click("TitleScreen");
        Until(() => Find("World") != null && Find("OsiriGroup/プリン") != null, 5, "World with プリン");
        Frames(0.5f);
    }

    /// <summary>The rows that the GAS stand-in holds for a sheet.</summary>
    protected static string[] Rows(string ssid, string sheet)
    {
        string path = Path.Combine(GameTestSetup.GasFolder, ssid, sheet + ".tsv");
        return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
    }
}
