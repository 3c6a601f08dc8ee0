/*
 * Settings popup whose language button opens the language picker and waits for it to close. If a
 * language was chosen, it closes every popup and restarts the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsLoader : PopupLoader
{
	public Text Title;

	public Button LanguageButton;
	public Text LanguageButtonText;

	public override void Awake()
	{
		base.Awake();

		Title.text = LanguageManager.Instance.SelectedLanguageData.Settings;

		LanguageButton.onClick.AddListener(() => {
			StartCoroutine(IEWaitForLanguageSetting(PopupUtil.LoadPopupLanguage()));
		});

		LanguageButtonText.text = LanguageManager.Instance.SelectedLanguageData.ChangeLanguage;
	}

	IEnumerator IEWaitForLanguageSetting(GameObject popup)
	{
		var loader = popup.GetComponent<PopupLanguageLoader>();
		// Unity's null check turns true once the picker is destroyed. loader was fetched before
		// that, and its IsSelected can still be read.
		while (popup != null) {
			yield return null;
		}

		// A restart re-enters the current state, so that state is rebuilt after a language has
		// been chosen.
		if (loader.IsSelected) {
			OverlayManager.Instance.CleanPopupHolder();
			ControlCenter.Instance.RestartState();
		}
	}
}
