/*
 * Holds the template objects that other scripts Instantiate, such as the popups PopupUtil opens.
 * It finds the scene's PrefabPool on the first use of Instance and caches it.
 */
using UnityEngine;

/// <summary>
/// The prefabs the scripts instantiate, set in the scene.
/// </summary>
public class PrefabPool : MonoBehaviour
{
    public GameObject Book;
    public GameObject Page;
    public GameObject PageText;
    public GameObject FirstPage;
    public GameObject LastPage;
    public GameObject CFX;
    public GameObject PopupLanguageItem;

    #region Popups
    public GameObject PopupSettings;
    public GameObject PopupLanguage;
    public GameObject PopupMessage;
    public GameObject PopupShare;
    public GameObject PopupGameEnd;
    #endregion

    private static PrefabPool _instance;

    public static PrefabPool Instance
    {
        get
        {
            // Unity's == treats a destroyed pool as null, so the pool is looked up again. If none
            // exists, Instance returns null and searches again on the next call.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PrefabPool)) as PrefabPool;
            }
            return _instance;
        }
    }
}
