// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Text, Image, the mesh effects
// (BaseMeshEffect, Shadow, Outline) and VertexHelper/UIVertex. Nothing is drawn; each keeps its values.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        // No rendering: the canvas renderer's fades have nothing to show.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled = 3 }

        public Sprite sprite;
        public Type type = Type.Simple;
        private float fill = 1f;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        /// <summary>
        /// This is read-only and always gives sprite; Unity's overrideSprite can be set, and a set
        /// override then takes the place of sprite.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } }
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> verts = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return verts.Count; } }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void Clear() { verts.Clear(); indices.Clear(); }

        public void AddUIVertexStream(List<UIVertex> vertices, List<int> triangles)
        {
            verts.AddRange(vertices);
            indices.AddRange(triangles);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);

        /// <summary>
        /// This leaves the mesh unchanged; Unity's Shadow adds an offset copy of the vertices in
        /// effectColor.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow
    {
    }
}
