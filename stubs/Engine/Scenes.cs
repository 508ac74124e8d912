// Stand-in for UnityEngine.SceneManagement: scenes are built by name from the builders that the
// host registers (Host.RegisterScene).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public readonly string name;
        public SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data?.name; } }
        public GameObject[] GetRootGameObjects()
        {
            var self = data;
            return Host.Objects.Where(g => g.transform.parent == null && g.sceneData == self).ToArray();
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                // Every handler gets LoadSceneMode.Single, whatever the load, while Unity passes
                // the mode the scene was actually loaded with, such as Additive.
                Host.Guard(() => { handler(scene, LoadSceneMode.Single); return null; });
            }
        }

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(() => Host.LoadScene(sceneName));
            Host.sceneOperations.Add(op);
            return op;
        }
        public static Scene GetActiveScene() { return new Scene(Host.ActiveSceneData); }
        public static Scene CreateScene(string sceneName)
        {
            var data = new SceneData(sceneName);
            Host.LoadedScenes.Add(data);
            return new Scene(data);
        }
        public static bool SetActiveScene(Scene scene)
        {
            if (!Host.LoadedScenes.Contains(scene.data)) return false;
            Host.ActiveSceneData = scene.data;
            return true;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation(() => Host.UnloadScene(scene.data));
            Host.sceneOperations.Add(op);
            return op;
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A scene operation: done at the end of a frame once activation is allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly System.Action work;
        internal AsyncOperation(System.Action work) { this.work = work; }
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        internal void Complete()
        {
            work();
            progress = 1;
            isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator root;
        internal string methodName;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal object waiting;
        internal int waitFrame;
        internal float waitStart;
        internal bool finished;
        /// <summary>What the routine threw, if it ended so.</summary>
        public System.Exception error { get; internal set; }
        public bool IsFinished { get { return finished; } }
    }

    /// <summary>Waits in scaled time.</summary>
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>Waits in unscaled frame time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSecondsRealtime(float seconds) { end = Time.realtimeSinceStartup + seconds; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < end; } }
    }
}
