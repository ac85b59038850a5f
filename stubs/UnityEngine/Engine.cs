// Stand-in for the Unity player's runtime: the frame loop, messages found by name, coroutines and Invoke,
// Instantiate with prefab semantics, Destroy at frame end, scenes built by the host, and the host's hooks
// (assets, input, focus). Unity is not served by any registry; this plain stand-in lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static List<Component> deferred;
        private static AsyncOperation pendingAsync;
        private static string pendingScene;

        public static string SceneName { get; private set; }

        /// <summary>Registers the code that builds a scene's objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Registers an asset for Resources.Load. A GameObject becomes a prefab: out of the scene, without messages.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                roots.Remove(go);
                go.asset = true;
                go.SetActiveQuiet(true);
            }
            assets[path] = asset;
        }

        /// <summary>Runs code that builds objects the way a scene loads: Awake and OnEnable come after all fields are set.</summary>
        public static void Build(Action build)
        {
            List<Component> outer = deferred;
            deferred = new List<Component>();
            List<Component> added = deferred;
            try
            {
                build();
            }
            finally
            {
                deferred = outer;
            }
            foreach (Component c in added)
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Wake(c);
                }
            }
        }

        /// <summary>Forgets every object, asset, scene, timer and saved preference: a fresh player.</summary>
        public static void Reset()
        {
            while (roots.Count > 0)
            {
                foreach (GameObject go in roots.ToArray())
                {
                    DestroyNow(go);
                }
            }
            scenes.Clear();
            assets.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            timers.Clear();
            pendingAsync = null;
            pendingScene = null;
            SceneName = null;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Physics2D.Reset();
            SceneManagement.SceneManager.Reset();
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            foreach (GameObject go in roots.ToArray())
            {
                if (!go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            SceneName = name;
            Build(build);
            SceneManagement.SceneManager.RaiseLoaded(name);
        }

        internal static bool HasScene(string name)
        {
            return scenes.ContainsKey(name);
        }

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            pendingAsync = operation;
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            if (pendingAsync != null && pendingAsync.progress < 0.9f)
            {
                pendingAsync.progress = 0.9f;
            }
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (!b.started && b.enabled && IsLive(b))
                {
                    b.started = true;
                    object result = Call(b, "Start");
                    if (result is IEnumerator routine)
                    {
                        StartCoroutine(b, routine);
                    }
                }
            }
            SendToStarted("Update");
            RunRoutines();
            // Contact messages are sent here once each frame, after Update and coroutines; Unity
            // simulates 2D physics in its fixed-timestep loop before Update, which can run zero or
            // several times in one frame.
            Physics2D.ContactPass();
            SendToStarted("LateUpdate");
            GUILayout.lines.Clear();
            // OnGUI is called once per frame here; Unity calls it once per GUI event, so usually
            // several times a frame.
            SendToStarted("OnGUI");
            foreach (Object obj in pendingDestroy.ToArray())
            {
                DestroyNow(obj);
            }
            pendingDestroy.Clear();
            Input.EndFrame();
            if (pendingScene != null && (pendingAsync == null || pendingAsync.allowSceneActivation))
            {
                string name = pendingScene;
                AsyncOperation operation = pendingAsync;
                pendingScene = null;
                pendingAsync = null;
                LoadScene(name);
                if (operation != null)
                {
                    operation.progress = 1f;
                    operation.isDone = true;
                }
            }
        }

        /// <summary>Runs frames of 1/30 s for the given seconds.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += 1f / 30)
            {
                Step(1f / 30);
            }
        }

        public static void KeyDown(KeyCode key)
        {
            Input.Press(key, true);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Press(key, false);
        }

        public static void SetAxis(string axis, float value)
        {
            Input.axes[axis] = value;
        }

        public static void SetJoysticks(params string[] names)
        {
            Input.joysticks = names;
        }

        /// <summary>Sends OnApplicationFocus to every live script, as the player does when its window gains or loses focus.</summary>
        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                Send(b, "OnApplicationFocus", focus);
            }
        }

        /// <summary>The active objects of the running scene, roots and children, in hierarchy order.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
            {
                AddLive(root, list);
            }
            return list;
        }

        private static void AddLive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf || go.destroyed)
            {
                return;
            }
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                AddLive(child.gameObject, list);
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        private static bool IsLive(Component c)
        {
            return !c.destroyed && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (b.started && b.enabled && IsLive(b))
                {
                    Call(b, message);
                }
            }
        }

        #region Messages
        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                methods[key] = method;
            }
            return method;
        }

        /// <summary>Calls a method by name at any access level, as Unity sends its messages; an exception is logged, not thrown.</summary>
        internal static object Call(Object target, string name, object arg = null)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message with an argument to every script on the object.</summary>
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    Send(b, name, arg);
                }
            }
        }

        private static void Send(MonoBehaviour b, string name, object arg)
        {
            Call(b, name, arg);
        }

        internal static void ComponentAdded(Component c)
        {
            if (deferred != null)
            {
                deferred.Add(c);
            }
            else if (c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }

        private static void Wake(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, "OnEnable");
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (deferred != null)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (active)
                {
                    Wake(c);
                }
                else if (c is MonoBehaviour b && b.awoken && b.enabled)
                {
                    Call(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, active);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.awoken && deferred == null && b.gameObject.activeInHierarchy)
            {
                Call(b, b.enabled ? "OnEnable" : "OnDisable");
            }
        }
        #endregion

        #region Destroy
        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.transform.Attach(null);
                roots.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    Call(b, "OnDisable");
                }
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }
        #endregion

        #region Coroutines
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Coroutine handle;
            public object wait;
            public int waitFrame;
            public float until;
        }

        private class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float until;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Coroutine handle = new Coroutine();
            if (body == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started on " + owner.name);
                handle.done = true;
                return handle;
            }
            Routine routine = new Routine { owner = owner, body = body, handle = handle };
            routines.Add(routine);
            Resume(routine);
            return handle;
        }

        private static void Resume(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                routine.handle.done = true;
                routines.Remove(routine);
                return;
            }
            object wait = routine.body.Current;
            if (wait is IEnumerator nested)
            {
                wait = StartCoroutine(routine.owner, nested);
            }
            routine.wait = wait;
            routine.waitFrame = Time.frameCount;
            if (wait is WaitForSeconds seconds)
            {
                routine.until = Time.time + seconds.seconds;
            }
        }

        private static bool Ready(Routine routine)
        {
            switch (routine.wait)
            {
                case WaitForSeconds _:
                    return Time.time >= routine.until - 0.00001f;
                case Coroutine nested:
                    return nested.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return Time.frameCount > routine.waitFrame;
            }
        }

        private static void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.handle.done)
                {
                    continue;
                }
                if (!IsLive(routine.owner))
                {
                    routine.handle.done = true;
                    routines.Remove(routine);
                }
                else if (Ready(routine))
                {
                    Resume(routine);
                }
            }
            foreach (Timer timer in timers.ToArray())
            {
                if (timer.owner.destroyed)
                {
                    timers.Remove(timer);
                }
                else if (Time.time >= timer.until - 0.00001f)
                {
                    timers.Remove(timer);
                    Call(timer.owner, timer.method);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            timers.Add(new Timer { owner = owner, method = method, until = Time.time + delay });
        }
        #endregion

        #region Instantiate
        /// <summary>Clones a GameObject hierarchy as Unity instantiates a prefab: serialized fields are copied and
        /// references into the original hierarchy point at their clones.</summary>
        internal static Object Clone(Object original)
        {
            if (!(original is GameObject source))
            {
                // Only a GameObject can be cloned here; Unity's Instantiate also accepts a
                // component, cloning its whole GameObject, or any other Object such as a
                // ScriptableObject.
                throw new ArgumentException("Instantiate takes a GameObject: " + original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> pairs = new List<Component>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            clone.transform.Attach(null);
            foreach (Component c in pairs)
            {
                CopyFields(c, map[c], map);
            }
            List<Component> added = new List<Component>();
            foreach (Component c in pairs)
            {
                added.Add((Component)map[c]);
            }
            foreach (Component c in added)
            {
                ComponentAdded(c);
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.layer = source.layer;
            clone.SetActiveQuiet(source.activeSelf);
            if (source.transform is RectTransform)
            {
                clone.components.Remove(clone.transform);
                clone.SetTransform(new RectTransform());
            }
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.gameObject = clone;
                    clone.components.Add(copy);
                }
                map[c] = copy;
                pairs.Add(c);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.Attach(clone.transform);
            }
            return clone;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f) && CopyValue(f.GetValue(source), map, out object value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static bool CopyValue(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            // Delegate fields are copied here and re-bound to the cloned targets; Unity does not
            // serialize plain delegate fields, so its clones keep only what their field
            // initializers and constructor give.
            if (value is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Delegate bound = part.Target is Object target && map.TryGetValue(target, out Object clone)
                        ? Delegate.CreateDelegate(part.GetType(), clone, part.Method)
                        : part;
                    result = Delegate.Combine(result, bound);
                }
                copy = result;
                return true;
            }
            if (value is Array array)
            {
                Array items = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (CopyValue(array.GetValue(i), map, out object item))
                    {
                        items.SetValue(item, i);
                    }
                }
                copy = items;
                return true;
            }
            // Any generic list type is copied here; Unity serializes List<T> but no other IList
            // type.
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList items = (IList)Activator.CreateInstance(value.GetType());
                foreach (object element in list)
                {
                    CopyValue(element, map, out object item);
                    items.Add(item);
                }
                copy = items;
                return true;
            }
            if (value.GetType().IsValueType || value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                copy = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return true;
            }
            return false;
        }
        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}
