/*
 * Owns the overlay drawn above every state. It holds a full-screen black mask that iTween fades
 * during state changes, the menu with its back, replay and settings buttons, the page guide and a
 * holder for popups. A coroutine started in Awake checks the holder every frame and keeps it
 * active only while it has children, so a popup only has to be parented there to appear. It also
 * supplies the animator controllers that ButtonLoader and PopupLoader attach at runtime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OverlayManager : MonoBehaviour
{
    public Transform PopupHolder;
    public Transform Mask;
    public CanvasGroup MaskCanvasGroup;
    public RuntimeAnimatorController ButtonAnimatorController;
    public RuntimeAnimatorController PopupAnimatorController;

    public Transform Menu;
    public Animator MenuAnimator;
    public Button BackButton;
    public Button ReplayButton;
    public Button SettingsButton;

    public GuideLoader MyGuideLoader;

    private float _blackMaskAlpha;
    private static OverlayManager _instance = null;

    public bool CanChangeLanguageSetting{ set; get; }

    void Awake()
    {
        // The mask is active from the start, and the first state's IEFadeIn fades it to alpha 0.
        Mask.gameObject.SetActive (true);
        MyGuideLoader.gameObject.SetActive (false);
        PopupHolder.gameObject.SetActive(false);

        BackButton.gameObject.SetActive (false);
        ReplayButton.gameObject.SetActive (false);
        SettingsButton.gameObject.SetActive (false);

        SettingsButton.onClick.AddListener(() => {
            PopupUtil.LoadPopupSettings();
        });

        StartCoroutine(IETogglePopupHolder());
    }

    IEnumerator IETogglePopupHolder()
    {
        while (true) {
            if (PopupHolder.childCount > 0) {
                PopupHolder.gameObject.SetActive(true);
            } else {
                PopupHolder.gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    public void CleanPopupHolder()
    {
        foreach(Transform item in PopupHolder) {
            // Sends Unload to every popup in the holder. SendMessage with default options requires
            // a receiver, so each child must have a component with an Unload method.
            item.gameObject.SendMessage("Unload");
        }
    }

    public IEnumerator IEFadeOut()
    {
        // Input is blocked as soon as the fade-out begins, so nothing can be clicked during the
        // change.
        MaskCanvasGroup.blocksRaycasts = true;
        yield return StartCoroutine(IEFadeBlackMask(1, 0.5f));
    }

    public IEnumerator IEFadeIn()
    {
        yield return StartCoroutine(IEFadeBlackMask(0, 0.25f));
        // Input is unblocked only after the mask is fully transparent.
        MaskCanvasGroup.blocksRaycasts = false;
    }

    IEnumerator IEFadeBlackMask(float value, float time)
    {
        _blackMaskAlpha = MaskCanvasGroup.alpha;
        iTween.ValueTo(Mask.gameObject, 
                       iTween.Hash("from", _blackMaskAlpha, 
                                   "to", value, 
                                   "time", time, 
                                   "onupdate", "UpdateBlackMask", 
                                   "onupdatetarget", this.gameObject));

        // The loop ends only when UpdateBlackMask has written exactly the target value. A fade to
        // the alpha the mask already has ends at once.
        while (_blackMaskAlpha != value) {
            yield return null;
        }
    }

    void UpdateBlackMask(float value)
    {
        _blackMaskAlpha = value;
        MaskCanvasGroup.alpha = _blackMaskAlpha;
    }

    public void HideMenu()
    {
        // Only the animator flag changes here; unlike ShowMenu, the Menu object stays active.
        MenuAnimator.SetBool("isShow", false);
    }

    public void ShowMenu()
    {
        Menu.gameObject.SetActive(true);
        MenuAnimator.SetBool("isShow", true);
    }

    public static OverlayManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;
            }
            return _instance;
        }
    }
}
