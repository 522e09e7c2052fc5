using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch area of the HUD. TouchDistFixedUpdate is how far the finger moved on it since the
/// previous physics step; zero while it isn't touched.
/// </summary>
public class FixedTouchField : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [HideInInspector]
    public Vector2 TouchDistFixedUpdate;
    [HideInInspector]
    public bool Pressed;

    protected Vector2 PointerOld;
    protected Vector2 PointerCurrent;

    private void FixedUpdate()
    {
        if (Pressed)
        {
            TouchDistFixedUpdate = PointerCurrent - PointerOld;
            PointerOld = PointerCurrent;
        }
        else
        {
            TouchDistFixedUpdate = Vector2.zero;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Pressed = true;
        PointerOld = PointerCurrent = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        PointerCurrent = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Pressed = false;
    }
}
