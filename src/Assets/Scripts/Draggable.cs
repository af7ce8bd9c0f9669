/*
 * Lets an item be dragged: each drag event moves it by the pointer delta and sets isDragging, and
 * ending the drag puts it back where it started and clears the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool isDragging;
    Vector3 startPosition;

    public void OnBeginDrag(PointerEventData eventData) {
        isDragging = true;
        startPosition = transform.localPosition;
    }

    public void OnDrag(PointerEventData eventData) {
        transform.localPosition += (Vector3)eventData.delta;
    }

    public void OnEndDrag(PointerEventData eventData) {
        isDragging = false;
        transform.localPosition = startPosition;
    }
}
