// Stands in for UnityEngine.EventSystems: UIBehaviour, pointer event data and the handler
// interfaces. Nothing dispatches pointer events by itself: tests call the handlers directly.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    // Plain class here (a component in Unity); event data may be built with null.
    public class EventSystem
    {
    }

    public class PointerEventData
    {
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
