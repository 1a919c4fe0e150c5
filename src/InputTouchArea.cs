/*
 * Turns pointer presses on its area into input events tagged with its configured side, sending
 * DOWN on press and UP on release.
 */
using UnityEngine.EventSystems;
using Core.Utils;
using UnityEngine;

public class InputTouchArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private InputEvents.InputType m_type;

    public void OnPointerDown(PointerEventData eventData)
    {
        InputEvents.SendInputEvent(InputEvents.PressType.DOWN, m_type);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        InputEvents.SendInputEvent(InputEvents.PressType.UP, m_type);
    }
}
