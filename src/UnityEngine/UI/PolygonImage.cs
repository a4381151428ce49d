/*
 * A mesh effect that replaces a Simple Image's rectangle with the sprite's own polygon mesh, so
 * areas outside that mesh are not drawn. It stretches each sprite vertex from the sprite's bounds
 * into the rectangle spanned by the original quad's corners. UVs are copied by matching index, and
 * the sprite's triangle indices are reused as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/PolygonImage", 16)]
    [RequireComponent(typeof(Image))]
    public class PolygonImage : BaseMeshEffect
    {
        protected PolygonImage()
        {
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            Image img = GetComponent<Image>();
            if (img.type != Image.Type.Simple)
                return;

            Sprite sprite = img.overrideSprite;
            if (sprite == null)
                return;

            // Six indices make two triangles, a plain quad, so the default rectangle is kept.
            if (sprite.triangles.Length == 6) // square shape => original mesh
                return;

            if (vh.currentVertCount != 4)
                return;

            // get p0, p1 corner points
            UIVertex temp = new UIVertex();
            vh.PopulateUIVertex(ref temp, 0);
            Vector2 p0 = temp.position;
            // In a Simple Image quad, vertex 0 is bottom-left and vertex 2 is top-right, so p0 and
            // p1 span the drawn rect.
            vh.PopulateUIVertex(ref temp, 2);
            Vector2 p1 = temp.position;

            // create new vertices
            int len = sprite.vertices.Length;
            List<UIVertex> verts = new List<UIVertex>(len);

            Vector2 center = sprite.bounds.center;
            Vector2 inverseSize = new Vector2(1f / sprite.bounds.size.x, 1f / sprite.bounds.size.y);
            for (int i = 0; i < len; ++i)
            {
                temp = new UIVertex();
                // vertices
                float px = ((sprite.vertices[i].x - center.x) * inverseSize.x) + 0.5f; // percent 
                // For example, with bounds centred at 0 and size 2 by 1, vertex (-1, 0.5) gives px
                // 0 and py 1, which lands on the top-left corner.
                float py = ((sprite.vertices[i].y - center.y) * inverseSize.y) + 0.5f; // percent 
                temp.position = new Vector2(Mathf.Lerp(p0.x, p1.x, px), Mathf.Lerp(p0.y, p1.y, py));
                // colors
                temp.color = img.color;
                // uvs
                temp.uv0 = sprite.uv[i];

                verts.Add(temp);
            }

            // triangles
            len = sprite.triangles.Length;
            List<int> tris = new List<int>(len);
            for (int i = 0; i < len; ++i)
            {
                tris.Add(sprite.triangles[i]);
            }

            vh.Clear();
            vh.AddUIVertexStream(verts, tris);
        }
    }
}
