// Stand-in for Unity's static services: Time, Input, Application, SceneManager, Resources, Debug and
// PlayerPrefs (kept in memory for the run). Unity is not served by any registry; this plain stand-in lets
// the scripts run. The host drives them through Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None, Return, Escape, A, D, S,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3,
        JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7
    }

    /// <summary>Input as the host sets it: keys pressed and released, joystick axes and connected joysticks.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static string[] joysticks = new string[0];

        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static float GetAxisRaw(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static string[] GetJoystickNames()
        {
            return (string[])joysticks.Clone();
        }

        internal static void Press(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key))
            {
                down.Add(key);
            }
            else if (!pressed && held.Remove(key))
            {
                up.Add(key);
            }
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            joysticks = new string[0];
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer, WindowsPlayer, OSXPlayer
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always true here, unlike Unity, where it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Fixed to LinuxPlayer whatever the host runs on, unlike Unity, which reports the platform
        /// it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// A fixed relative path, unlike Unity, which gives an absolute folder path.
        /// </summary>
        public static string streamingAssetsPath { get { return "StreamingAssets"; } }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            if (!Engine.HasScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Engine.RequestScene(name, operation);
            return operation;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>An asset the host registered; a Sprite, AudioClip or Texture nobody registered is a blank placeholder (missing art).</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            // Unlike Unity, which returns null when no asset is found, this stub returns a blank
            // object for these three types and caches it per type and path, so repeated loads give
            // the same object.
            if (systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(AudioClip) || systemTypeInstance == typeof(Texture))
            {
                string key = systemTypeInstance.Name + ":" + path;
                if (!placeholders.TryGetValue(key, out Object placeholder))
                {
                    placeholder = (Object)Activator.CreateInstance(systemTypeInstance);
                    placeholder.name = path;
                    placeholders[key] = placeholder;
                }
                return placeholder;
            }
            return null;
        }
    }

    public static class Debug
    {
        public static int errorCount;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            errorCount++;
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            LogError(exception);
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single, Additive
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered");
                return;
            }
            Engine.RequestScene(sceneName, null);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
        }

        internal static void RaiseLoaded(string name)
        {
            sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        }
    }
}
