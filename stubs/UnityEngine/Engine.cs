// Engine stand-in: the host's part (scene list, frame loop, messages, coroutines, Invoke, deferred
// destroys and Instantiate's copies). The members marked "stand-in only" have no engine equivalent;
// the host (example/, tests/) uses them to set scenes up and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where deltaTime, time and frameCount are read-only properties, these are plain
    /// static fields that any code can overwrite.
    /// </summary>
    public static class Time
    {
        public static float deltaTime = 1f / 60f;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    /// <summary>Stand-in only: the host's side of the engine.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static float fixedAccumulator;
        internal static int activeScene = -1;
        internal static int pendingLoad = -1;
        internal static readonly List<KeyValuePair<int, AsyncOperation>> asyncLoads = new List<KeyValuePair<int, AsyncOperation>>();

        /// <summary>Stand-in only: exceptions thrown by scripts' messages and coroutines, which the engine
        /// logs and goes on after.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Stand-in only: set by Application.Quit.</summary>
        public static bool QuitRequested;

        internal class PendingInvoke { public MonoBehaviour target; public string method; public float at; }

        /// <summary>Stand-in only: adds a build scene (in build order) that the call builds.</summary>
        public static void RegisterScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));

        internal static int SceneCount => scenes.Count;
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].Key : string.Empty;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Key == name);

        /// <summary>Stand-in only: destroys everything, forgets the scenes and sets the clock back.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            roots.Clear(); coroutines.Clear(); invokes.Clear(); awoken.Clear(); pendingStart.Clear();
            pendingDestroys.Clear(); scenes.Clear(); asyncLoads.Clear(); Errors.Clear();
            activeScene = pendingLoad = -1;
            fixedAccumulator = 0; QuitRequested = false;
            Time.time = 0; Time.timeScale = 1; Time.frameCount = 0; Time.deltaTime = 1f / 60f;
            Input.ResetAll();
            Physics2D.ResetContacts();
        }

        /// <summary>Stand-in only: loads a build scene at once, as the engine does with the first one.</summary>
        public static void LoadNow(string sceneName) => DoLoad(SceneIndex(sceneName));

        /// <summary>Stand-in only: runs one frame of dt seconds (fixed steps, Update, coroutines,
        /// animation events, LateUpdate, destroys, then a pending scene load).</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = frameDelta;
            }
            Broadcast("Update");
            RunCoroutines();
            RunInvokes();
            RunAnimators();
            Broadcast("LateUpdate");
            Input.EndFrame();
            RunDestroys();
            RunSceneLoad();
        }

        /// <summary>Stand-in only: runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f && !QuitRequested; t += dt) Frame(dt);
        }

        static void RunAnimators()
        {
            foreach (GameObject go in SceneObjects())
                foreach (Animator a in go.GetComponents<Animator>())
                    if (go.activeInHierarchy && a.enabled && !a.destroyed) a.Advance(Time.deltaTime);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray()) Walk(root.transform, all);
            return all;
        }
        static void Walk(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform c in t.children) Walk(c, all);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
                if (found != null) break;
            }
            return methodCache[key] = found;
        }

        internal static object Call(Component c, string method, params object[] args)
        {
            if (!(c is MonoBehaviour)) return null;
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? new object[0] : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Sends a message to every behaviour of the object, enabled or not, as the engine
        /// does with physics messages.</summary>
        internal static void Send(GameObject go, string method, object[] args)
        {
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && awoken.Contains(c)) Call(c, method, args);
        }

        static void Broadcast(string method)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && b.enabledFlag && !c.destroyed && awoken.Contains(c) && !pendingStart.Contains(c) && go.activeInHierarchy)
                        Call(c, method);
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (awoken.Contains(c) || c.destroyed) return;
            awoken.Add(c);
            if (c is Behaviour) pendingStart.Add(c);
            Call(c, "Awake");
            if (c is Behaviour b && b.enabledFlag && !c.destroyed) Call(c, "OnEnable");
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
            {
                bool any = false;
                foreach (Component c in pendingStart.ToArray())
                {
                    if (c.destroyed) { pendingStart.Remove(c); continue; }
                    if (!c.gameObject.activeInHierarchy || !((Behaviour)c).enabledFlag) continue;
                    pendingStart.Remove(c);
                    any = true;
                    Call(c, "Start");
                }
                if (!any) break;
            }
        }

        /// <summary>After an object's own flag or parent changed, sends Awake/OnEnable or OnDisable to
        /// the objects below it whose state changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive) return;
            var affected = new List<GameObject>();
            CollectActiveChain(go.transform, affected);
            foreach (GameObject g in affected)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (isActive)
                    {
                        if (!awoken.Contains(c)) Awaken(c);
                        else if (c is Behaviour b && b.enabledFlag) Call(c, "OnEnable");
                    }
                    else if (awoken.Contains(c) && c is Behaviour b && b.enabledFlag) Call(c, "OnDisable");
                }
                if (!isActive) foreach (Coroutine co in coroutines.Where(co => co.owner.gameObject == g)) co.done = true;
            }
        }
        static void CollectActiveChain(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeSelfFlag) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray()) CollectActiveChain(c, list);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!awoken.Contains(b)) return;
            Call(b, b.enabledFlag ? "OnEnable" : "OnDisable");
        }

        // ---- coroutines and Invoke ----

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = current;
                co.startedFrame = Time.frameCount;
                if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.startedFrame >= Time.frameCount) return false;
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.ToArray())
            {
                if (i.target == null) { invokes.Remove(i); continue; }
                if (Time.time + 1e-5f < i.at || !i.target.gameObject.activeInHierarchy) continue;
                invokes.Remove(i);
                Call(i.target, i.method);
            }
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float delay) =>
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        static void RunDestroys()
        {
            foreach (var p in pendingDestroys.ToArray())
            {
                if (p.Value > Time.time + 1e-5f) continue;
                pendingDestroys.Remove(p);
                if (p.Key != null) DestroyNow(p.Key);
            }
        }

        /// <summary>
        /// Destroying a Transform does nothing in this stub, while Unity refuses it and logs an
        /// error saying the Transform component can't be destroyed.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Walk(go.transform, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (awoken.Contains(c) && c is Behaviour b && b.enabledFlag && g.activeInHierarchy) Call(c, "OnDisable");
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (awoken.Contains(c)) Call(c, "OnDestroy");
                if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
                roots.Remove(go);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) Forget(c);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (awoken.Contains(c) && c is Behaviour b && b.enabledFlag && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                if (awoken.Contains(c)) Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Forget(c);
            }
        }
        static void Forget(Component c)
        {
            c.destroyed = true;
            awoken.Remove(c);
            pendingStart.Remove(c);
            foreach (Coroutine co in coroutines.Where(co => co.owner == c)) co.done = true;
            invokes.RemoveAll(i => i.target == c);
        }

        // ---- scenes ----

        static void RunSceneLoad()
        {
            int index = pendingLoad;
            pendingLoad = -1;
            foreach (var op in asyncLoads.ToArray())
            {
                op.Value.progressValue = 0.9f;
                if (index < 0 && op.Value.allowSceneActivation)
                {
                    asyncLoads.Remove(op);
                    index = op.Key;
                    op.Value.progressValue = 1f;
                    op.Value.doneFlag = true;
                }
            }
            if (index >= 0) DoLoad(index);
        }

        static void DoLoad(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded"); return; }
            foreach (GameObject root in roots.ToArray())
                if (!root.keptOnLoad) DestroyNow(root);
            asyncLoads.Clear();
            activeScene = index;
            List<GameObject> kept = roots.ToList();
            scenes[index].Value();
            foreach (GameObject root in kept)
            {
                if (root.destroyed) continue;
                var all = new List<GameObject>();
                Walk(root.transform, all);
                foreach (GameObject g in all)
                    if (g.activeInHierarchy) Send(g, "OnLevelWasLoaded", new object[] { index });
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is Component comp)
            {
                GameObject copy = (GameObject)Clone(comp.gameObject, parent, position, rotation);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, c.GetType());

            Transform rt = root.transform;
            if (parent != null)
            {
                rt.parentRef = parent;
                parent.children.Add(rt);
            }
            else roots.Add(root);
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent == null)
            {
                rt.localPosition = source.transform.position;
                rt.localRotation = source.transform.rotation;
            }
            if (root.activeInHierarchy)
            {
                var all = new List<GameObject>();
                CollectActiveChain(rt, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) Awaken(c);
            }
            return root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = GameObject.CreatePrefab(source.name);
            copy.isPrefabRoot = false;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObjectRef = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentRef = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object value = f.GetValue(from);
                    if (!engineType && value != null && !Serializable(value.GetType())) continue;
                    f.SetValue(to, CopyValue(value, map));
                }
            }
        }

        static bool Serializable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray && Serializable(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
            || t.IsDefined(typeof(SerializableAttribute), false) && !t.Namespace?.StartsWith("System") == true;

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            Type t = value.GetType();
            if (t.IsValueType || t.Namespace?.StartsWith("System") == true || !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object clone = FormatterServices.GetUninitializedObject(t);
            CopyFields(value, clone, map, t);
            return clone;
        }
    }
}
