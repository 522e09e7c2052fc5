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
		int value = 0;
		List<string> list = new List<string>();
		Resolutions.Clear();
		string text = string.Empty;
		// Walks the list backwards and skips an entry whose size matches the one just seen. Only
		// adjacent repeats are dropped.
		for (int num = Screen.resolutions.Length - 1; num >= 0; num--)
		{
			string text2 = Screen.resolutions[num].width + " x " + Screen.resolutions[num].height;
			if (text2 != text)
			{
				list.Add(Screen.resolutions[num].width + " x " + Screen.resolutions[num].height);
				if (SaveGame.Instance.ScreenResolutionX == Screen.resolutions[num].width && SaveGame.Instance.ScreenResolutionY == Screen.resolutions[num].height)
				{
					// The dropdown index of the saved size. If it isn't found, the first entry is
					// chosen.
					value = Resolutions.Count;
				}
				// Resolutions stays parallel to the option list, so a dropdown index maps straight
				// to a resolution.
				Resolutions.Add(Screen.resolutions[num]);
			}
			text = text2;
		}
		// Setting isOn or value fires the change handlers when it differs. Resolutions must
		// already be filled before ResDropdown.value is set.
		FullscreenCheckbox.isOn = SaveGame.Instance.Fullscreen;
		VolumeSlider.value = SaveGame.Instance.Volume;
		ResDropdown.AddOptions(list);
		ResDropdown.value = value;
		ResDropdown.RefreshShownValue();
		// The window-size controls are desktop only.
		FullscreenCheckbox.gameObject.SetActive(!Application.isMobilePlatform);
		FullscreenLabel.gameObject.SetActive(!Application.isMobilePlatform);
		ResDropdown.gameObject.SetActive(!Application.isMobilePlatform);
		ResLabel.gameObject.SetActive(!Application.isMobilePlatform);
		// Restore Purchases is shown only on iPhone and macOS players.
		RestorePurchasesButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer);
	}

	private void Update()
	{
	}

	public void OnResolutionChanged(int index)
	{
		// Each setting is saved before being applied, so ApplySavedSettings reads the new value.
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
		MenuManager.UIElements.IAPPanel.Purchaser.RestorePurchases();
		// The message appears as soon as the restore call returns.
		MenuManager.Message("Done!");
	}
}
