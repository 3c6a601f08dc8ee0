using UnityEngine;

/// <summary>
/// Opens the popups: each is instantiated from its prefab into OverlayManager's PopupHolder, which
/// shows itself while it has children.
/// </summary>
public class PopupUtil
{
    public static GameObject LoadPopupSettings()
    {
        return LoadPopup(PrefabPool.Instance.PopupSettings);
    }

    public static GameObject LoadPopupLanguage()
    {
        return LoadPopup(PrefabPool.Instance.PopupLanguage);
    }

    public static GameObject LoadPopupShare()
    {
        return LoadPopup(PrefabPool.Instance.PopupShare);
    }

    /// <summary>
    /// Shown by the mini game when the player wins.
    /// </summary>
    public static GameObject LoadPopupGameEnd()
    {
        return LoadPopup(PrefabPool.Instance.PopupGameEnd);
    }

    public static GameObject LoadPopupMessage(string message)
    {
        var popup = LoadPopup(PrefabPool.Instance.PopupMessage);
        popup.GetComponent<PopupMessageLoader>().Message.text = message;
        return popup;
    }

    public static GameObject LoadPopupThankYouAfterSharing()
    {
        return LoadPopupMessage(LanguageManager.Instance.SelectedLanguageData.MessageThankForSharing);
    }

    private static GameObject LoadPopup(GameObject prefab)
    {
        var popup = Object.Instantiate(prefab);
        popup.transform.SetParent(OverlayManager.Instance.PopupHolder, false);
        return popup;
    }
}
