/*
 * Language picker popup that adds a row for each language LanguageManager lists, one row per
 * frame, and links each row back to this popup. Clicking a row sets IsSelected and unloads the
 * popup; PopupSettingsLoader reads that flag once the popup is gone.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupLanguageLoader : PopupLoader
{
	public Transform ScrollContent;
	public Text Title;

	public bool IsSelected {
		get;
		set;
	}

	public override void Start()
	{
		base.Start();
		StartCoroutine(IEInit());
	}

	IEnumerator IEInit()
	{
		foreach(var item in LanguageManager.Instance.LanguageTypeList) {
			var go = Instantiate(PrefabPool.Instance.PopupLanguageItem);
			go.transform.SetParent(ScrollContent, false);
			var loader = go.GetComponent<PopupLanguageItemLoader>();
			loader.MyText.text = item.LocalName;
			loader.LanguageName = item.Name;
			loader.ParentLoader = this;

			yield return null;
		}

		// The title is filled in only when a language's data is already selected.
		if (LanguageManager.Instance.SelectedLanguageData != null) {
			Title.text = LanguageManager.Instance.SelectedLanguageData.SelectALanguage;
		}
	}
}
