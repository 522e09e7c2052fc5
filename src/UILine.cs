/*
 * One row of player, state and points texts, tinted together by SetColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILine : MonoBehaviour
{
	public Text Player;

	public Text State;

	public Text Points;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetColor(Color color)
	{
		Player.color = color;
		State.color = color;
		Points.color = color;
	}
}
