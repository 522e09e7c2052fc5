/*
 * Game-type panel: a button passes a mode number, which is stored as the game mode before moving
 * on to coins or the multiplayer screen.
 */
using UnityEngine;

public class UIGameTypePanel : UIPanel
{
	protected MenuManager MenuManager;

	public void Awake()
	{
		MenuManager = FindObjectOfType<MenuManager>();
	}

	public void SetGameMode(int GameMode)
	{
		// Single-player is inferred from the panel currently open, so the same buttons serve both
		// menus.
		MenuManager.Game_SinglePlayer = (MenuManager.CurrentPanel == MenuManager.MenuPanel.SINGLE_PLAYER_GAME_TYPE);
		MenuManager.Game_Mode = (GameManager.GameMode)GameMode;
		if (MenuManager.Game_SinglePlayer)
		{
			MenuManager.Navigate(MenuManager.MenuPanel.SINGLE_PLAYER_COINS);
		}
		else
		{
			MenuManager.Navigate(MenuManager.MenuPanel.MULTI_PLAYER);
		}
	}
}
