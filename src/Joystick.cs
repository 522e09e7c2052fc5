/*
 * Base joystick that holds the shared input vector and exposes it as axes; subclasses fill
 * inputVector from the pointer callbacks, which do nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    [Header("Components")]
    public RectTransform background;
    public RectTransform handle;

    /// <summary>
    /// handleLimit scales how far the handle travels relative to the background radius, up to twice
    /// it.
    /// </summary>
    [Header("Options")]
    [Range(0.0f, 2.0f)]
    public float handleLimit = 1.0f;

    [HideInInspector]
    public Vector2 inputVector = Vector2.zero;

    public float Horizontal
    {
        get
        {
            return inputVector.x;
        }
    }

    public float Vertical
    {
        get
        {
            return inputVector.y;
        }
    }

    public Vector2 AxisNormalized
    {
        get
        {
            // Magnitudes above 0.25 become unit length, those below 0.01 become zero, and those in
            // between are scaled by 4, so 0.2 becomes 0.8.
            return ((inputVector.magnitude > .25f) ? inputVector.normalized :
                ((inputVector.magnitude < .01f) ? Vector2.zero : (inputVector * 4)));
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        //Empty on purpose, used for child classes
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        //Empty on purpose, used for child classes
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        //Empty on purpose, used for child classes
    }
}
