// Stand-in for Unity's built-in components: Camera, Renderer/SpriteRenderer/MeshRenderer, AudioSource/AudioListener, Canvas, CanvasGroup, Animation, colliders, Rigidbody, Light. They keep their values; nothing renders or plays.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic = true;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main => Engine.AllSceneObjects().Where(g => g.activeChain && (g.tag == "MainCamera" || g.name == "Main Camera"))
            .Select(g => g.comps.OfType<Camera>().FirstOrDefault(c => c.enabled)).FirstOrDefault(c => c != null);
        public static Camera current => main;
        public float aspect { get => (float)Screen.width / Screen.height; set { } }
        float UnitsPerPixel => orthographicSize * 2f / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => new[] { material }; set => material = value.Length > 0 ? value[0] : null; }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = Vector2.one;
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }
    public class LineRenderer : Renderer { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool mute, loop;
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Play(ulong delay) => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
    public class CanvasRenderer : Component
    {
        Color color = Color.white; float alpha = 1f;
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public class AnimationClip : Object { public float length = 1f; public WrapMode wrapMode; }
    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        public AnimationClip clip;
        public WrapMode wrapMode;
        bool playing;
        public bool isPlaying => playing;
        public bool Play() { playing = true; return true; }
        public bool Play(string animation) { playing = true; return true; }
        public void Stop() => playing = false;
        public void Stop(string name) => playing = false;
    }

    public class Collider : Component { public bool enabled = true, isTrigger; }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
    public class Collider2D : Behaviour { public bool isTrigger; public Vector2 offset; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public class Rigidbody : Component { public Vector3 velocity; public bool isKinematic, useGravity = true; public float mass = 1f; }
    public class Rigidbody2D : Component { public Vector2 velocity; public bool isKinematic; public float gravityScale = 1f; }
    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1f, range = 10f; public LightType type = LightType.Directional; }
}
