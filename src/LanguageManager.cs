/*
 * Loads the app's interface text for the chosen language from JSON text assets under Resources.
 * IEInit reads the language list and falls back to a default language when the reader has not
 * chosen one. It then deserializes the data file named after the selected language into
 * SelectedLanguageData. SelectLanguage does the same for an explicit choice and records that a
 * choice was made. Both paths store the choice in Settings.Local, and IEInit must finish before
 * other code reads SelectedLanguageData.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LanguageManager : MonoBehaviour
{
    private static LanguageManager _instance;

    public LanguageModel SelectedLanguageData { get; set; }

    public List<LanguageType> LanguageTypeList { get; set; }

    void Awake()
    {
    }


    public IEnumerator IEInit()
    {
        TextAsset rawTypeData = Resources.Load<TextAsset>("Language/language-list");
        LanguageTypeList = GetLanguageTypeListFromRawData(rawTypeData.text);
        // Until the reader picks a language, the selection is the default language; with several
        // defaults the last one wins.
        if (!Settings.Local.IsLanguageSelected.Value)
        {
            foreach (var item in LanguageTypeList)
            {
                if (item.IsDefault)
                {
                    Settings.Local.SelectedLanguage.Value = item.Name;
                }
            }
        }

        // The asset name is built from the stored language name, so a selection of "en" loads
        // "Language/language-data-en".
        TextAsset rawData = Resources.Load<TextAsset>("Language/language-data-" + Settings.Local.SelectedLanguage.Value);
        Debug.Log("Language data: " + rawData.text);
        SelectedLanguageData = GetLanguageFromRawData(rawData.text);
        yield return null;
    }


    public void SelectLanguage(string name)
    {
        Settings.Local.SelectedLanguage.Value = name;
        // Setting this flag makes later IEInit runs keep this language instead of switching back
        // to the default.
        Settings.Local.IsLanguageSelected.Value = true;
        TextAsset rawData = Resources.Load<TextAsset>("Language/language-data-" + name);
        SelectedLanguageData = GetLanguageFromRawData(rawData.text);
    }

    public static LanguageModel GetLanguageFromRawData(string rawData)
    {
        try
        {
            // On malformed JSON the exception is logged and null is returned, so callers reading
            // fields from the result get null instead of an exception from here.
            return JsonConvert.DeserializeObject<LanguageModel>(rawData);
        }
        catch (Exception ex)
        {
            Debug.Log("<color='red'>Error - GetLanguageData: </color>" + ex.Message);
        }

        return null;
    }

    private static List<LanguageType> GetLanguageTypeListFromRawData(string rawData)
    {
        try
        {
            return JsonConvert.DeserializeObject<List<LanguageType>>(rawData);
        }
        catch (Exception ex)
        {
            Debug.Log("<color='red'>Error - GetLanguageTypeFromRawData: </color>" + ex.Message);
        }

        return null;
    }

    #region Singleton Implementation

    /// <summary>
    /// Searches the scene for a LanguageManager on first access and caches it; Awake does not set
    /// it, and the property returns null while none exists.
    /// </summary>
    public static LanguageManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(LanguageManager)) as LanguageManager;
            }
            return _instance;
        }
    }

    #endregion
}
