/*
 * Sets this transform's position directly to the pointer's screen coordinates on every drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardDragHandler : MonoBehaviour, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        this.transform.position = eventData.position;
    }
}
