// Stands in for Unity UI's drawing side: Graphic, MaskableGraphic, Image, Text, VertexHelper/UIVertex
// and mesh effects. Nothing is drawn or rebuilt by itself: Rebuild(PreRender) builds the mesh and
// keeps its vertices in Graphic.vertices for tests to read.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { PostLayout = 2, PreRender = 3 }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();

        public int currentVertCount { get { return m_Verts.Count; } }

        // Stand-in only: what has been built so far.
        public List<UIVertex> vertices { get { return m_Verts; } }

        public void Clear() { m_Verts.Clear(); }

        public void AddVert(Vector3 position, Color32 color)
        {
            m_Verts.Add(new UIVertex { position = position, color = color });
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color m_Color = Color.white;
        public Material m_Material;
        public bool m_RaycastTarget = true;

        // Stand-in only: the vertices of the last mesh built by Rebuild(PreRender).
        [NonSerialized] public List<UIVertex> vertices;

        protected bool useLegacyMeshGeneration { get; set; } = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetNativeSize() { }

        /// <summary>
        /// Both do nothing here. In Unity they queue the graphic for a rebuild; here the mesh
        /// changes only when Rebuild(PreRender) is called.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }

        /// <summary>
        /// Returns the rect unchanged. Unity snaps it to pixels when the canvas is pixel perfect.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        // A quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            // Only the four corners go in, with no UVs or triangles. Unity also adds the quad's
            // two triangles.
            vh.AddVert(new Vector3(r.xMin, r.yMin, 0), c);
            vh.AddVert(new Vector3(r.xMin, r.yMax, 0), c);
            vh.AddVert(new Vector3(r.xMax, r.yMax, 0), c);
            vh.AddVert(new Vector3(r.xMax, r.yMin, 0), c);
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender)
                return;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
                if (effect.isActiveAndEnabled) effect.ModifyMesh(vh);
            vertices = new List<UIVertex>(vh.vertices);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite m_Sprite;
        public float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>
        /// Always the plain sprite. This stub has no override to set, unlike Unity's Image.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // Sprite pixels per unit over the canvas reference of 100: 1 for default sprites.
        public float pixelsPerUnit
        {
            get
            {
                float ppu = sprite != null ? sprite.pixelsPerUnit : 100f;
                return ppu > 0 ? ppu / 100f : 1f;
            }
        }

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null) return;
            float w = s.rect.width / pixelsPerUnit;
            float h = s.rect.height / pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
        }
    }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
