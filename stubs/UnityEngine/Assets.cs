// Stand-in for Unity's assets and Resources: TextAsset (files under Resources/), registered prefabs, blank Sprite/Texture/AudioClip/Material placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect = new Rect(0, 0, 100, 100);
        public float pixelsPerUnit = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Vector2[] vertices { get { var e = bounds.extents; return new[] { new Vector2(-e.x, -e.y), new Vector2(-e.x, e.y), new Vector2(e.x, e.y), new Vector2(e.x, -e.y) }; } }
        public Vector2[] uv => new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };
    }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        public static string Root;
        static string Dir => Root ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject g && g.transform.parentT == null) { Engine.RemoveRef(Engine.roots, g); g.inScene = g.pendingBuild = false; }
            prefabs[path] = asset;
        }
        internal static void Clear() { prefabs.Clear(); cache.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out var p) && type.IsInstanceOfType(p)) return p;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning("[Resources] no prefab registered at " + path); return null; }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                var t = LoadText(path);
                if (t != null || type == typeof(TextAsset)) return t;
                if (path.StartsWith("Prefabs/")) { Debug.LogWarning("[Resources] no prefab registered at " + path); return null; }
            }
            // Other non-abstract types with nothing registered or on disk get a blank placeholder,
            // made once per path and type. A plain Object request gets a Texture2D, or a
            // SkeletonDataAsset for a path ending in SkeletonData. Unity's Resources.Load returns
            // null here.
            return Placeholder(path, type == typeof(Object) ? GuessType(path) : type);
        }
        static TextAsset LoadText(string path)
        {
            foreach (var ext in new[] { ".xml", ".txt", ".json", ".bytes", "" })
            {
                var f = Path.Combine(Dir, path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        static Type GuessType(string path)
        {
            if (path.EndsWith("SkeletonData"))
            {
                var t = typeof(Object).Assembly.GetTypes().FirstOrDefault(x => x.Name == "SkeletonDataAsset");
                if (t != null) return t;
            }
            return typeof(Texture2D);
        }
        static Object Placeholder(string path, Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Object).IsAssignableFrom(type)) return null;
            if (cache.TryGetValue((path, type), out var o)) return o;
            o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            if (o is Sprite s) s.texture.name = o.name;
            return cache[(path, type)] = o;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            // This gives the registered assets at or below the path. Unless GameObjects are asked
            // for, it also gives a placeholder for each non-blank line of the path's .names.txt,
            // as Sprites for plain Object. Unity instead loads whatever assets the folder holds.
            var reg = prefabs.Where(kv => (kv.Key == path || kv.Key.StartsWith(path.TrimEnd('/') + "/")) && type.IsInstanceOfType(kv.Value)).Select(kv => kv.Value);
            list.AddRange(reg);
            var names = Path.Combine(Dir, path + ".names.txt");
            if (File.Exists(names) && type != typeof(GameObject))
                foreach (var line in File.ReadAllLines(names))
                {
                    var n = line.Trim();
                    if (n.Length == 0) continue;
                    var ph = Placeholder(path + "/" + n, type == typeof(Object) ? typeof(Sprite) : type);
                    if (ph != null) list.Add(ph);
                }
            return (Object[])list.ToArray().CastTo(type);
        }
        static Array CastTo(this Object[] a, Type t) { var r = Array.CreateInstance(t, a.Length); Array.Copy(a, r, a.Length); return r; }

        /// <summary>
        /// Neither unload call frees anything here, and this operation is done at once; Unity's
        /// finishes on a later frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
