/*
 * Share popup that fills its texts from the selected language. Its button builds a link from the
 * current book's uuid and shares it through FBController.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupShareLoader : PopupLoader
{
	public Text TitleMessage;
	public Text Message;
	public Button ShareButton;
	public Text ShareButtonText;

	public override void Awake()
	{
		base.Awake();

		TitleMessage.text = LanguageManager.Instance.SelectedLanguageData.Message;
		Message.text = LanguageManager.Instance.SelectedLanguageData.MessageSharing;

		ShareButton.onClick.AddListener(() => {
			FBController.Instance.ShareUrl(LorrevikUtil.GetFBSharingUrl(ControlCenter.Instance.CurrentBook.uuid), true);
		});

		ShareButtonText.text = LanguageManager.Instance.SelectedLanguageData.Share;
	}
}
