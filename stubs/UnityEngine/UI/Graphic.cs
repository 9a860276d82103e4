// Stand-in for Unity UI's graphics (Unity cannot be had here): a rebuild runs OnPopulateMesh, then each
// enabled BaseMeshEffect on the object, and keeps the resulting mesh in Vertices/Indices.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color32(255, 255, 255, 255) };
    }

    public class VertexHelper
    {
        internal List<UIVertex> verts = new List<UIVertex>();
        internal List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;

        public void AddVert(UIVertex v) => verts.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        public void Clear()
        {
            verts.Clear();
            indices.Clear();
        }

        /// <summary>Fills the stream with three vertices a triangle.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices)
            {
                stream.Add(verts[i]);
            }
        }

        /// <summary>Adds each three vertices of the stream as one triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            for (int i = 0; i + 2 < stream.Count; i += 3)
            {
                int start = verts.Count;
                verts.Add(stream[i]);
                verts.Add(stream[i + 1]);
                verts.Add(stream[i + 2]);
                AddTriangle(start, start + 1, start + 2);
            }
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        bool dirty;

        /// <summary>
        /// Null until set; Unity's getter gives the default UI material when none is set, and its
        /// setter also marks the material dirty.
        /// </summary>
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public IReadOnlyList<UIVertex> Vertices { get; private set; } = new List<UIVertex>();
        public IReadOnlyList<int> Indices { get; private set; } = new List<int>();

        public Color color
        {
            get => m_Color;
            set
            {
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public void SetVerticesDirty() => dirty = true;

        /// <summary>No layout engine here: a layout change only redoes the mesh, as the rect may change.</summary>
        public void SetLayoutDirty() => dirty = true;

        /// <summary>
        /// Returns the rect as it is; Unity snaps it to whole pixels when the canvas is pixel
        /// perfect and not in world space.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        /// <summary>Rebuilds the mesh now; LateUpdate does it on a frame where the graphic is dirty.</summary>
        public void Rebuild()
        {
            dirty = false;
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.enabled)
                {
                    effect.ModifyMesh(vh);
                }
            }
            Vertices = vh.verts;
            Indices = vh.indices;
        }

        /// <summary>One quad over the rect in color: corners bottom-left, top-left, top-right, bottom-right.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            UIVertex v = UIVertex.simpleVert;
            v.color = color;
            foreach (Vector2 p in new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) })
            {
                v.position = p;
                vh.AddVert(v);
            }
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected virtual void OnEnable() => dirty = true;

        protected virtual void LateUpdate()
        {
            if (dirty)
            {
                Rebuild();
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// OnPopulateMesh is not overridden, so a Text draws the single quad of Graphic whatever its
    /// text; Unity's Text builds a quad for each visible character from its font.
    /// </summary>
    public class Text : MaskableGraphic
    {
        string m_Text = "";
        int m_FontSize = 14;

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }

        public int fontSize
        {
            get => m_FontSize;
            set
            {
                m_FontSize = value;
                SetVerticesDirty();
            }
        }

        /// <summary>Plain measure: half the font size a character.</summary>
        public float preferredWidth => m_Text.Length * m_FontSize * 0.5f;
    }

    /// <summary>
    /// The sprite only marks the mesh dirty, and the mesh stays the plain quad of Graphic; Unity's
    /// Image maps the sprite's UVs and draws simple, sliced, tiled or filled shapes.
    /// </summary>
    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                SetVerticesDirty();
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);

        protected virtual void OnEnable() => MarkGraphic();
        protected virtual void OnDisable() => MarkGraphic();

        void MarkGraphic()
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }
    }
}
