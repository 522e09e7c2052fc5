/*
 * Floating notice drifting down 30 units a second; after Disappear sets text, color and a 3 second
 * life, it destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelDied : MonoBehaviour
{
	protected Text Text;

	protected float TimeLeft;

	private void Awake()
	{
		Text = GetComponentInChildren<Text>();
		// MaxValue keeps it alive until Disappear starts the countdown.
		TimeLeft = float.MaxValue;
	}

	private void Update()
	{
		TimeLeft -= Time.deltaTime;
		if (TimeLeft < 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		base.transform.position += Vector3.down * Time.deltaTime * 30f;
	}

	public void Disappear(string text, Color color)
	{
		TimeLeft = 3f;
		Text.text = I18n.Fields["is_out"].Replace("&1", text);
		Text.color = color;
	}
}
