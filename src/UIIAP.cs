/*
 * While enabled, retries the full-version purchase every 5 seconds and moves to NextPanel once it
 * succeeds and the save marks the full version owned.
 */
using System;
using UnityEngine;

public class UIIAP : UIPanel
{
	protected MenuManager MenuManager;

	[HideInInspector]
	public Purchaser Purchaser;

	public float NextTry;

	[HideInInspector]
	public MenuManager.MenuPanel NextPanel;

	private void OnEnable()
	{
		MenuManager = FindObjectOfType<MenuManager>();
		Purchaser = FindObjectOfType<Purchaser>();
	}

	private void Update()
	{
		NextTry -= Time.deltaTime;
		if (NextTry < 0f)
		{
			NextTry = 5f;
			Debug.Log("Next try to reach store!");
			// A failure with wait set stays silent until the next retry; otherwise &1 in the error
			// text becomes the message and the message panel opens.
			Purchaser.BuyNonConsumable(delegate(bool ok, string msg, bool wait)
			{
				if (!ok || !SaveGame.Instance.IAPFullVersion)
				{
					if (!wait)
					{
						MenuManager.UIElements.MessagePanel.MessageText.text = I18n.Fields["conn_error"].Replace("&1", msg);
						MenuManager.Navigate(MenuManager.MenuPanel.MESSAGE);
					}
				}
				else
				{
					MenuManager.Navigate(NextPanel);
				}
			});
		}
	}
}
