/*
 * Builds no vertices, so nothing is drawn, yet as a MaskableGraphic it still takes pointer
 * raycasts over its RectTransform.
 */
namespace UnityEngine.UI
{
    /// <summary>
    /// Used as a helper to Raycast onto an empty space. Has no visual aspect
    /// </summary>
    public class Empty4Raycast : MaskableGraphic
    {
        protected Empty4Raycast()
        {
            // With legacy mesh generation off, mesh building goes through
            // OnPopulateMesh(VertexHelper).
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }
    }
}
