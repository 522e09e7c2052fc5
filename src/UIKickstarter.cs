/*
 * Opens a fixed external web page when its button handler runs.
 */
using UnityEngine;

public class UIKickstarter : UIPanel
{
	public void OpenKickstarter()
	{
		Application.OpenURL("https://store.steampowered.com/app/868660/Soccer_Battle_Royale/");
	}
}
