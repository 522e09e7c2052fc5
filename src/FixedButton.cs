/*
 * Turns pointer down and up events on a UI element into a Pressed flag that other scripts can
 * poll, like a held button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixedButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IEventSystemHandler
{
	[HideInInspector]
	public bool Pressed;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Pressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Pressed = false;
	}
}
