// Stand-in for Unity's runtime services: Time, Debug, Input, Screen, Application, SystemInfo, QualitySettings, PlayerPrefs, coroutine yield types, UnityException and enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime => Engine.FrameTime * timeScale;
        public static float timeSinceLevelLoad => (float)(Engine.time - Engine.levelLoadTime);
        public static int frameCount => Engine.frameCount;
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed to false here, while Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Engine.LogException(e);
    }

    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum TouchPhase { Began }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static Vector3 centre => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        /// <summary>
        /// The pointer always sits at the screen centre here, instead of following the real mouse
        /// as in Unity.
        /// </summary>
        public static Vector3 mousePosition => centre;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.tapNow;
        /// <summary>
        /// Button up is true on the same frame as button down, whenever a tap is pending, rather
        /// than when the button is released as in Unity.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && Engine.tapNow;
        public static int touchCount => Engine.tapNow ? 1 : 0;
        public static Touch[] touches => Engine.tapNow ? new[] { GetTouch(0) } : new Touch[0];
        public static Touch GetTouch(int index)
        {
            if (!Engine.tapNow || index != 0) throw new ArgumentException("Index out of bounds.");
            return new Touch { fingerId = 0, position = centre, phase = TouchPhase.Began };
        }
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && Engine.backNow;
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4 }
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920, rather than the real screen size Unity reports.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public enum SystemLanguage { English = 10, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        public static bool isPlaying => true;
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
        public static void Quit() { Engine.QuitRequested = true; Console.WriteLine("[Application.Quit]"); }
        public static void LoadLevel(int index) => Engine.RequestScene(index);
        public static AsyncOperation LoadLevelAsync(int index) => Engine.RequestScene(index);
        public static bool UnloadLevel(int index) => true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                Directory.CreateDirectory(Engine.SaveDir);
                var f = Path.Combine(Engine.SaveDir, "device-id.txt");
                if (File.Exists(f)) { var s = File.ReadAllText(f).Trim(); if (s.Length > 0) return s; }
                // A random GUID is made once and kept in device-id.txt under the save folder, so
                // the identifier lasts only as long as that file, unlike Unity's, which comes from
                // the device.
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(f, id);
                return id;
            }
        }
        public static int systemMemorySize => 3072;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain field here, where Unity's property reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer = "";
    }

    public static class QualitySettings
    {
        public static int vSyncCount, masterTextureLimit;
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store store; static string loadedFrom; static bool dirty;
        static string FilePath => Path.Combine(Engine.SaveDir, "prefs.json");
        static Store S
        {
            get
            {
                if (store != null && loadedFrom == Engine.SaveDir) return store;
                loadedFrom = Engine.SaveDir; dirty = false;
                try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; } catch (Exception e) { Console.WriteLine("prefs.json unreadable: " + e.Message); store = null; }
                store ??= new Store();
                return store;
            }
        }
        internal static void Forget() { store = null; loadedFrom = null; dirty = false; }
        internal static void Flush() { if (dirty) Save(); }
        static void Drop(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); dirty = true; }
        public static void SetInt(string key, int value) { Drop(key); S.ints[key] = value; }
        public static void SetFloat(string key, float value) { Drop(key); S.floats[key] = value; }
        public static void SetString(string key, string value) { Drop(key); S.strings[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) => Drop(key);
        public static void DeleteAll() { S.ints.Clear(); S.floats.Clear(); S.strings.Clear(); dirty = true; }
        public static void Save()
        {
            var s = S;
            Directory.CreateDirectory(Engine.SaveDir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
            dirty = false;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator routine;
        internal bool done; internal object wait; internal Coroutine child; internal int waitFrame; internal double until;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        public float progress => done ? 1f : (allowSceneActivation ? 0f : 0.9f);
        public bool allowSceneActivation { get; set; } = true;
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
