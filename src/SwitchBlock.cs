/*
 * Turns horizontal pointer drags into movement of a knob clamped between x -33 and 33. Releasing
 * the drag switches the panel on when the knob ends right of center and off otherwise. A plain
 * click asks the panel to toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SwitchBlock : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Transform block;
    public SettingPanel panel;

    float oldPosition;

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Recording the press position lets the first drag step move the knob by the full distance
        // since the press.
        oldPosition = eventData.position.x;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        float pos = eventData.position.x;
        SetPosition(pos - oldPosition);
        oldPosition = pos;
    }

    public void OnDrag(PointerEventData eventData)
    {
        float pos = eventData.position.x;
        SetPosition(pos - oldPosition);
        oldPosition = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float pos = eventData.position.x;
        SetPosition(pos - oldPosition);
        oldPosition = pos;
        
        if (block.localPosition.x > 0f)
        {
            panel.Toggle(true);
        }
        else
        {
            panel.Toggle(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        panel.Toggle();
    }

    void SetPosition(float offset)
    {
        Vector3 pos = block.localPosition;
        float newX = pos.x + offset;
        // A knob at 20 dragged 30 pixels to the right stops at 33.
        if(newX > 33)
        {
            newX = 33;
        }
        else if(newX < -33)
        {
            newX = -33;
        }
        block.localPosition = new Vector3(newX, pos.y, pos.z);
    }
}
