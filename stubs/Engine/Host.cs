// Stand-in for the Unity player loop: what the host registers (scenes, prefabs), one frame at a
// time (Start, FixedUpdate, mouse, Update, animators, coroutines, Invoke, destroys, scene loads),
// and touches that the host program or a test gives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        /// <summary>Every object of the loaded scenes, in the order of creation.</summary>
        public static IEnumerable<GameObject> AllObjects { get { return Objects.ToArray(); } }
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<SceneData> LoadedScenes = new List<SceneData>();
        internal static readonly List<AsyncOperation> sceneOperations = new List<AsyncOperation>();
        internal static SceneData ActiveSceneData;
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");
        static int suspend;
        static float fixedTime;
        static GameObject pressed;

        static Host() { Reset(); }

        /// <summary>Removes every object, scene, coroutine and timer, and restarts time.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToArray()) go.destroyed = true;
            Objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            sceneOperations.Clear();
            LoadedScenes.Clear();
            ActiveSceneData = new SceneData("");
            LoadedScenes.Add(ActiveSceneData);
            Time.Restart();
            fixedTime = 0;
            pressed = null;
        }

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Builds a prefab asset: it never wakes and Find never sees it; its clones do.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            suspend++;
            try
            {
                GameObject root = build();
                foreach (var t in root.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.isAsset = true;
                    Objects.Remove(t.gameObject);
                }
                prefabs[path] = root;
                return root;
            }
            finally { suspend--; }
        }
        internal static GameObject Prefab(string path) { return prefabs.TryGetValue(path, out var go) ? go : null; }

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        #region lifecycle
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a script's method by name; an exception is logged and the frame goes on.</summary>
        internal static void Message(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            object result = Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }));
            if (result is IEnumerator routine) StartCoroutine(target, routine, null);
        }
        internal static void Call(MonoBehaviour target, string name) { Message(target, name, null); }

        /// <summary>Runs an action as Unity runs a callback: an exception becomes a logged error.</summary>
        public static object Guard(Func<object> action)
        {
            try { return action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        static IEnumerable<GameObject> Tree(GameObject go, bool activeOnly)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (activeOnly && !child.gameObject.activeSelf) continue;
                foreach (var g in Tree(child.gameObject, activeOnly)) yield return g;
            }
        }

        /// <summary>An object became active: Awake what has not woken, then OnEnable.</summary>
        internal static void Wake(GameObject go)
        {
            if (suspend > 0 || !go.activeInHierarchy) return;
            foreach (var g in Tree(go, true).ToArray())
            {
                foreach (var b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (!g.activeInHierarchy) break;
                    WakeComponent(b);
                }
            }
        }
        internal static void WakeComponent(Behaviour b)
        {
            if (suspend > 0 || !(b is MonoBehaviour mb)) return;
            if (!b.awakened)
            {
                b.awakened = true;
                Call(mb, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(mb, "OnEnable");
        }

        /// <summary>An object became inactive: OnDisable, and its coroutines stop.</summary>
        internal static void Deactivated(GameObject go)
        {
            if (suspend > 0) return;
            foreach (var g in Tree(go, true).ToArray())
            {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.awakened && b.enabled) Call(b, "OnDisable");
                    StopCoroutines(c => c.owner == b);
                }
            }
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awakened)
                {
                    if (mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                if (c is MonoBehaviour owner) StopCoroutines(co => co.owner == owner);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            if (go.activeInHierarchy) Deactivated(go);
            foreach (var g in Tree(go, false).ToArray())
            {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.awakened) Call(b, "OnDestroy");
                    StopCoroutines(co => co.owner == b);
                }
                foreach (var comp in g.components) comp.destroyed = true;
                g.destroyed = true;
                Objects.Remove(g);
            }
            go.transform.parent?.children.Remove(go.transform);
        }
        #endregion

        #region instantiate
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root;
            suspend++;
            try
            {
                root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                foreach (var c in map.Values.OfType<Component>().ToArray()) Remap(c, map);
            }
            finally { suspend--; }
            Wake(root);
            return root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.SetActive(source.activeSelf);
            Transform from = source.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            map[source] = go;
            map[from] = to;
            foreach (var c in source.components.Skip(1))
            {
                Component copy = CloneComponent(c);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in from.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(to, false);
            }
            return go;
        }

        static Component CloneComponent(Component source)
        {
            Type type = source.GetType();
            Component copy;
            if (source is MonoBehaviour && type.Assembly != typeof(Host).Assembly)
            {
                // A script gets what Unity serializes: public and [SerializeField] fields.
                copy = (Component)Activator.CreateInstance(type, true);
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Copies values by reference and for any field type, so arrays, lists and
                        // [Serializable] class values end up shared by source and clone. Unity
                        // gives the clone its own copies and skips types it cannot serialize.
                        if ((f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField))) f.SetValue(copy, f.GetValue(source));
                    }
                }
            }
            else
            {
                copy = source.CloneRaw();
                (copy as ICloneHook)?.OnCloned();
            }
            if (copy is Behaviour b) { b.awakened = false; b.started = false; }
            copy.destroyed = false;
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    // Only single Object fields and Object[] arrays are pointed at the clones. A
                    // List of objects keeps referring to the source tree, where Unity would remap
                    // it.
                    if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (value is Object[] array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (!ReferenceEquals(copy[i], null) && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        }
                        f.SetValue(c, copy);
                    }
                }
            }
        }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Starts a routine that belongs to no object (a test body).</summary>
        public static Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(null, routine, null); }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines.Where(match).ToArray()) { co.finished = true; coroutines.Remove(co); }
        }

        /// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    co.error = e;
                    Debug.LogException(e);
                    break;
                }
                if (!moved) { co.stack.Pop(); continue; }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = yielded;
                co.waitFrame = Time.frameCount;
                co.waitStart = Time.time;
                return;
            }
            co.finished = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case WaitForSeconds w: return Time.time >= co.waitStart + w.seconds;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.finished;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > co.waitFrame;
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) { invokes.Add((target, method, Time.time + delay)); }
        #endregion

        #region frame
        /// <summary>Runs one frame of the given length in seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();

            fixedTime += Time.deltaTime;
            // At most 20 FixedUpdates run in one frame, and any time left beyond that is dropped;
            // Unity bounds this catch-up with Time.maximumDeltaTime instead.
            for (int i = 0; fixedTime >= Time.fixedDeltaTime && i < 20; i++)
            {
                fixedTime -= Time.fixedDeltaTime;
                foreach (var b in Behaviours()) Call(b, "FixedUpdate");
            }
            if (fixedTime >= Time.fixedDeltaTime) fixedTime = 0;

            if (pressed != null) SendMouse(pressed, "OnMouseDrag");
            foreach (var b in Behaviours()) Call(b, "Update");
            foreach (var go in Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) c.Tick(Time.deltaTime);
            }

            foreach (var co in coroutines.ToArray())
            {
                if (!co.finished && co.waitFrame < Time.frameCount && Ready(co)) Advance(co);
            }
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                if (inv.target) Call(inv.target, inv.method);
            }
            EndOfFrame();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Objects.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray())
                .Where(b => b.started && b.isActiveAndEnabled && !b.destroyed);
        }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var go in Objects.ToArray())
                {
                    foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (b.started || !b.awakened || !b.isActiveAndEnabled || b.destroyed) continue;
                        b.started = true;
                        again = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            foreach (var op in sceneOperations.ToArray())
            {
                // A scene operation jumps to 0.9 and, when activation is allowed, completes at the
                // end of the next frame that runs, where a Unity load can take several frames.
                op.progress = Math.Max(op.progress, 0.9f);
                if (!op.allowSceneActivation) continue;
                sceneOperations.Remove(op);
                op.Complete();
            }
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null && g.sceneData == scene).ToArray()) DestroyNow(go);
            LoadedScenes.Remove(scene);
        }

        internal static void LoadScene(string name)
        {
            foreach (var scene in LoadedScenes.ToArray()) UnloadScene(scene);
            var loaded = new SceneData(name);
            LoadedScenes.Add(loaded);
            ActiveSceneData = loaded;
            if (!sceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
                return;
            }
            var before = Objects.ToArray();
            suspend++;
            try { build(); }
            finally { suspend--; }
            // what the build made wakes, also what it moved to DontDestroyOnLoad
            foreach (var root in Objects.Except(before).Where(g => g.transform.parent == null).ToArray()) Wake(root);
            SceneManager.RaiseLoaded(new Scene(loaded));
        }
        #endregion

        #region touches
        /// <summary>The object that gets a collider's mouse events: its Rigidbody2D's, else its own.</summary>
        static GameObject Receiver(Collider2D collider)
        {
            Rigidbody2D body = collider.attachedRigidbody;
            return body != null ? body.gameObject : collider.gameObject;
        }

        static void SendMouse(GameObject go, string message)
        {
            if (go) go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

        /// <summary>Presses on an object: a UI control is used at once; its collider (or its first active child's) gets OnMouseDown.</summary>
        public static bool Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var control = go.GetComponent<UI.Selectable>();
            if (control != null) return control.Press();
            // There is no raycast: the given object gets the press even when another collider lies
            // above it or it is off screen. Unity sends mouse events to the collider under the
            // pointer.
            var collider = go.GetComponentsInChildren<Collider2D>().FirstOrDefault(c => c.enabled);
            if (collider == null) return false;
            Input.mousePosition = Camera.main.WorldToScreenPoint(collider.bounds.center);
            pressed = Receiver(collider);
            pressedCollider = collider;
            SendMouse(pressed, "OnMouseDown");
            return true;
        }
        static Collider2D pressedCollider;

        /// <summary>Lets go of the pressed object: OnMouseUp, and OnMouseUpAsButton over its collider.</summary>
        public static void Release()
        {
            if (pressed == null) return;
            GameObject go = pressed;
            pressed = null;
            SendMouse(go, "OnMouseUp");
            if (!pressedCollider) return;
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            point.z = pressedCollider.bounds.center.z;
            if (pressedCollider.bounds.Contains(point)) SendMouse(go, "OnMouseUpAsButton");
        }

        public static bool Click(GameObject go)
        {
            if (!Press(go)) return false;
            Release();
            return true;
        }
        #endregion
    }

    internal interface ICloneHook { void OnCloned(); }
}
