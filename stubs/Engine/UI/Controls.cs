// Stands in for Unity UI's Selectable, Button, CanvasScaler and GridLayoutGroup: only state,
// no layout or scaling is computed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool m_Interactable = true;

        /// <summary>
        /// In this stub, setting the property only stores the flag, whereas Unity's setter also
        /// refreshes the selectable's transition state.
        /// </summary>
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public float m_MatchWidthOrHeight = 0f;

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 m_CellSize = new Vector2(100, 100);

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }
}
