// Stand-in for Unity's player loop (UnityEngine): messages found by reflection, activation,
// Instantiate, Destroy, coroutines, the 0.02 s frame and scene loads. Not Unity: Engine is the
// host API that the example drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame is exactly this long. Time.deltaTime always returns it and Engine.time is
        /// frameCount times it, whereas Unity's frame length varies with the device.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int componentCount;
        private static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static int frameCount { get; private set; }
        public static double time { get; private set; }
        public static string sceneName { get; internal set; } = string.Empty;

        /// <summary>Destroys every object and starts again at time 0, for tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(roots)) DestroyNow(go);
            roots.Clear();
            kept.Clear();
            coroutines.Clear();
            destroys.Clear();
            loads.Clear();
            Resources.prefabs.Clear();
            SceneManager.ClearHandlers();
            frameCount = 0;
            time = 0;
            sceneName = string.Empty;
            Input.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
        }

        /// <summary>One frame: Start, FixedUpdate, Update, coroutines, due destroys, scene loads.</summary>
        public static void Frame()
        {
            frameCount++;
            time = frameCount * (double)FrameTime;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            }
            // FixedUpdate is sent once per frame, after Start and before Update; Unity may send it
            // zero or several times a frame to keep a fixed step.
            foreach (MonoBehaviour b in Behaviours()) { if (b.started && Live(b)) Send(b, "FixedUpdate"); }
            foreach (MonoBehaviour b in Behaviours()) { if (b.started && Live(b)) Send(b, "Update"); }
            foreach (Coroutine c in new List<Coroutine>(coroutines))
            {
                if (coroutines.Contains(c) && c.frame < frameCount && time >= c.resumeAt - 1e-6) Step(c);
            }
            foreach (KeyValuePair<Object, double> d in new List<KeyValuePair<Object, double>>(destroys))
            {
                if (d.Value <= time + 1e-6) { destroys.Remove(d); DestroyNow(d.Key); }
            }
            foreach (AsyncOperation op in new List<AsyncOperation>(loads))
            {
                // A released load completes within this frame and builds no objects, so the new
                // scene holds only the kept roots, where Unity loads the scene's contents over
                // later frames.
                if (op.allowSceneActivation) { loads.Remove(op); LoadScene(op); }
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>True while a tween, coroutine, due destroy or released scene load is pending.</summary>
        public static bool Busy()
        {
            foreach (GameObject go in AllObjects())
            {
                foreach (Component c in go.components) { if (c is iTween) return true; }
            }
            return coroutines.Count > 0 || destroys.Count > 0 || loads.Exists(op => op.allowSceneActivation);
        }

        /// <summary>Every object of the scene (and the kept ones), active or not, roots first.</summary>
        public static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in new List<GameObject>(roots)) all.AddRange(Subtree(root, false));
            return all;
        }

        public static List<T> FindAll<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) { if (c is T t && !c.destroyed) found.Add(t); }
            }
            return found;
        }

        /// <summary>Sends a message (such as OnClick) to every behaviour on the object.</summary>
        public static void SendMessage(GameObject go, string message)
        {
            foreach (Component c in new List<Component>(go.components))
            {
                if (c is MonoBehaviour b && Live(b)) Send(b, message);
            }
        }

        internal static List<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            List<GameObject> list = new List<GameObject>();
            if (activeOnly && !go.activeInHierarchy) return list;
            list.Add(go);
            foreach (Transform child in new List<Transform>(go.transform.children)) list.AddRange(Subtree(child.gameObject, activeOnly));
            return list;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects())
            {
                foreach (Component c in go.components) { if (c is MonoBehaviour b) list.Add(b); }
            }
            return list;
        }

        private static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            string key = b.GetType().FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = b.GetType(); t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                object result = method.Invoke(b, null);
                // Any message that returns an IEnumerator, Update included, starts as a coroutine;
                // Unity allows this for Start but not for Awake or Update.
                if (result is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                Console.WriteLine("error: " + inner.GetType().Name + ": " + inner.Message + " (" + b.GetType().Name + "." + message + ")");
                Console.WriteLine(inner.StackTrace);
            }
        }

        internal static void Awaken(Component component)
        {
            if (!(component is MonoBehaviour b) || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>The whole subtree is already active; each object is checked again before its messages.</summary>
        internal static void ActivatePass(GameObject go)
        {
            foreach (GameObject o in Subtree(go, true))
            {
                foreach (Component c in new List<Component>(o.components))
                {
                    if (!o.activeInHierarchy) break;
                    Awaken(c);
                }
            }
        }

        internal static void DeactivatePass(List<GameObject> wasActive)
        {
            foreach (GameObject o in wasActive)
            {
                if (o.activeInHierarchy) continue;
                coroutines.RemoveAll(c => c.owner.gameObject == o);
                foreach (Component c in new List<Component>(o.components))
                {
                    if (c is MonoBehaviour b && b.awoken && b.enabled && !b.destroyed) Send(b, "OnDisable");
                }
            }
        }

        internal static GameObject Find(string name)
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Value is Component c) || c is Transform) continue;
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    }
                }
            }
            // The copy is a root and is always made active, even from an inactive original, while
            // Unity's clone keeps the original's active state.
            copy.active = true;
            ActivatePass(copy);
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name);
            go.active = parent != null && original.active;
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            go.transform.rotation = original.transform.rotation;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component clone = Clone(c);
                go.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in original.transform.children) Copy(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// The engine's own components are copied whole; a script keeps its field initializers and
        /// gets only what Unity serializes: public fields and [SerializeField] private ones.
        /// </summary>
        private static Component Clone(Component c)
        {
            Type type = c.GetType();
            if (type.Assembly == typeof(Engine).Assembly)
            {
                Component copy = (Component)c.Clone();
                copy.awoken = copy.started = false;
                return copy;
            }
            Component clone = (Component)Activator.CreateInstance(type, true);
            ((Behaviour)clone).enabled = ((Behaviour)c).enabled;
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Field values are assigned, not serialized, so a list or other reference-type
                    // field is shared by original and clone, whereas Unity gives the clone its own
                    // copy.
                    if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField))) f.SetValue(clone, f.GetValue(c));
                }
            }
            return clone;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroys.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component component)
            {
                // A component is removed at once with no OnDisable or OnDestroy message, both of
                // which Unity sends.
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                coroutines.RemoveAll(c => c.owner == component);
                return;
            }
            GameObject go = (GameObject)obj;
            List<GameObject> subtree = Subtree(go, false);
            List<GameObject> wasActive = Subtree(go, true);
            go.active = false;
            // Objects that were live get OnDisable here but never OnDestroy, which Unity also
            // sends.
            DeactivatePass(wasActive);
            foreach (GameObject o in subtree)
            {
                o.destroyed = true;
                foreach (Component c in o.components) c.destroyed = true;
                coroutines.RemoveAll(c => c.owner.gameObject == o);
            }
            go.transform.parent = null;
            roots.Remove(go);
            kept.Remove(go);
        }

        internal static void Keep(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null) return;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            // A child is not refused: its whole root is kept, where Unity keeps only root objects
            // and warns otherwise.
            kept.Add(go);
        }

        private static void LoadScene(AsyncOperation op)
        {
            foreach (GameObject root in new List<GameObject>(roots))
            {
                if (!kept.Contains(root)) DestroyNow(root);
            }
            destroys.RemoveAll(d => d.Key == null);
            sceneName = op.sceneName;
            op.isDone = true;
            SceneManager.RaiseLoaded(new Scene(op.sceneName));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + " (coroutine of " + c.owner.GetType().Name + ")");
                Console.WriteLine(e.StackTrace);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            c.frame = frameCount;
            // Only WaitForSeconds delays a routine. Any other yielded value, a Coroutine included,
            // resumes it next frame, while Unity waits for a yielded Coroutine to finish.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? time + w.seconds : time;
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal int frame;
        internal double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        internal string sceneName;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return Engine.FrameTime; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }

        public Scene(string name) { this.name = name; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            op.sceneName = sceneName;
            Engine.loads.Add(op);
            return op;
        }

        public static Scene GetActiveScene() { return new Scene(Engine.sceneName); }

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single);
        }

        internal static void ClearHandlers() { sceneLoaded = null; }
    }
}
