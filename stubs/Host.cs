// Stand-in for the Unity engine: the player loop, scenes, prefabs, cloning and destruction that
// Unity runs for the scripts. The host program (example/) registers scenes and resources and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Host
    {
        /// <summary>While true (a scene or a resource being built) added components are not woken.</summary>
        public static bool building;
        public static bool quit;
        /// <summary>How many scenes have been loaded since the start.</summary>
        public static int sceneLoads;
        /// <summary>Every line printed: logs, sounds, ads, scene loads and quit.</summary>
        public static List<string> log = new List<string>();
        public static bool echo = true;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static string pendingScene;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static string loadedScene = "";

        public static void Print(string line)
        {
            log.Add(line);
            if (echo) Console.WriteLine(line);
        }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>Clears every object, timer and input, as a fresh start of the player does.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects = new List<GameObject>();
            coroutines.Clear(); asyncOps.Clear(); doomed.Clear();
            pendingScene = null; quit = false; loadedScene = "";
            log.Clear();
            Time.Reset(); Input.Reset(); Physics.Reset(); Resources.Reset();
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.prefab) yield return go;
        }

        /// <summary>Makes a built object a prefab: out of the scene, with no calls.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (building || go.prefab || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract) { m = mi; break; }
            }
            methods[key] = m;
            return m;
        }

        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Print("Exception in " + b.GetType().Name + "." + name + ": " + e.InnerException);
            }
        }

        internal static void Send(GameObject go, string name, object arg)
        {
            if (go.destroyed || go.dying) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b.enabled && b.awoken) Call(b, name, arg);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in Objects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour b && b.enabled && b.awoken && !b.destroyed) list.Add(b);
            return list;
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, name);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.started) continue;
                    b.started = any = true;
                    Call(b, "Start");
                }
            }
        }

        /// <summary>One frame: one physics step of Time.fixedDeltaTime, then Update, coroutines, LateUpdate and OnGUI.</summary>
        public static void Frame()
        {
            if (quit) return;
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            // Exactly one FixedUpdate and physics step runs per frame while timeScale is above
            // zero, unlike Unity, which runs as many fixed steps as the elapsed time needs, which
            // may be none or several.
            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate");
                Physics.Step();
            }
            Broadcast("Update");
            StepCoroutines();
            StepAsync();
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            EndOfFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, frame = Time.frameCount };
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext()) { c.done = true; return; }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed) { coroutines.Remove(c); continue; }
                // A coroutine whose owner is inactive is held here and resumes when the owner is
                // active again, unlike Unity, which stops coroutines for good when their
                // GameObject is deactivated.
                if (c.frame == Time.frameCount || !c.owner.gameObject.activeInHierarchy) continue;
                bool ready = c.wait is WaitForSeconds ? Time.time >= c.resumeAt
                    : c.wait is AsyncOperation op ? op.isDone : true;
                if (!ready) continue;
                Step(c);
                if (c.done) coroutines.Remove(c);
            }
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { scene = name };
            asyncOps.Add(op);
            return op;
        }

        static void StepAsync()
        {
            foreach (AsyncOperation op in asyncOps.ToArray())
            {
                // Progress rises by a fixed 0.15 each frame and holds at 0.9 until activation is
                // allowed, unlike Unity, where progress follows the actual loading work.
                if (op.progress < 0.9f) op.progress = Mathf.Min(0.9f, op.progress + 0.15f);
                else if (op.allowSceneActivation)
                {
                    op.progress = 1; op.isDone = true;
                    asyncOps.Remove(op);
                    pendingScene = op.scene;
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (delay <= 0 && obj is GameObject go) go.dying = true;
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> d in doomed.ToArray())
            {
                if (d.Value > Time.time + 1e-4f) continue;
                doomed.Remove(d);
                if (d.Key is GameObject go) DestroyNow(go);
                else if (d.Key is Component c) DestroyComponent(c);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                if (!scenes.ContainsKey(name)) throw new ArgumentException("No scene named " + name);
                foreach (GameObject go in Objects())
                    if (go.transform.parent == null && !go.keep) DestroyNow(go);
                asyncOps.Clear(); doomed.Clear();
                loadedScene = name;
                sceneLoads++;
                Print("scene: " + name);
                building = true;
                try { scenes[name](); }
                finally { building = false; }
                foreach (GameObject go in Objects())
                    if (go.transform.parent == null) AwakeTree(go);
            }
            Input.EndFrame();
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b && b.awoken)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            go.transform.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static Object Clone(Object original, Pose? pose)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.parent = null;
            copy.transform.position = pose.HasValue ? pose.Value.position : source.transform.position;
            copy.transform.rotation = pose.HasValue ? pose.Value.rotation : source.transform.rotation;
            AwakeTree(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            bool rect = source.transform is RectTransform;
            GameObject go = rect ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parent = go.transform;
            }
            return go;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) return false;
            return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, engine)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
            Type t = v.GetType();
            // A delegate is copied into the clone as the same reference, unlike Unity, which does
            // not serialize delegate fields, so an instantiated copy there keeps the field's
            // default.
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object n = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
