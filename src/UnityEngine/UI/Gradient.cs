/*
 * Recolours every vertex of a UI graphic's mesh with a vertical blend from bottomColor to
 * topColor. A first pass finds the lowest and highest vertex y. A second pass replaces each vertex
 * colour with a lerp based on that vertex's height within the range.
 */
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    /// <summary>
    /// 渐变
    /// </summary>
    [AddComponentMenu("UI/Effects/Gradient")]
    public class Gradient : BaseMeshEffect
    {
        [SerializeField]
        private Color32 topColor = Color.white;

        [SerializeField]
        private Color32 bottomColor = Color.black;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            // Both bounds start from vertex 0, and every later vertex widens the range.
            float maxY = 0;
            float minY = 0;
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                var vert = new UIVertex();
                vh.PopulateUIVertex(ref vert, i);

                if (i == 0)
                {
                    maxY = vert.position.y;
                    minY = vert.position.y;
                }
                else
                {
                    float y = vert.position.y;
                    if (y > maxY)
                    {
                        maxY = y;
                    }
                    else if (y < minY)
                    {
                        minY = y;
                    }
                }
            }

            float height = maxY - minY;

            for (int i = 0; i < vh.currentVertCount; i++)
            {
                var vert = new UIVertex();
                vh.PopulateUIVertex(ref vert, i);
                // The blend fraction is the vertex's relative height; for example, with minY -50
                // and maxY 50, a vertex at y 25 gets t = 0.75, which is three quarters of the way
                // to topColor.
                vert.color = Color32.Lerp(bottomColor, topColor, height > 0 ? (vert.position.y - minY)/height : 0f);
                vh.SetUIVertex(vert, i);
            }
        }
    }
}
