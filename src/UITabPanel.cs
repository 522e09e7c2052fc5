/*
 * Scoreboard that builds one line per possible player in Awake by cloning the first line downward.
 * UpdateUI then sorts the game's players by wins and fills or hides each line.
 */
using System;
using System.Linq;
using UnityEngine;

public class UITabPanel : MonoBehaviour
{
	public UILine FirstLine;
	[HideInInspector]
	public UILine[] Lines;
	public float LineSpacing = 35;

	public bool Visible;

	protected GameManager GameManager;

	// Use this for initialization
	void Awake()
	{
		// Create line placeholders
		Lines = new UILine[Globals.MAX_PLAYER];
		Lines[0] = FirstLine;
		for (int i = 1; i < Lines.Length; i++)
		{
			Lines[i] = GameObject.Instantiate(FirstLine, FirstLine.transform.parent);
			Lines[i].transform.localPosition = new Vector3(0, FirstLine.transform.localPosition.y - LineSpacing * i);
		}

		GameManager = FindObjectOfType<GameManager>();
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnLeave()
	{
		GameManager.Leave();
	}

	internal void UpdateUI()
	{
		if (GameManager.GameInfo == null) return;

		var sortedPlayers = GameManager.GameInfo.Players.ToArray();

		// Sort players by their score (highest first)
		Array.Sort(sortedPlayers, (a, b) => (b == null ? -1 : b.Wins).CompareTo(a == null ? -1 : a.Wins));

		// Update every line
		for (int i = 0; i < Lines.Length; i++)
		{
			// Lines beyond the player count, or lines for empty slots, are hidden.
			if (i >= sortedPlayers.Length || sortedPlayers[i] == null)
			{
				Lines[i].gameObject.SetActive(false);
			}
			else
			{
				// Update line
				var player = sortedPlayers[i];
				if (player != null)
				{
					// Activate line
					Lines[i].gameObject.SetActive(true);
					Lines[i].Player.text = player.Name;
					Lines[i].State.text = player.State == PlayerInfo.PlayerStateCode.Play ? string.Empty : I18n.Fields["out"];
					Lines[i].Points.text = player.Wins.ToString();
					Lines[i].SetColor(player.Color);
				}
			}
		}
	}
}
