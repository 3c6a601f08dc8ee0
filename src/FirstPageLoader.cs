/*
 * Sets up the book's cover page: localized button labels, the cover image, and buttons that pick
 * the narration mode, read the title, share, open more books or switch to games. Awake wires the
 * share, more-books and game buttons once. IEInit, first called by BookManager.LoadFirstPage, sets
 * the rest and marks the object initialised, and after that each re-enable runs IEInit again. The
 * narration buttons only set NarrationManager's state, which BookManager's Wait coroutine reads
 * when deciding whether to read pages aloud or turn them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstPageLoader : MonoBehaviour
{
    public Transform Left;
    public Transform Right;
    public Transform Top;
    public Transform Bot;
    public Image CoverImage;
    public Button CoverButton;
    public Button AutoPlayButton;
    public Button ReadForMeButton;
    public Button ReadMyselfButton;
    public Text AutoPlayButtonText;
    public Text ReadForMeButtonText;
    public Text ReadMyselfButtonText;
    public Text TitleText;
    public Button ShareButton;
    public Button MoreBooksButton;
    public Button GameButton;
    public Text ShareButtonText;
    public Text MoreBooksButtonText;
    public Text GameButtonText;

    private bool _isInit;

    void Awake()
    {
        MoreBooksButton.onClick.AddListener(() =>
        {
            Application.OpenURL(ControlCenter.Instance.GetMoreBooksUrl());
        });

        GameButton.onClick.AddListener(() =>
        {
            ControlCenter.Instance.ChangeState(ControlCenter.ControlCenterState.Games);
        });

        ShareButton.onClick.AddListener(() =>
        {
            ShareFB();
        });
    }

    /// <summary>
    /// During Instantiate _isInit is still false, so only BookManager's explicit IEInit call runs
    /// then; later activations refresh labels and listeners.
    /// </summary>
    void OnEnable()
    {
        if (_isInit)
        {
            StartCoroutine(IEInit());
        }
    }

    public IEnumerator IEInit()
    {
        AutoPlayButtonText.text = LanguageManager.Instance.SelectedLanguageData.AutoPlay;
        ReadForMeButtonText.text = LanguageManager.Instance.SelectedLanguageData.ReadToMe;
        ReadMyselfButtonText.text = LanguageManager.Instance.SelectedLanguageData.ReadMyself;
        ShareButtonText.text = LanguageManager.Instance.SelectedLanguageData.Share;
        MoreBooksButtonText.text = LanguageManager.Instance.SelectedLanguageData.MoreBooks;
        GameButtonText.text = LanguageManager.Instance.SelectedLanguageData.Game;
        //Cover
        var type = Util.ConvertStringToEnum<EnumCollection.BookType>(ControlCenter.Instance.CurrentBook.type);
        switch (type)
        {
            case EnumCollection.BookType.story:
            case EnumCollection.BookType.topic:
            case EnumCollection.BookType.color:
            case EnumCollection.BookType.letter:
                var _bookSprite = Resources.Load<Sprite>("Book/cover");
                if (_bookSprite != null)
                {
                    CoverImage.sprite = _bookSprite;
                    CoverImage.SetNativeSize();
                }

                // IEInit runs again on every re-enable, so the listeners are cleared first and
                // each click fires once.
                AutoPlayButton.onClick.RemoveAllListeners();
                AutoPlayButton.onClick.AddListener(() =>
                {
                    NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.AutoPlay;
                });

                ReadForMeButton.onClick.RemoveAllListeners();
                ReadForMeButton.onClick.AddListener(() =>
                {
                    NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.ReadForMe;
                });

                ReadMyselfButton.onClick.RemoveAllListeners();
                ReadMyselfButton.onClick.AddListener(() =>
                {
                    NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.ReadMySelf;
                });

                CoverButton.onClick.RemoveAllListeners();
                CoverButton.onClick.AddListener(() =>
                {
                    BookManager.Instance.ReadTitle();
                });
                break;
        }
        // Books without audio hide the two modes that read aloud, leaving only ReadMyself.
        if (!ControlCenter.Instance.CurrentBook.has_audio)
        {
            AutoPlayButton.gameObject.SetActive(false);
            ReadForMeButton.gameObject.SetActive(false);
        }
        _isInit = true;
        yield return null;
    }

    private void ShareFB()
    {
        StartCoroutine(IEShareFB());
    }

    /// <summary>
    /// Compares the stored share count before and after the share callback. A rise means the share
    /// counted, and the thank-you popup is then shown without waiting for it.
    /// </summary>
    private IEnumerator IEShareFB()
    {
        int count = Settings.Local.FBShareCount.Value;
        FBController.Instance.ShareUrl(LorrevikUtil.GetFBSharingUrl(ControlCenter.Instance.CurrentBook.uuid), true);

        while (!FBController.Instance.IsCallBackReceived)
        {
            yield return null;
        }

        if (Settings.Local.FBShareCount.Value > count)
        {
            PopupUtil.LoadPopupThankYouAfterSharing();
        }
    }
}
