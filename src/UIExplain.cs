/*
 * Explanation panel that hides the menu's exit hint while shown, restores it and calls Ready when
 * dismissed. If the player opted out or runs on mobile, it closes and dismisses at once, so Ready
 * must be assigned before enabling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIExplain : UIPanel
{
	protected MenuManager MenuManager;

	protected Toggle DoNotShowAgain;

	[HideInInspector]
	public Action Ready;

	private void OnEnable()
	{
		MenuManager = FindObjectOfType<MenuManager>();
		DoNotShowAgain = GetComponentInChildren<Toggle>();
		DoNotShowAgain.isOn = SaveGame.Instance.HideExplain;
		MenuManager.UIElements.ExitText.transform.parent.gameObject.SetActive(false);
		if (SaveGame.Instance.HideExplain || Application.isMobilePlatform)
		{
			base.gameObject.SetActive(false);
			OnButtonOk();
		}
	}

	public void OnToggleChanged(bool value)
	{
		// Reads the toggle itself rather than the value argument, then saves straight away.
		SaveGame.Instance.HideExplain = DoNotShowAgain.isOn;
		SaveGame.Save();
	}

	public void OnButtonOk()
	{
		MenuManager.UIElements.ExitText.transform.parent.gameObject.SetActive(true);
		Ready();
	}
}
