using System;
using UnityEngine.Serialization;
#if UNITY_5_3
using UnityEngine.Sprites;
#endif

namespace UnityEngine.UI
{
    /// <summary>
    /// 扩展Image的Rect大小
    /// 解决Image包围盒对点击事件监听的冲突
    /// </summary>
    [ExecuteInEditMode]
    [AddComponentMenu("UI/Extend Image")]
    public class ExtendImage : Image
    {
        [Header("Horizontal, Vertical")]
        [SerializeField]
        private Vector2 m_Extend = Vector2.zero;

        public Vector2 extend { get { return m_Extend; } set { if (!m_Extend.Equals(value)) { m_Extend = value; SetVerticesDirty(); } } }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);

            Rect pixelAdjustedRect = GetPixelAdjustedRect();
            if (pixelAdjustedRect.width < m_Extend.x || pixelAdjustedRect.height < m_Extend.y) return;
            
            float scaleX = (pixelAdjustedRect.width - m_Extend.x) / pixelAdjustedRect.width;
            float scaleY = (pixelAdjustedRect.height - m_Extend.y) / pixelAdjustedRect.height;
            for (int i = toFill.currentVertCount, n = 0; n < i; ++n)
            {
                var vertex = new UIVertex();
                toFill.PopulateUIVertex(ref vertex, n);
                vertex.position.x *= scaleX;
                vertex.position.y *= scaleY;
                toFill.SetUIVertex(vertex, n);
            }
        }

        public override void SetNativeSize()
        {
            if (overrideSprite != null)
            {
                float x = overrideSprite.rect.width / pixelsPerUnit;
                float y = overrideSprite.rect.height / pixelsPerUnit;
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(x + m_Extend.x, y + m_Extend.y);
                SetAllDirty();
            }
        }
    }
}
