/*
 * Fills the first-run page guide with texts in the selected language. Its button marks the guide
 * as seen and destroys the guide object, which ends the wait in ControlCenter's Book state.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideLoader : MonoBehaviour
{
	public Text GuideMenuText;
	public Text GuidePageText;
	public Button GuidePageButton;
	public Text GuidePageButtonText;

	public void Init()
	{
		GuideMenuText.text = LanguageManager.Instance.SelectedLanguageData.GuideMenu;
		GuidePageText.text = LanguageManager.Instance.SelectedLanguageData.GuidePage;
		GuidePageButtonText.text = LanguageManager.Instance.SelectedLanguageData.GuideButtonText;

		GuidePageButton.onClick.AddListener(() => {
			Settings.Local.IsPageGuided.Value = true;
			Destroy(gameObject);
		});
	}
}
