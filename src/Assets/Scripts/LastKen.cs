/*
 * Carries a stage number and reports whether the Draggable on the same object is being dragged.
 */
using UnityEngine;

public class LastKen : MonoBehaviour
{
    public int stageNumber;

    public bool isDragging {
        get {
            return GetComponent<Draggable>().isDragging;
        }
    }
}
