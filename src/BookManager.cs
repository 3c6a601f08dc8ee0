/*
 * Drives a paged picture book as a two-state loop. IEInitData loads the page list, IEInit rebuilds
 * the holders and starts the loop, and FSM then alternates between the Loading and Wait
 * coroutines. Three holder transforms (PreviousPage, CurrentPage, NextPage) each keep at most one
 * page object. After every turn, Loading moves those objects between holders and preloads the
 * neighbouring page. Wait enables turning and, depending on the narration mode, reads the page
 * aloud and may turn it automatically. The turn coroutines set a direction flag and switch the
 * state back to Loading, which ends the Wait loop and restarts the cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BookManager : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Member names must match the coroutine names Loading and Wait, because FSM starts a coroutine
    /// from the state's name string.
    /// </summary>
    public enum BookManagerState
    {
        Loading,
        Wait
    }

    /// <summary>
    /// Holds one entry per content page. CurrentIndex runs from 0 up to its Count, where the value
    /// equal to Count is the closing page built by LoadLastPage rather than from an entry.
    /// </summary>
    private List<PageInfo> _pageInfos = new List<PageInfo>();

    private RectTransform _myRectTransform;

    /// <summary>
    /// Direction flags are set by IETurnNextPage and IETurnPreviousPage and cleared by Loading,
    /// which uses them to decide which way to shift pages between holders.
    /// </summary>
    private bool _isNext;
    private bool _isPrevious;

    private BookManagerState _currentState;

    private AudioClip _titleAudioClip;

    public int CurrentIndex { get; private set; }

    /// <summary>
    /// Set to the page count in IEInitData, so it equals the index of the closing page; it is used
    /// for ad placement and the reading percentage.
    /// </summary>
    public int MaxIndex { get; private set; }

    public bool HasAudio { get; set; }

    /// <summary>
    /// Cleared while a turn or the share prompt is in progress and set again when Wait starts, so
    /// IsGoodToTurnPage ignores extra taps during an animation.
    /// </summary>
    public bool CanTurnPage { get; set; }

    public PageLoader CurrentPageLoader { get; private set; }

    public Transform PageHolder;
    public Transform FirstPageHolder;
    public Transform CurrentPage;
    public Transform PreviousPage;
    public Transform NextPage;

    /// <summary>
    /// HasAudio is read from the current book here, before any page is built; LoadPage uses it to
    /// decide whether narration data is loaded.
    /// </summary>
    void Awake()
    {
        _myRectTransform = transform.GetComponent<RectTransform>();
        HasAudio = ControlCenter.Instance.CurrentBook.has_audio;
        PageHolder.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spawns the CFX effect at the touched point, converted into this rect's local space; nothing
    /// is spawned if the conversion fails.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 localPoint = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_myRectTransform, eventData.position, eventData.pressEventCamera, out localPoint))
        {
            var go = Instantiate(PrefabPool.Instance.CFX);
            var rectTran = go.AddComponent<RectTransform>();
            rectTran.SetParent(transform);
            rectTran.anchoredPosition = localPoint;
        }
    }

    /// <summary>
    /// Must run before IEInit, which indexes into the page list filled here.
    /// </summary>
    public IEnumerator IEInitData()
    {
        _titleAudioClip = Resources.Load("Book/content_title") as AudioClip;
        _pageInfos = ControlCenter.Instance.GetPageInfos();
        MaxIndex = _pageInfos.Count;
        yield return null;
    }

    /// <summary>
    /// Stops this component's coroutines first, including any running Loading or Wait loop and the
    /// page initialisations started through LoadPage, before the holders are rebuilt.
    /// </summary>
    public IEnumerator IEInit()
    {
        StopAllCoroutines();
        CleanHolders();
        CurrentIndex = 0;
        LoadPage(_pageInfos[CurrentIndex], CurrentPage);
        // The cover is loaded into its own holder; page 0 already sits in CurrentPage behind it.
        yield return StartCoroutine(LoadFirstPage());

        _currentState = BookManagerState.Loading;
        FSM();
    }

    public void FSM()
    {
        // StartCoroutine with a string looks up a method by name on this component, so state
        // Loading starts Loading() and state Wait starts Wait().
        StartCoroutine(_currentState.ToString());
    }

    public IEnumerator Loading()
    {
        // At index 0, the presence of a NextPage child tells the two cases apart. Empty means the
        // first pass after IEInit, so page 1 is preloaded. Filled means the reader came back from
        // page 1, so the pages shift right and PreviousPage ends up empty.
        if (CurrentIndex == 0)
        {
            if (NextPage.childCount == 0)
            {
                LoadPage(_pageInfos[CurrentIndex + 1], NextPage);
            }
            else
            {
                _isPrevious = false;
                DestroyPage(NextPage.GetChild(0).gameObject);
                CurrentPage.GetChild(0).SetParent(NextPage, false);
                if (PreviousPage.childCount > 0)
                    PreviousPage.GetChild(0).SetParent(CurrentPage, false);
            }
        } else if (CurrentIndex != 0 && CurrentIndex <= _pageInfos.Count-1){
            // On a forward turn, the old previous page is destroyed, current and next each move
            // one holder left, and the page after the new current is preloaded. When the new
            // current is the final entry (for example index 9 of 10), the closing page goes into
            // NextPage instead.
            if (_isNext)
            {
                _isNext = false;
                if (PreviousPage.childCount > 0)
                    DestroyPage(PreviousPage.GetChild(0).gameObject);
                CurrentPage.GetChild(0).SetParent(PreviousPage, false);
                NextPage.GetChild(0).SetParent(CurrentPage, false);
                if (CurrentIndex < _pageInfos.Count - 1)
                    LoadPage(_pageInfos[CurrentIndex + 1], NextPage);
                else
                {
                    yield return StartCoroutine(LoadLastPage(NextPage));
                }
            }
            else if (_isPrevious)
            {
                // A backward turn mirrors the forward one: the next page is destroyed, pages shift
                // one holder right, and the entry before the new current is preloaded.
                _isPrevious = false;
                if (NextPage.childCount > 0)
                    DestroyPage(NextPage.GetChild(0).gameObject);
                CurrentPage.GetChild(0).SetParent(NextPage, false);
                PreviousPage.GetChild(0).SetParent(CurrentPage, false);
                if (CurrentIndex > 0)
                    LoadPage(_pageInfos[CurrentIndex - 1], PreviousPage);
            }
        } else
        {
            // Reached once CurrentIndex has passed the last entry, that is, on the closing page.
            // Narration is marked as ended, and the holders shift left without preloading
            // anything.
            NarrationManager.Instance.LastState = NarrationManager.Instance.CurrentState;
            NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.End;

            _isNext = false;

            DestroyPage(PreviousPage.GetChild(0).gameObject);
            CurrentPage.GetChild(0).SetParent(PreviousPage, false);
            NextPage.GetChild(0).SetParent(CurrentPage, false);
        }

        // On the closing page GetComponent finds no PageLoader, so CurrentPageLoader becomes null
        // and Wait skips narration there.
        CanTurnPage = false;
        if (CurrentPage.childCount > 0)
        {
            CurrentPageLoader = CurrentPage.GetChild(0).GetComponent<PageLoader>();
        }
        // Turning stays disabled for this quarter second before Wait enables it again.
        yield return new WaitForSeconds(0.25f);
        _currentState = BookManagerState.Wait;
        FSM();
    }

    public IEnumerator Wait()
    {
        ControlCenter.Instance.CurrentPageIndex = CurrentIndex;
        CanTurnPage = true;
        // isFirstCheck limits automatic reading to one pass per page visit. It is cleared only in
        // AutoPlay and ReadForMe, so in other modes the share check runs again every frame.
        bool isFirstCheck = true;
        while (_currentState == BookManagerState.Wait)
        {
            // Narration starts only on pages with items, and IECheckToShare runs first so that a
            // share prompt can hold back reading.
            if (CurrentPageLoader != null && isFirstCheck && CurrentPageLoader.ItemCount > 0)
            {
                yield return StartCoroutine(IECheckToShare());

                if (NarrationManager.Instance.CurrentState == NarrationManager.NarrationState.AutoPlay)
                {
                    // In AutoPlay the book turns itself after reading; the turn coroutine later
                    // sets the state to Loading, which ends this loop.
                    isFirstCheck = false;
                    yield return StartCoroutine(IEReadAll(CurrentPageLoader));
                    if (CurrentIndex < _pageInfos.Count)
                        TurnNextPage();
                }
                else if (NarrationManager.Instance.CurrentState == NarrationManager.NarrationState.ReadForMe)
                {
                    isFirstCheck = false;
                    yield return StartCoroutine(IEReadAll(CurrentPageLoader));
                }
            }
            yield return null;
        }
        // The loop ends once a turn has set the state to Loading, so this call starts Loading for
        // the new page.
        FSM();
    }

    //------------------Book Logic
    private PageLoader LoadPage(PageInfo pageInfo, Transform parent)
    {
        // Builds one page under parent from the Page prefab, using resources looked up by the page
        // key. For example, key "p3" loads sprite "Book/p3_bg", clips "Book/p3_audio_0" onward and
        // texts "Book/p3_text_0" onward.
        var newPage = Instantiate(PrefabPool.Instance.Page);
        var myRectTransform = newPage.GetComponent<RectTransform>();
        newPage.transform.SetParent(parent, false);
        newPage.name = pageInfo.key;
        var layoutElement = newPage.GetComponent<LayoutElement>();
        // Copies the prefab's size into the layout element so the parent's layout keeps the page
        // at that size.
        layoutElement.minWidth = myRectTransform.sizeDelta.x;
        layoutElement.minHeight = myRectTransform.sizeDelta.y;
        var loader = newPage.GetComponent<PageLoader>();

        //---Load background image
        var backgroundImage = Resources.Load<Sprite>("Book/" + pageInfo.key + "_bg");
        loader.BgImage.sprite = backgroundImage;
        loader.BgImage.type = Image.Type.Filled;
        loader.BgImage.fillMethod = Image.FillMethod.Radial180;

        //---Create AASs
        if (HasAudio)
        {
            // ItemCount comes from the page data, while the clip and text lists skip missing
            // resources, so those lists can be shorter than ItemCount.
            loader.ItemCount = pageInfo.aas_items;
            loader.AudioClips = GetAASAudioClips(pageInfo.aas_items, pageInfo.key);
            loader.TextAssets = GetAASTextAssets(pageInfo.aas_items, pageInfo.key);
            // Layout and colour data are parsed only when at least one text asset was found;
            // otherwise those loader fields are left unset.
            if (!Util.IsListNullOrEmpty(loader.TextAssets))
            {
                loader.Positions = GetAASPositions(pageInfo.aas_position);
                loader.Dimensions = GetAASDimensions(pageInfo.aas_dimension);
                loader.FontSize = pageInfo.aas_font_size;
                loader.TextNormalColors = GetAASTextNormalColors(pageInfo.aas_text_normalcolor);
                loader.TextHighlightColors = GetAASTextHighlightColors(pageInfo.aas_text_highlightcolor);
            }
        }

        //---Instantiate AAS
        StartCoroutine(loader.IEInit());
        return loader;
    }

    /// <summary>
    /// Reads items 0 to ItemCount-1 in order, each one finishing before the next starts. IsReading
    /// is checked only between items, so clearing it stops reading after the item in progress.
    /// </summary>
    public IEnumerator IEReadAll(PageLoader loader)
    {
        loader.IsReading = true;
        yield return new WaitForSeconds(Settings.Local.PageRestTimeBeforeReading.Value);
        int count = 0;
        int itemCount = loader.ItemCount;
        while (count < itemCount)
        {
			if (loader.IsReading == false)
			{
				break;
			}
            //---Play using sound or text asset
            yield return StartCoroutine(loader.IERead(count));
            count++;
        }
    }

    /// <summary>
    /// Plays the clip loaded by IEInitData through this object's AudioSource; the cover button on
    /// the first page calls this.
    /// </summary>
    public void ReadTitle()
    {
        GetComponent<AudioSource>().clip = _titleAudioClip;
        GetComponent<AudioSource>().Play();
    }

    public void StopReadingTitle()
    {
        GetComponent<AudioSource>().Stop();
    }

    //------- Manipulate with book
    private bool IsGoodToTurnPage(string _direction)
    {
        // Both directions need CanTurnPage. "next" is refused on the closing page, and "previous"
        // is refused on page 0 and on the closing page; any other direction string passes.
        if (!CanTurnPage)
        {
            return false;
        }
        switch (_direction)
        {
            case "next":
                if (CurrentIndex >= _pageInfos.Count)
                {
                    return false;
                }
                break;
            case "previous":
                if (CurrentIndex >= _pageInfos.Count)
                {
                    return false;
                }
                if (CurrentIndex == 0)
                {
                    return false;
                }
                break;
        }
        // On success the turn is committed here: further turns are blocked until Wait runs again,
        // narration on the current page is stopped and the turn sound plays.
        CanTurnPage = false;
        if (CurrentPageLoader != null)
        {
            CurrentPageLoader.Stop();
        }
        AudioManager.Instance.PlaySound(AudioManager.Instance.TurnPageClip, false);
        return true;
    }

    public void TurnNextPage()
    {
        if (!IsGoodToTurnPage("next"))
            return;


        StartCoroutine(IETurnNextPage());
    }

    private IEnumerator IETurnNextPage()
    {
        // Moving PreviousPage to the first sibling draws it beneath the other holders, since UI
        // siblings render in order.
        PreviousPage.SetAsFirstSibling();

        // The next holder holds either a content page or, just before the end, the LastPage
        // object, which has a LastPageLoader instead of a PageLoader.
        var loader = NextPage.GetChild(0).GetComponent<PageLoader>();
        if (loader != null)
        {
            loader.FadeIn();
        }
        else
        {
            NextPage.GetChild(0).GetComponent<LastPageLoader>().FadeIn();
        }

        yield return StartCoroutine(CurrentPage.GetChild(0).GetComponent<PageLoader>().IETurnLeftToRight());

        // The index and flags change only after the turn animation completes. Setting the state to
        // Loading makes Wait's loop exit and start Loading.
        CurrentIndex++;
        ShowAdsByPageIndex(CurrentIndex, MaxIndex);
        _isNext = true;
        _currentState = BookManagerState.Loading;
    }

    /// <summary>
    /// Attempts an ad only on reaching page 1 or the last index. A stored flag per index, for
    /// example key "ad_by_page_index_1", records a successful show so it is not repeated. A failed
    /// show stores 0 and is retried on the next visit. Returns true if an ad was shown now or
    /// earlier.
    /// </summary>
    public static bool ShowAdsByPageIndex(int currentIndex, int lastPage)
    {
        if (currentIndex == 1 || currentIndex == lastPage)
        {
            string key = "ad_by_page_index_" + currentIndex;

            var isShowed = ExtendedPlayerPrefs.GetInt(key, 0) == 1;
            if (!isShowed)
            {
                isShowed = ServiceManager.IAdsManager.Instance.Show(null, -1, -1);
                ExtendedPlayerPrefs.SetInt(key, isShowed ? 1 : 0);
            }

            Debug.Log("ShowAdsByPageIndex-isShowed:" + isShowed);

            return isShowed;
        }
        return false;
    }

    public void TurnPreviousPage()
    {
        if (!IsGoodToTurnPage("previous"))
            return;
        StartCoroutine(IETurnPreviousPage());
    }

    private IEnumerator IETurnPreviousPage()
    {
        // This mirrors the forward turn: NextPage is drawn beneath the others and the page before
        // the current one fades in.
        NextPage.SetAsFirstSibling();
        PreviousPage.GetChild(0).GetComponent<PageLoader>().FadeIn();
        var loader = CurrentPage.GetChild(0).GetComponent<PageLoader>();
        // A current page without a PageLoader only fades out, without waiting.
        if (loader != null)
        {
            yield return StartCoroutine(loader.IETurnRightToLeft());
        }
        else
        {
            CurrentPage.GetChild(0).GetComponent<LastPageLoader>().FadeOut();
        }
        CurrentIndex--;

        _isPrevious = true;
        _currentState = BookManagerState.Loading;
    }

    public void ReloadCurrentPage()
    {
        // CurrentPageLoader is null on the closing page, so this needs a content page to be
        // current.
        CurrentPageLoader.Restart();
    }

    //------- Holder
    private void CleanHolders()
    {
        if (CurrentPage.childCount > 0)
            DestroyPage(CurrentPage.GetChild(0).gameObject);
        if (NextPage.childCount > 0)
            DestroyPage(NextPage.GetChild(0).gameObject);
        if (PreviousPage.childCount > 0)
            DestroyPage(PreviousPage.GetChild(0).gameObject);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame. The following unload releases resources loaded
    /// through Resources that nothing references any more.
    /// </summary>
    private void DestroyPage(GameObject obj)
    {
        if (obj == null)
            return;
        Destroy(obj);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// On re-entry the existing cover is reactivated instead of rebuilt; that reactivation runs
    /// FirstPageLoader.OnEnable, which refreshes it.
    /// </summary>
    public IEnumerator LoadFirstPage()
    {
        FirstPageHolder.gameObject.SetActive(true);
        if (FirstPageHolder.childCount > 0)
        {
            FirstPageHolder.GetChild(0).gameObject.SetActive(true);
            yield break;
        }
        var firstPage = Instantiate(PrefabPool.Instance.FirstPage);
        firstPage.transform.SetParent(FirstPageHolder, false);
        firstPage.name = "FirstPage";

        var loader = firstPage.GetComponent<FirstPageLoader>();
        yield return StartCoroutine(loader.IEInit());
    }

    /// <summary>
    /// The closing page follows the same reuse rule, and a new one needs no initialisation
    /// coroutine.
    /// </summary>
    public IEnumerator LoadLastPage(Transform parent)
    {
        if (parent.childCount > 0)
        {
            parent.GetChild(0).gameObject.SetActive(true);
            yield break;
        }
        var lastPage = Instantiate(PrefabPool.Instance.LastPage);
        lastPage.transform.SetParent(parent, false);
        lastPage.name = "LastPage";
    }

    private bool IsReadingPercentEnough()
    {
        // For example, index 7 of 10 gives 0.7, which is compared with the share threshold.
        float readPercent = (float)CurrentIndex / MaxIndex;
        if (readPercent >= Settings.ReadingPercentageToShare.Value)
            return true;
        return false;
    }

    /// <summary>
    /// Asks for a share when AppUtil.IsReleased() is true, the reading threshold is met and the
    /// stored share count is zero or less. While it runs, page turning and Wait's narration are
    /// held.
    /// </summary>
    private IEnumerator IECheckToShare()
    {
        if (!AppUtil.IsReleased())
        {
            yield break;
        }

        if (!IsReadingPercentEnough())
            yield break;

        int count = Settings.Local.FBShareCount.Value;
        if (count > 0)
            yield break;

        CanTurnPage = false;

        var popupShare = PopupUtil.LoadPopupShare();


        // Any change to the share count ends this wait; until then the Wait loop stays inside this
        // coroutine.
        while (Settings.Local.FBShareCount.Value == count)
        {
            yield return null;
        }

        Destroy(popupShare.gameObject);

        var popupThank = PopupUtil.LoadPopupThankYouAfterSharing();
        // Waits until the thank-you popup reference compares equal to null before turning is
        // allowed again.
        while (popupThank != null)
        {
            yield return null;
        }
        CanTurnPage = true;
    }

    #region --- AAS

    /// <summary>
    /// Missing indices are skipped, so list positions shift: if "_audio_1" is absent, the clip for
    /// item 2 ends up at position 1.
    /// </summary>
    private List<AudioClip> GetAASAudioClips(int itemCount, string _key)
    {
        List<AudioClip> _list = new List<AudioClip>();
        for (int i = 0; i < itemCount; i++)
        {
            var audio = Resources.Load("Book/" + _key + "_audio_" + i) as AudioClip;
            if (audio != null)
                _list.Add(audio);
        }
        return _list;
    }

    private List<TextAsset> GetAASTextAssets(int _aas_itemNumber, string _key)
    {
        List<TextAsset> _list = new List<TextAsset>();
        for (int i = 0; i < _aas_itemNumber; i++)
        {
            var ta = Resources.Load("Book/" + _key + "_text_" + i) as TextAsset;
            if (ta != null)
                _list.Add(ta);
        }
        return _list;
    }

    private List<Vector2> GetAASPositions(String _string)
    {
        if (string.IsNullOrEmpty(_string))
            return null;
        List<Vector2> _list = new List<Vector2>();
        // Format is "x,y/x,y/..."; e.g. "10,20/30,40" gives (10,20) and (30,40). Numbers use a dot
        // whatever the device's culture.
        string[] stringPositions = _string.Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < stringPositions.Length; i++)
        {
            var stringPos = stringPositions[i].Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            float x = float.Parse(stringPos[0], CultureInfo.InvariantCulture);
            float y = float.Parse(stringPos[1], CultureInfo.InvariantCulture);
            _list.Add(new Vector2(x, y));
        }
        return _list;
    }

    /// <summary>
    /// Uses the same "x,y/x,y" format as positions, with invariant-culture numbers. An empty string
    /// gives null rather than an empty list, and an entry with fewer than two numbers throws.
    /// </summary>
    private List<Vector2> GetAASDimensions(String _string)
    {
        if (string.IsNullOrEmpty(_string))
            return null;
        List<Vector2> _list = new List<Vector2>();
        string[] stringDimensions = _string.Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < stringDimensions.Length; i++)
        {
            var stringDim = stringDimensions[i].Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            float x = float.Parse(stringDim[0], CultureInfo.InvariantCulture);
            float y = float.Parse(stringDim[1], CultureInfo.InvariantCulture);
            _list.Add(new Vector2(x, y));
        }
        return _list;
    }

    /// <summary>
    /// Entries are split on '/' and kept as raw strings. Only the whole input is trimmed, so spaces
    /// around single entries stay.
    /// </summary>
    private List<String> GetAASTextNormalColors(String _string)
    {
        if (string.IsNullOrEmpty(_string))
            return null;
        List<String> _list = new List<String>();
        string[] stringColors = _string.Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < stringColors.Length; i++)
        {
            _list.Add(stringColors[i]);
        }
        return _list;
    }

    private List<String> GetAASTextHighlightColors(String _string)
    {
        if (string.IsNullOrEmpty(_string))
            return null;
        List<String> _list = new List<String>();
        string[] stringColors = _string.Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < stringColors.Length; i++)
        {
            _list.Add(stringColors[i]);
        }
        return _list;
    }

    #endregion AAS

    private static BookManager _instance;

    /// <summary>
    /// Finds the BookManager in the scene on first use and caches it; the result is null if none
    /// exists.
    /// </summary>
    public static BookManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BookManager)) as BookManager;
            }
            return _instance;
        }
    }
}
