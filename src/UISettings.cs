/*
 * Settings panel that rebuilds its resolution list whenever enabled, preselects saved values, and
 * hides desktop-only controls on mobile. Each handler updates the save game, saves it and asks
 * MenuManager to apply the settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISettings : UIPanel
{
	protected MenuManager MenuManager;

	public Text ResLabel;

	public Dropdown ResDropdown;

	public Text FullscreenLabel;

	public Toggle FullscreenCheckbox;

	public Slider VolumeSlider;

	public Button RestorePurchasesButton;

	protected List<Resolution> Resolutions = new List<Resolution>();

	private void OnEnable()
	{
		MenuManager = FindObjectOfType<MenuManager>();
		ResDropdown.ClearOptions();
		int selected = 0;
		List<string> options = new List<string>();
		// Cleared on each enable so Resolutions stays aligned index for index with the dropdown
		// options.
		Resolutions.Clear();
		string lastSize = string.Empty;
		// Walks backward through Screen.resolutions and skips a size equal to the previous one, so
		// 1920 x 1080 listed twice in a row becomes one option; only adjacent repeats merge.
		for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
		{
			string size = Screen.resolutions[i].width + " x " + Screen.resolutions[i].height;
			if (size != lastSize)
			{
				options.Add(size);
				if (SaveGame.Instance.ScreenResolutionX == Screen.resolutions[i].width && SaveGame.Instance.ScreenResolutionY == Screen.resolutions[i].height)
				{
					// Index of the option being added, since Resolutions.Count equals
					// options.Count here.
					selected = Resolutions.Count;
				}
				Resolutions.Add(Screen.resolutions[i]);
			}
			lastSize = size;
		}
		FullscreenCheckbox.isOn = SaveGame.Instance.Fullscreen;
		VolumeSlider.value = SaveGame.Instance.Volume;
		ResDropdown.AddOptions(options);
		// Set after AddOptions so the index points at an existing option; stays 0 when no saved
		// size matched.
		ResDropdown.value = selected;
		ResDropdown.RefreshShownValue();
		FullscreenCheckbox.gameObject.SetActive(!Application.isMobilePlatform);
		FullscreenLabel.gameObject.SetActive(!Application.isMobilePlatform);
		ResDropdown.gameObject.SetActive(!Application.isMobilePlatform);
		ResLabel.gameObject.SetActive(!Application.isMobilePlatform);
		RestorePurchasesButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer);
	}

	private void Update()
	{
	}

	public void OnResolutionChanged(int index)
	{
		SaveGame.Instance.ScreenResolutionX = Resolutions[index].width;
		SaveGame.Instance.ScreenResolutionY = Resolutions[index].height;
		SaveGame.Save();
		MenuManager.ApplySavedSettings();
	}

	public void OnFullscreenToggle(bool clicked)
	{
		SaveGame.Instance.Fullscreen = clicked;
		SaveGame.Save();
		MenuManager.ApplySavedSettings();
	}

	public void OnVolumeChange(float value)
	{
		SaveGame.Instance.Volume = value;
		SaveGame.Save();
		MenuManager.ApplySavedSettings();
	}

	public void OnRestorePurchases()
	{
		// Reaches the purchaser through the IAP panel, whose OnEnable fills that field.
		MenuManager.UIElements.IAPPanel.Purchaser.RestorePurchases();
		MenuManager.Message("Done!");
	}
}
