// Stand-in for Unity's built-in components: Camera, Renderer/SpriteRenderer/MeshRenderer, AudioSource, Canvas, Animation, colliders. They keep their values; nothing renders or plays.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic = true;
        /// <summary>
        /// An object named Main Camera without the MainCamera tag is also accepted here; Unity's
        /// Camera.main goes by the tag alone.
        /// </summary>
        public static Camera main => Engine.AllSceneObjects().Where(g => g.activeChain && (g.tag == "MainCamera" || g.name == "Main Camera"))
            .Select(g => g.comps.OfType<Camera>().FirstOrDefault(c => c.enabled)).FirstOrDefault(c => c != null);
        /// <summary>
        /// Setting aspect does nothing here; in Unity it fixes the ratio until ResetAspect is
        /// called.
        /// </summary>
        public float aspect { get => (float)Screen.width / Screen.height; set { } }
        float UnitsPerPixel => orthographicSize * 2f / Screen.height;
        /// <summary>
        /// This maps as an unrotated orthographic camera whatever orthographic says, so a
        /// perspective or rotated camera gives other points than in Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        internal bool Sees(Vector3 p)
        {
            Vector3 min = ScreenToWorldPoint(Vector3.zero), max = ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        /// <summary>
        /// This is always a unit box at the position; Unity's bounds follow the drawn mesh or
        /// sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
    public class MeshRenderer : Renderer { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool mute, loop;
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    // A clip holds curves of transform values (only "localPosition.x/y/z", linear between keys); an Animation plays
    // its clip over the clip's length in game time, one sample a frame, and stops at its end.
    public class AnimationCurve
    {
        float t0, v0, t1, v1;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
        internal float end => t1;
        public float Evaluate(float time) => time <= t0 ? v0 : time >= t1 ? v1 : v0 + (v1 - v0) * (time - t0) / (t1 - t0);
    }
    public class AnimationClip : Object
    {
        public bool legacy;
        public float length;
        readonly System.Collections.Generic.List<(string path, string property, AnimationCurve curve)> curves = new System.Collections.Generic.List<(string, string, AnimationCurve)>();
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add((relativePath, propertyName, curve));
            length = Math.Max(length, curve.end);
        }
        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var (path, property, curve) in curves)
            {
                var t = path == "" ? go.transform : go.transform.Find(path);
                var p = t.localPosition; float v = curve.Evaluate(time);
                if (property.EndsWith(".x")) p.x = v; else if (property.EndsWith(".y")) p.y = v; else p.z = v;
                t.localPosition = p;
            }
        }
    }
    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        public AnimationClip clip;
        float time;
        public bool isPlaying { get; private set; }
        public bool Play()
        {
            if (clip == null) return false;
            if (!isPlaying) Engine.OnFrame += Sample;
            time = 0; isPlaying = true;
            return true;
        }
        public void Stop() { Engine.OnFrame -= Sample; isPlaying = false; }
        void Sample()
        {
            if (destroyed) { Stop(); return; }
            if (!isActiveAndEnabled) return;
            time = Math.Min(time + Time.deltaTime, clip.length);
            clip.SampleAnimation(gameObject, time);
            if (time >= clip.length) Stop();
        }
    }

    public class Collider : Component { public bool enabled = true; }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
}
