/*
 * Name field and online-count label backed by the save game. With Steam initialized, the field is
 * locked to the Steam name and the count arrives through a callback; otherwise it shows 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerProfile : MonoBehaviour
{
	protected InputField Input;

	protected Text NumberOfPlayers;

	private void Awake()
	{
		Input = GetComponentInChildren<InputField>();
		// Requires a scene object named lblPlayersOnline with a Text.
		NumberOfPlayers = GameObject.Find("lblPlayersOnline").GetComponent<Text>();
		Input.text = SaveGame.Instance.PlayerName;
	}

	private void Start()
	{
		if (SteamLauncher.Initialized)
		{
			Input.interactable = false;
			Input.text = SteamLauncher.PlayerName;
			// The Steam name goes into the save data in memory only; nothing here writes it to
			// disk.
			SaveGame.Instance.PlayerName = SteamLauncher.PlayerName;
			SteamLauncher.GetPlayersOnline(delegate(int playerCount)
			{
				NumberOfPlayers.text = I18n.Fields["players_online"].Replace("&1", playerCount.ToString());
			});
		}
		else
		{
			NumberOfPlayers.text = I18n.Fields["players_online"].Replace("&1", "0");
		}
	}

	private void Update()
	{
	}

	public void OnNameChange()
	{
		SaveGame.Instance.PlayerName = Input.text;
		SaveGame.Save();
	}
}
