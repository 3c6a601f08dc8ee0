/*
 * End-of-game popup with texts in the selected language. Restart closes every popup and restarts
 * the current state, and Exit closes them and returns to the previous state in ControlCenter's
 * history. base.Awake runs first so the popup animator and close button are set up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGameEndLoader : PopupLoader
{
	public Button ExitButton;
	public Button RestartButton;

	public Text ExitButtonText;
	public Text RestartButtonText;
	public Text Title;

	public override void Awake()
	{
		base.Awake();

		RestartButton.onClick.AddListener(() => {
			OverlayManager.Instance.CleanPopupHolder();
			ControlCenter.Instance.RestartState();
		});

		ExitButton.onClick.AddListener(() => {
			OverlayManager.Instance.CleanPopupHolder();
			ControlCenter.Instance.BackToPreviousState();
		});

		ExitButtonText.text = LanguageManager.Instance.SelectedLanguageData.Exit;
		RestartButtonText.text = LanguageManager.Instance.SelectedLanguageData.Restart;
		Title.text = LanguageManager.Instance.SelectedLanguageData.YouWin;
	}
}
