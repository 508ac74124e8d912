// The Player: the host program that Unity would be. It loads the title scene, runs frames paced
// to the clock, and reads commands from standard input, one a line:
//   click NAME          touch an object (a button, or a collider) and let go
//   drag NAME DX DY     press on an object, move DX, DY screen pixels over a few frames, let go
//   type NAME TEXT      type TEXT into the input field of NAME (a debug-menu row) and end the edit
//   pick NAME INDEX     pick entry INDEX of the dropdown of NAME (a debug-menu row)
//   wait SECONDS        let the game run
//   show                the active objects, with their texts and sprites
//   quit                (or the end of the input) saves the preferences and ends
// Usage: dotnet run --project Player [-- --debug]   (--debug: a development build, with the debug menu)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1 / 60f;
    /// <summary>Unity's Time.maximumDeltaTime: a frame counts at most this long.</summary>
    const double MaximumDeltaTime = 1 / 3.0;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double nextFrame, lastFrame;

    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        if (args.Contains("--debug")) App.BuildInfo.IsRelease = false;
        GameScenes.Register();
        SceneManager.LoadScene("タイトル");

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        while (true)
        {
            if (commands.TryTake(out string line))
            {
                Console.WriteLine("> " + line);
                if (!Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries))) break;
            }
            Frame();
        }
        PlayerPrefs.Save();
    }

    /// <summary>One frame, waiting for the clock (a frame that comes late is not caught up),
    /// stepped with the time that really passed since the previous one, as Time.deltaTime is.</summary>
    static void Frame()
    {
        nextFrame = Math.Max(nextFrame + FrameTime, clock.Elapsed.TotalSeconds);
        double wait = nextFrame - clock.Elapsed.TotalSeconds;
        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        double now = clock.Elapsed.TotalSeconds;
        // a frame that wakes a frame or more late counts the clock anew from itself, so the next one is not hurried in
        if (now - nextFrame >= FrameTime) nextFrame = now;
        Host.Step((float)Math.Min(now - lastFrame, MaximumDeltaTime));
        lastFrame = now;
    }

    static bool Run(string[] words)
    {
        if (words.Length == 0) return true;
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        if (words.Length > 1 && target == null && words[0] != "wait")
        {
            Console.WriteLine("no active object " + words[1]);
            return true;
        }
        bool done = true;
        switch (words[0])
        {
            case "click":
                done = Host.Click(target);
                break;
            case "drag":
                done = Host.Press(target);
                if (!done) break;
                Vector3 start = Host.MousePosition, move = new Vector3(float.Parse(words[2]), float.Parse(words[3]), 0);
                for (int i = 1; i <= 5; i++)
                {
                    Host.MousePosition = start + move * (i / 5f);
                    Frame();
                }
                Host.Release();
                break;
            case "type":
                var field = target.GetComponentInChildren<InputField>();
                done = field != null && field.Type(string.Join(" ", words.Skip(2)));
                break;
            case "pick":
                var dropdown = target.GetComponentInChildren<Dropdown>();
                done = dropdown != null && dropdown.Pick(int.Parse(words[2]));
                break;
            case "wait":
                for (double end = clock.Elapsed.TotalSeconds + double.Parse(words[1]); clock.Elapsed.TotalSeconds < end;) Frame();
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command " + words[0]);
                break;
        }
        if (!done) Console.WriteLine(words[1] + " can't be used now");
        return true;
    }

    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (var go in Host.AllObjects.Where(g => g.activeInHierarchy))
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMesh>()?.text;
            Sprite sprite = go.GetComponent<SpriteRenderer>()?.sprite ?? go.GetComponent<Image>()?.sprite;
            Console.WriteLine("  " + path + (text != null ? " \"" + text + "\"" : "") + (sprite != null ? " [" + sprite.name + "]" : ""));
        }
    }
}
