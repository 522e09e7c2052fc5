/*
 * Multiplayer menu panel whose StartGame sets the bot count to zero and asks MenuManager to start
 * a game.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMultiplayer : UIPanel
{
    protected MenuManager MenuManager;

    public void Awake()
    {
        MenuManager = FindObjectOfType<MenuManager>();
    }

    public void OnEnable()
    {
    }
	private void Update()
	{
	}

    public void StartGame()
    {
        MenuManager.Game_BotCount = 0;
        MenuManager.StartGame(false);
    }
}
