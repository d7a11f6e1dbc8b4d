// Stand-in for the Unity player: the host side of the engine stand-in. It registers scenes (the stand-in
// for scene files), prefabs and Resources assets, sets serialized fields as a scene file does, runs the
// player loop frame by frame in Unity's order, and resets everything between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Engine
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static int lastInstanceId;
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Object> assets = new List<Object>();
        private static readonly List<KeyValuePair<string, Object>> resources = new List<KeyValuePair<string, Object>>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static string buildingScene;
        private static bool buildingPrefab;
        private static bool inFrame;
        private static string pendingScene;
        private static AsyncOperation pendingLoad;
        private static Dictionary<FieldInfo, object> initialStatics;

        internal static string ActiveScene = "";
        internal static float DeltaTime;
        internal static float SmoothDeltaTime;
        internal static double Now;
        internal static int FrameCount;

        /// <summary>Addresses the game opened with Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Errors, asserts and exceptions logged since the last reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static event Action FrameStarting;
        internal static event Action Rendering;
        internal static event Action Resetting;

        // ---------------------------------------------------------------- host API

        /// <summary>Registers a scene: build creates its objects, components and serialized values.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Loads a scene now (the player's first scene), or at the end of the running frame.</summary>
        public static void LoadScene(string name)
        {
            RequestLoad(name);
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            try
            {
                FrameCount++;
                DeltaTime = deltaTime;
                SmoothDeltaTime = SmoothDeltaTime == 0f ? deltaTime : SmoothDeltaTime + (deltaTime - SmoothDeltaTime) * 0.2f;
                Now += deltaTime;
                FrameStarting?.Invoke();
                foreach (Behaviour b in Live())
                {
                    if (!b.started && IsRunning(b))
                    {
                        b.started = true;
                        Call(b, "Start", null);
                    }
                }
                // No FixedUpdate is ever called and no physics step runs in this loop, unlike
                // Unity, which runs FixedUpdate at its fixed timestep before Update.
                CallAll("Update");
                RunCoroutines(false);
                CallAll("LateUpdate");
                Rendering?.Invoke();
                // OnGUI is called once a frame here, while Unity calls it once for each GUI event,
                // so at least a Layout and a Repaint pass every frame.
                CallAll("OnGUI");
                RunCoroutines(true);
                ProcessDestroys();
            }
            finally
            {
                inFrame = false;
            }
            if (pendingScene != null)
            {
                DoLoad();
            }
        }

        /// <summary>Runs frames for the given number of seconds.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = Mathf.CeilToInt(seconds / deltaTime - 0.0001f);
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Runs frames until the condition holds or maxSeconds have passed; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            double end = Now + maxSeconds;
            while (!condition())
            {
                if (Now >= end)
                {
                    return false;
                }
                Step(deltaTime);
            }
            return true;
        }

        /// <summary>Back to a fresh launch: no objects, scenes, assets or game statics; PlayerPrefs only when asked.</summary>
        public static void Reset(bool keepPlayerPrefs = false)
        {
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            assets.ForEach(a => a.destroyed = true);
            gameObjects.Clear();
            behaviours.Clear();
            assets.Clear();
            resources.Clear();
            scenes.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            buildingScene = null;
            buildingPrefab = false;
            inFrame = false;
            pendingScene = null;
            pendingLoad = null;
            ActiveScene = "";
            DeltaTime = 0f;
            SmoothDeltaTime = 0f;
            Now = 0;
            FrameCount = 0;
            OpenedUrls.Clear();
            Errors.Clear();
            Application.ClearLogHandlers();
            if (!keepPlayerPrefs)
            {
                PlayerPrefs.DeleteAll();
            }
            Resetting?.Invoke();
            ResetGameStatics();
        }

        /// <summary>Makes a prefab: a GameObject outside every scene, never started; objects made in build belong to it.</summary>
        public static GameObject MakePrefab(string name, Action<GameObject> build = null)
        {
            bool was = buildingPrefab;
            buildingPrefab = true;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally
            {
                buildingPrefab = was;
            }
        }

        /// <summary>Registers an asset under a Resources path (without extension).</summary>
        public static void RegisterResource(string path, Object asset)
        {
            path = path.Trim('/');
            if (string.IsNullOrEmpty(asset.name))
            {
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
            }
            resources.Add(new KeyValuePair<string, Object>(path, asset));
            if (!(asset is GameObject) && !assets.Contains(asset))
            {
                assets.Add(asset);
            }
        }

        /// <summary>Sets a field by name, private ones included, as a scene file does before Awake.</summary>
        public static void SetField(object target, string field, object value)
        {
            FieldInfo f = FindField(target.GetType(), field);
            if (value != null && !f.FieldType.IsInstanceOfType(value) && value is IConvertible)
            {
                value = Convert.ChangeType(value, f.FieldType);
            }
            f.SetValue(target, value);
        }

        /// <summary>Reads a field by name, private ones included.</summary>
        public static T GetField<T>(object target, string field)
        {
            return (T)FindField(target.GetType(), field).GetValue(target);
        }

        /// <summary>Clicks the object's collider: OnMouseDown, then OnMouseUp and OnMouseUpAsButton.</summary>
        public static void Click(GameObject go)
        {
            // The three messages go out at once, with no raycast, no Collider needed and no frame
            // between them, whereas Unity sends them only for a mouse over a Collider, down and up
            // in the frames the button changes.
            CallOnEnabled(go, "OnMouseDown");
            CallOnEnabled(go, "OnMouseUp");
            CallOnEnabled(go, "OnMouseUpAsButton");
        }

        /// <summary>Invokes a method by name as an animation event does.</summary>
        public static void AnimationEvent(GameObject go, string method, object argument = null)
        {
            go.SendMessage(method, argument, SendMessageOptions.RequireReceiver);
        }

        // ---------------------------------------------------------------- objects

        internal static int NextInstanceId()
        {
            return ++lastInstanceId;
        }

        internal static void RegisterGameObject(GameObject go)
        {
            go.isPrefab = buildingPrefab;
            go.sceneName = buildingPrefab ? "" : buildingScene ?? ActiveScene;
            gameObjects.Add(go);
        }

        internal static void TrackAsset(Object asset)
        {
            assets.Add(asset);
        }

        internal static void AttachComponent(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (c is Transform)
            {
                go.transformRef = (Transform)c;
            }
            if (c is Behaviour)
            {
                behaviours.Add((Behaviour)c);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in req.Types)
                {
                    if (t == typeof(RectTransform))
                    {
                        EnsureRectTransform(go);
                    }
                    else if (!t.IsAbstract && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            ApplySerializationDefaults(c);
            AttachComponent(go, c);
            if (ShouldWake(go))
            {
                Wake(c);
            }
            return c;
        }

        private static void EnsureRectTransform(GameObject go)
        {
            Transform old = go.transformRef;
            if (old is RectTransform)
            {
                return;
            }
            var rt = new RectTransform();
            rt.owner = go;
            rt.parentRef = old.parentRef;
            rt.children = old.children;
            rt.localPositionValue = old.localPositionValue;
            rt.localRotationValue = old.localRotationValue;
            rt.localScaleValue = old.localScaleValue;
            if (old.parentRef != null)
            {
                old.parentRef.children[old.parentRef.children.IndexOf(old)] = rt;
            }
            rt.children.ForEach(child => child.parentRef = rt);
            go.components[go.components.IndexOf(old)] = rt;
            go.transformRef = rt;
            old.destroyed = true;
        }

        internal static string SceneOf(GameObject go)
        {
            GameObject root = go.transform.root.gameObject;
            return root.isPrefab ? "" : root.sceneName;
        }

        private static bool IsPrefab(GameObject go)
        {
            return go.transform.root.gameObject.isPrefab;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return gameObjects.Where(go => !go.destroyed && !IsPrefab(go)).ToArray();
        }

        internal static IEnumerable<Object> AllObjects()
        {
            var all = new List<Object>();
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed)
                {
                    all.Add(go);
                    all.AddRange(go.components.Where(c => !c.destroyed));
                }
            }
            all.AddRange(assets.Where(a => !a.destroyed));
            return all;
        }

        internal static IEnumerable<Object> Assets(string path)
        {
            path = path.Trim('/');
            foreach (var entry in resources)
            {
                bool match = entry.Key == path || path.Length == 0 || entry.Key.StartsWith(path + "/");
                if (match && !entry.Value.destroyed)
                {
                    yield return entry.Value;
                    if (entry.Value is GameObject)
                    {
                        foreach (Component c in ((GameObject)entry.Value).components)
                        {
                            yield return c;
                        }
                    }
                }
            }
        }

        internal static int RootIndex(GameObject go)
        {
            string scene = SceneOf(go);
            return gameObjects.Where(g => !g.destroyed && g.transform.parentRef == null && SceneOf(g) == scene).ToList().IndexOf(go);
        }

        internal static void MoveToScene(GameObject root, string scene)
        {
            if (root.transform.parentRef != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            root.sceneName = scene;
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            List<GameObject> subtree = Subtree(t.gameObject);
            bool[] before = subtree.Select(g => g.activeInHierarchy).ToArray();
            string scene = SceneOf(t.gameObject);
            if (t.parentRef != null)
            {
                t.parentRef.children.Remove(t);
            }
            t.parentRef = parent;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            else
            {
                t.gameObject.sceneName = scene;
            }
            ApplyActivation(subtree, before);
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            foreach (Transform child in go.transform.children.ToArray())
            {
                list.AddRange(Subtree(child.gameObject));
            }
            return list;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value)
            {
                return;
            }
            List<GameObject> subtree = Subtree(go);
            bool[] before = subtree.Select(g => g.activeInHierarchy).ToArray();
            go.activeSelfValue = value;
            ApplyActivation(subtree, before);
        }

        private static void ApplyActivation(List<GameObject> subtree, bool[] before)
        {
            if (buildingScene != null || IsPrefab(subtree[0]))
            {
                return;
            }
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                bool after = g.activeInHierarchy;
                if (before[i] && !after)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        var b = c as Behaviour;
                        if (b != null && b.awakened && b.enabledValue)
                        {
                            Call(b, "OnDisable", null);
                        }
                        (c as MonoBehaviour)?.StopAllCoroutines();
                    }
                }
                else if (!before[i] && after)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (!c.awakened)
                        {
                            Wake(c);
                        }
                        else if (c is Behaviour && ((Behaviour)c).enabledValue && !c.destroyed)
                        {
                            Call(c, "OnEnable", null);
                        }
                    }
                }
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledValue == value)
            {
                return;
            }
            b.enabledValue = value;
            if (b.awakened && !b.destroyed && b.owner.activeInHierarchy)
            {
                Call(b, value ? "OnEnable" : "OnDisable", null);
            }
        }

        private static bool ShouldWake(GameObject go)
        {
            return buildingScene == null && !IsPrefab(go) && go.activeInHierarchy;
        }

        private static void Wake(Component c)
        {
            if (c.awakened || c.destroyed)
            {
                return;
            }
            c.awakened = true;
            var b = c as Behaviour;
            if (b != null)
            {
                Call(b, "Awake", null);
                if (!b.destroyed && b.enabledValue && b.owner.activeInHierarchy)
                {
                    Call(b, "OnEnable", null);
                }
            }
        }

        internal static void CallAwake(ScriptableObject so)
        {
            Call(so, "Awake", null);
            Call(so, "OnEnable", null);
        }

        // ---------------------------------------------------------------- destruction

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Now + delay));
        }

        private static void ProcessDestroys()
        {
            while (true)
            {
                var due = pendingDestroys.Where(p => p.Value <= Now + 1e-6).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(p => due.Contains(p));
                due.ForEach(p => DestroyNow(p.Key));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                List<GameObject> subtree = Subtree(go);
                var active = subtree.Select(g => g.activeInHierarchy).ToList();
                for (int i = 0; i < subtree.Count; i++)
                {
                    foreach (Component c in subtree[i].components.ToArray())
                    {
                        if (active[i] && c is Behaviour && c.awakened && ((Behaviour)c).enabledValue)
                        {
                            Call(c, "OnDisable", null);
                        }
                        (c as MonoBehaviour)?.StopAllCoroutines();
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.awakened && c is Behaviour)
                        {
                            Call(c, "OnDestroy", null);
                        }
                        c.destroyed = true;
                        if (c is Behaviour)
                        {
                            behaviours.Remove((Behaviour)c);
                        }
                    }
                    g.destroyed = true;
                    gameObjects.Remove(g);
                }
                if (go.transform.parentRef != null)
                {
                    go.transform.parentRef.children.Remove(go.transform);
                }
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                var b = comp as Behaviour;
                if (b != null && b.awakened)
                {
                    if (b.enabledValue && b.owner.activeInHierarchy)
                    {
                        Call(b, "OnDisable", null);
                    }
                    (b as MonoBehaviour)?.StopAllCoroutines();
                    Call(b, "OnDestroy", null);
                    behaviours.Remove(b);
                }
                comp.destroyed = true;
                comp.owner.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
                assets.Remove(obj);
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation RequestLoad(string name)
        {
            pendingScene = name;
            pendingLoad = new AsyncOperation();
            AsyncOperation op = pendingLoad;
            if (!inFrame)
            {
                DoLoad();
            }
            return op;
        }

        private static void DoLoad()
        {
            string name = pendingScene;
            AsyncOperation op = pendingLoad;
            pendingScene = null;
            pendingLoad = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            string old = ActiveScene;
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parentRef == null && !go.isPrefab && go.sceneName == old)
                {
                    DestroyNow(go);
                }
            }
            ActiveScene = name;
            buildingScene = name;
            try
            {
                build();
            }
            finally
            {
                buildingScene = null;
            }
            // Taken before any Awake, so the children of a root moved by DontDestroyOnLoad in Awake still wake.
            foreach (GameObject go in gameObjects.Where(g => SceneOf(g) == name).ToArray())
            {
                if (!go.destroyed && !IsPrefab(go) && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        Wake(c);
                    }
                }
            }
            // Objects destroyed in Awake go with the load, before any Start or Update.
            ProcessDestroys();
            // An async load finishes within this one call, at the end of the frame it was asked
            // in, whereas Unity's LoadSceneAsync loads in the background and can report progress
            // over several frames.
            op.isDone = true;
        }

        // ---------------------------------------------------------------- player loop

        private static Behaviour[] Live()
        {
            return behaviours.ToArray();
        }

        private static bool IsRunning(Behaviour b)
        {
            return !b.destroyed && b.awakened && b.enabledValue && b.owner.activeInHierarchy;
        }

        private static void CallAll(string method)
        {
            foreach (Behaviour b in Live())
            {
                if (b.started && IsRunning(b))
                {
                    Call(b, method, null);
                }
            }
        }

        /// <summary>Calls a message on every enabled behaviour of the object that declares it.</summary>
        internal static void CallOnEnabled(GameObject go, string method, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour && IsRunning((Behaviour)c))
                {
                    Call(c, method, args);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo found;
            if (!methodCache.TryGetValue(key, out found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(Members).Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                methodCache[key] = found;
            }
            return found;
        }

        /// <summary>Calls a message by name as Unity does; an exception is logged and the loop goes on.</summary>
        internal static bool Call(object target, string name, object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            int count = method.GetParameters().Length;
            var values = new object[count];
            for (int i = 0; i < count && args != null && i < args.Length; i++)
            {
                values[i] = args[i];
            }
            try
            {
                object result = method.Invoke(target, values);
                if (result is IEnumerator && target is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)target, (IEnumerator)result, name);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Done || !IsReady(c, endOfFrame))
                {
                    continue;
                }
                Advance(c);
            }
            coroutines.RemoveAll(c => c.Done);
        }

        private static bool IsReady(Coroutine c, bool endOfFrame)
        {
            if (endOfFrame)
            {
                return c.WaitKind == Coroutine.Wait.EndOfFrame;
            }
            switch (c.WaitKind)
            {
                case Coroutine.Wait.Frame:
                    return FrameCount > c.WaitFrame;
                case Coroutine.Wait.Seconds:
                    return FrameCount > c.WaitFrame && Now + 1e-6 >= c.WaitUntil;
                case Coroutine.Wait.Routine:
                    return ((Coroutine)c.WaitFor).Done;
                case Coroutine.Wait.Async:
                    return FrameCount > c.WaitFrame && ((AsyncOperation)c.WaitFor).isDone;
                default:
                    return false;
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        c.Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                c.WaitFrame = FrameCount;
                c.WaitFor = current;
                if (current is WaitForSeconds)
                {
                    c.WaitKind = Coroutine.Wait.Seconds;
                    c.WaitUntil = Now + ((WaitForSeconds)current).seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    c.WaitKind = Coroutine.Wait.EndOfFrame;
                }
                else if (current is Coroutine)
                {
                    if (((Coroutine)current).Done)
                    {
                        continue;
                    }
                    c.WaitKind = Coroutine.Wait.Routine;
                }
                else if (current is AsyncOperation)
                {
                    c.WaitKind = Coroutine.Wait.Async;
                }
                else if (current is IEnumerator)
                {
                    c.Stack.Push((IEnumerator)current);
                    continue;
                }
                else
                {
                    c.WaitKind = Coroutine.Wait.Frame;
                }
                return;
            }
        }

        // ---------------------------------------------------------------- logging

        internal static void WriteLog(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                Errors.Add(text);
            }
            Application.RaiseLog(text, type);
        }

        // ---------------------------------------------------------------- serialization and cloning

        private static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Engine).Assembly;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members);
                if (f != null)
                {
                    return f;
                }
            }
            throw new ArgumentException("No field '" + name + "' on " + type.FullName);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            // Arrays and Lists pass at any depth, so jagged, multidimensional and nested-List
            // fields count as serialized here, while Unity's serializer skips nested containers
            // and multidimensional arrays.
            if (t.IsArray)
            {
                return IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition)
            {
                return false;
            }
            // A generic Dictionary is marked Serializable by .NET, so it passes here too, although
            // Unity does not serialize dictionaries.
            return t.IsSerializable || (IsEngineType(t) && !t.IsGenericType);
        }

        private static object NewInstance(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Gives null serialized fields of game classes the values Unity's deserializer leaves.</summary>
        internal static void ApplySerializationDefaults(object obj, int depth = 0)
        {
            for (Type t = obj.GetType(); t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    if (!IsSerialized(f) || f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                    {
                        f.SetValue(obj, "");
                    }
                    else if (ft.IsArray)
                    {
                        f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType || (ft.IsClass && depth < 7))
                    {
                        object value = NewInstance(ft);
                        if (!ft.IsGenericType)
                        {
                            ApplySerializationDefaults(value, depth + 1);
                        }
                        f.SetValue(obj, value);
                    }
                }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                assets.Add(copy);
                if (copy is ScriptableObject)
                {
                    CallAwake((ScriptableObject)copy);
                }
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            var pairs = new List<KeyValuePair<GameObject, GameObject>>();
            CreateClones(source, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
                for (int i = 0; i < pair.Key.components.Count; i++)
                {
                    CopyFields(pair.Key.components[i], pair.Value.components[i], map);
                }
            }
            GameObject root = pairs[0].Value;
            Transform rt = root.transform;
            rt.parentRef = null;
            root.name = source.name + "(Clone)";
            if (parent != null)
            {
                rt.parentRef = parent;
                parent.children.Add(rt);
            }
            if (parent == null || worldSpace)
            {
                rt.position = source.transform.position;
                rt.rotation = source.transform.rotation;
            }
            if (ShouldWake(root))
            {
                foreach (var pair in pairs)
                {
                    if (pair.Value.activeInHierarchy)
                    {
                        pair.Value.components.ToList().ForEach(Wake);
                    }
                }
            }
            return go != null ? root : (Object)map[comp];
        }

        private static void CreateClones(GameObject source, Dictionary<object, object> map, List<KeyValuePair<GameObject, GameObject>> pairs)
        {
            var clone = new GameObject(true);
            RegisterGameObject(clone);
            map[source] = clone;
            pairs.Add(new KeyValuePair<GameObject, GameObject>(source, clone));
            foreach (Component c in source.components)
            {
                var copy = (Component)NewInstance(c.GetType());
                AttachComponent(clone, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CreateClones(child.gameObject, map, pairs);
            }
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    if (f.IsStatic || f.IsNotSerialized || (!engine && !IsSerialized(f)) || (f.IsInitOnly && !engine))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Delegate)
            {
                return null;
            }
            Type t = value.GetType();
            if (value is Array)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                map[value] = copy;
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value is IDictionary && t.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    copy[entry.Key] = CopyValue(entry.Value, map);
                }
                return copy;
            }
            if (t.IsSerializable || IsEngineType(t))
            {
                object copy = NewInstance(t);
                // The map hands back one shared copy for a plain class held by two serialized
                // fields, while Unity's serializer, without SerializeReference, writes each field
                // as its own value, so its clone gets two separate objects.
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        // ---------------------------------------------------------------- game statics

        /// <summary>
        /// A new launch starts with fresh statics: the game's static collections are emptied, object references
        /// cleared and other static fields set back to the values they had when first seen.
        /// </summary>
        private static void ResetGameStatics()
        {
            bool first = initialStatics == null;
            if (first)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                // Loaded here so the first Reset records the game's statics even before any game type was used.
                Assembly.Load("Assembly-CSharp");
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp"))
            {
                foreach (Type t in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral)
                        {
                            continue;
                        }
                        object value = f.GetValue(null);
                        if (first && !(value is ICollection))
                        {
                            initialStatics[f] = value is Object ? null : value;
                        }
                        // Unlike a real launch, static constructors and initializers do not run
                        // again: lists and dictionaries are emptied rather than refilled, readonly
                        // fields keep whatever they hold now, and fields recorded at the first
                        // Reset get that value back, with UnityEngine objects recorded as null.
                        if (value is IList || value is IDictionary)
                        {
                            if (value is IList)
                            {
                                ((IList)value).Clear();
                            }
                            else
                            {
                                ((IDictionary)value).Clear();
                            }
                        }
                        else if (!f.IsInitOnly && initialStatics.ContainsKey(f))
                        {
                            f.SetValue(null, initialStatics[f]);
                        }
                    }
                }
            }
        }
    }
}
