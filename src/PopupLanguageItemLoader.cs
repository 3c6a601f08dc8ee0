/*
 * One row in the language list. PopupLanguageLoader fills in MyText, LanguageName and ParentLoader
 * right after creating the row, before Start runs, and Start wires the click only when the row has
 * a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupLanguageItemLoader : MonoBehaviour
{
	public Text MyText;
	public Button MyButton;

	public string LanguageName {
		get;
		set;
	}

	public PopupLanguageLoader ParentLoader {
		get;
		set;
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(MyText.text)) {
			MyButton.onClick.AddListener(() => {
				LanguageManager.Instance.SelectLanguage(LanguageName);
				ParentLoader.IsSelected = true;
				ParentLoader.Unload();
			});
		}
	}
}
