// Stand-in for Unity's UnityEngine.SceneManagement: scene loading by build index or name (0 "Main", 1 "Boss"), done at the end of the frame through Engine.SceneBuilder.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int index;
        public Scene(int index) { this.index = index; }
        public int buildIndex => index;
        public string name => SceneManager.NameOf(index);
    }

    public static class SceneManager
    {
        static readonly string[] names = { "Main", "Boss" };
        internal static string NameOf(int i) => i >= 0 && i < names.Length ? names[i] : "Scene" + i;
        internal static int IndexOf(string name) { int i = Array.IndexOf(names, name); return i >= 0 ? i : int.TryParse(name, out var n) ? n : 0; }
        public static Scene GetActiveScene() => new Scene(Engine.sceneIndex);
        public static void LoadScene(int index) => Engine.RequestScene(index);
        public static void LoadScene(string name) => Engine.RequestScene(IndexOf(name));
        public static void LoadScene(int index, LoadSceneMode mode) => Engine.RequestScene(index);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.RequestScene(IndexOf(name));
        public static AsyncOperation LoadSceneAsync(int index) => Engine.RequestScene(index);
        public static AsyncOperation LoadSceneAsync(string name) => Engine.RequestScene(IndexOf(name));
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) => Engine.RequestScene(index);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Engine.RequestScene(IndexOf(name));
    }
}
