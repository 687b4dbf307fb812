// Stands in for Unity UI's drawing side: Graphic, MaskableGraphic, Image, Text, the canvas
// rebuild interface, VertexHelper/UIVertex and mesh effects. Nothing is drawn: Rebuild(PreRender)
// builds the mesh and keeps its vertices in Graphic.vertices for tests to read.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex
        {
            position = new Vector3(0, 0, 0),
            color = new Color32(255, 255, 255, 255),
            uv0 = new Vector2(0, 0),
        };
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }

        public int currentVertCount { get { return m_Verts.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        // Stand-in only: what has been built so far.
        public List<UIVertex> vertices { get { return m_Verts; } }
        public List<int> indices { get { return m_Indices; } }

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }

        public void AddVert(UIVertex v) { m_Verts.Add(v); }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }

        public void Dispose() { Clear(); }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        public Color m_Color = Color.white;
        public Material m_Material;
        public bool m_RaycastTarget = true;

        // Stand-in only: the vertices of the last mesh built by Rebuild(PreRender).
        [NonSerialized] public List<UIVertex> vertices;
        [NonSerialized] bool m_VertsDirty, m_LayoutDirty, m_MaterialDirty;

        protected bool useLegacyMeshGeneration { get; set; } = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; SetMaterialDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public virtual void SetNativeSize() { }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }
        public virtual void SetLayoutDirty() { m_LayoutDirty = true; }
        public virtual void SetMaterialDirty() { m_MaterialDirty = true; }

        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        // A quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin, 0), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax, 0), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax, 0), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin, 0), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender)
            {
                if (update == CanvasUpdate.Layout) m_LayoutDirty = false;
                return;
            }
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (Component c in GetComponents<Component>())
                {
                    IMeshModifier mod = c as IMeshModifier;
                    if (mod == null) continue;
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.isActiveAndEnabled) continue;
                    mod.ModifyMesh(vh);
                }
                vertices = new List<UIVertex>(vh.vertices);
            }
            m_VertsDirty = false;
            m_MaterialDirty = false;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite m_Sprite;
        public float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get { return sprite; } }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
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
            SetAllDirty();
        }
    }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; SetVerticesDirty(); }
        }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
    }
}
