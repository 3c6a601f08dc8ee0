/*
 * Message popup that fills its title, body and close label from the selected language after the
 * base setup. Closing it is handled by the base close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMessageLoader : PopupLoader
{
	public Text TitleMessage;
	public Text Message;
	public Text CloseButtonText;

	public override void Awake()
	{
		base.Awake();

		TitleMessage.text = LanguageManager.Instance.SelectedLanguageData.Message;
		Message.text = LanguageManager.Instance.SelectedLanguageData.MessageSharing;
		CloseButtonText.text = LanguageManager.Instance.SelectedLanguageData.Close;
	}
}
