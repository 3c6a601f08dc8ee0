/*
 * Runs the top-level app flow as a coroutine state machine over Initiator, Book and Games. FSM
 * starts the coroutine whose method name matches the current state. Each state shows its panel and
 * fades the black mask in, does its work, and waits until the state changes or a restart is
 * requested. It then fades out, clears its panel and calls FSM again to start whichever state is
 * now current. ChangeState pushes onto a history that BackToPreviousState and the Escape key pop.
 * The class also loads book and page data from Resources text assets and picks a store link for
 * the platform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControlCenter : MonoBehaviour
{
    public enum ControlCenterState
    {
        Initiator = 0,
        Book,
        Games
    }

    public Camera MyCamera;
    public Canvas MainCanvas;
    public Transform StatesHolder;
    public Transform InitiatorHolder;
    public Transform BookHolder;

    /// <summary>
    /// Set during Initiator. It is null when the book_info asset is missing or empty.
    /// </summary>
    public BookInfo CurrentBook { private set; get; }
    public int CurrentPageIndex { set; get; }

    private ControlCenterState _currentState;
    private ControlCenterState _lastState;
    /// <summary>
    /// A stack of earlier states: ChangeState pushes onto it and BackToPreviousState pops its last
    /// entry.
    /// </summary>
    private List<ControlCenterState> _previousStates = new List<ControlCenterState>();
    /// <summary>
    /// Consumed by the wait loop in Book or Games. Because _currentState is unchanged, that state
    /// exits and FSM enters it again.
    /// </summary>
    private bool _isSMReloaded = false;
    private static ControlCenter _instance = null;

    void Awake()
    {
        Input.multiTouchEnabled = false;

        // Every state panel starts inactive, and each state coroutine activates its own holder.
        foreach (Transform child in StatesHolder) {
            child.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        _currentState = ControlCenterState.Initiator;
        FSM();
        CheckAppDeprecated();
    }

    void Update()
    {
        // Back or Escape first pops the state history. With an empty history it quits from the
        // book's cover (narration Undecided), otherwise it returns narration to Undecided.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (_previousStates.Count > 0) {
                // Example: after ChangeState(Games) from Book the history is [Book]. Escape makes
                // Book current and empties the history; the Games loop sees the change, exits, and
                // FSM starts Book.
                BackToPreviousState();
            } else {
                if (NarrationManager.Instance.CurrentState == NarrationManager.NarrationState.Undecided) {
                    Application.Quit();
                } else {
                    NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.Undecided;
                }
            }
        }
    }

    public ControlCenterState CurrentState {
        get {
            return _currentState;
        }
    }

    public static ControlCenter Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(ControlCenter)) as ControlCenter;
            }
            return _instance;
        }
    }

    public void FSM()
    {
        Debug.Log("<color='yellow'>Control Center state " + _currentState + "</color>");
        // Starting a coroutine by string requires the method names to match the enum names
        // exactly. Renaming either one breaks the dispatch.
        StartCoroutine(_currentState.ToString ());
    }

    /// <summary>
    /// Only the field changes here. The running state's loop sees the new value on its next frame,
    /// exits and calls FSM, so FSM must not be called here as well.
    /// </summary>
    public void ChangeState(ControlCenterState state)
    {
        _previousStates.Add(_currentState);
        _currentState = state;
    }

    public void BackToPreviousState()
    {
        _lastState = _currentState;
        // Needs a non-empty history: with an empty list the index is -1 and the indexer throws
        // ArgumentOutOfRangeException.
        _currentState = _previousStates[_previousStates.Count - 1];
        _previousStates.RemoveAt(_previousStates.Count - 1);
    }

    public void RestartState()
    {
        Debug.Log("RestartState");
        // The state is left unchanged, so the current coroutine breaks out of its loop, exits, and
        // FSM starts the same state again.
        _isSMReloaded = true;
    }

    public IEnumerator IEExitState(Transform _panel = null)
    {
        // The screen is faded to black first, so the panel is cleared behind the mask.
        yield return StartCoroutine(OverlayManager.Instance.IEFadeOut());
        if (_panel != null) {
            yield return StartCoroutine(IECleanPanel(_panel));
            _panel.gameObject.SetActive(false);
        }
    }

    public IEnumerator IEEnterState()
    {
        yield return StartCoroutine(OverlayManager.Instance.IEFadeIn());
    }

    IEnumerator IECleanPanel(Transform _panel)
    {
        if (_panel != null) {
            foreach (Transform child in _panel) {
                Destroy(child.gameObject);
            }
        }
        // Destroy takes effect only at the end of the frame, so the child count drops later.
        // Waiting for it to reach zero lets UnloadUnusedAssets free what those children used.
        while (_panel.childCount > 0) {
            yield return null;
        }
        Resources.UnloadUnusedAssets();
    }

    /////////////////////
    /// FSM
    /////////////////////
    IEnumerator Initiator()
    {
        // Enter state
        InitiatorHolder.gameObject.SetActive(true);
        yield return StartCoroutine(IEEnterState());
        
        // Init
        CurrentBook = GetBookInfo();
        FBController.Instance.Init();
        yield return StartCoroutine(LanguageManager.Instance.IEInit());

        // Exit state
        yield return StartCoroutine(IEExitState(InitiatorHolder));

        // Change state
        _currentState = ControlCenterState.Book;
        // The state is set directly instead of through ChangeState, so Initiator never enters the
        // history and Back cannot return to it.
        FSM();
    }

    IEnumerator Book()
    {
        // Enter state
        BookHolder.gameObject.SetActive(true);
        OverlayManager.Instance.Menu.gameObject.SetActive(true);
        OverlayManager.Instance.SettingsButton.gameObject.SetActive(true);

        // Games adds its own listener to the same button, so the old listeners are removed first;
        // otherwise both would fire.
        OverlayManager.Instance.BackButton.onClick.RemoveAllListeners();
        OverlayManager.Instance.BackButton.onClick.AddListener(() =>
        {
            NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.Undecided;
        });

        // Bring Out
        yield return StartCoroutine(IEEnterState());
        
        // Page Guide
        if (!Settings.Local.IsPageGuided.Value) {
            // Runs only on first use. The loop waits until the guide's button destroys the guide
            // and sets IsPageGuided; the null check relies on Unity treating a destroyed object as
            // null.
            OverlayManager.Instance.MyGuideLoader.gameObject.SetActive(true);
            OverlayManager.Instance.MyGuideLoader.Init();
            while (OverlayManager.Instance.MyGuideLoader != null) yield return null;
        } else {
            if (OverlayManager.Instance.MyGuideLoader != null) {
                // Once the guide has been seen it is destroyed, so later entries into Book find
                // null and skip this.
                Destroy(OverlayManager.Instance.MyGuideLoader.gameObject);
            }
        }

        // Init
        var bookObj = Instantiate(PrefabPool.Instance.Book);
        bookObj.transform.SetParent(BookHolder, false);
        
        NarrationManager narrationManager = bookObj.GetComponent<NarrationManager>();
        yield return StartCoroutine(narrationManager.IEInit());

        // The loop ends when another state is chosen or a restart is requested. In both cases the
        // exit steps and FSM below run.
        while (_currentState == ControlCenterState.Book) {
            if (_isSMReloaded) {
                _isSMReloaded = false;
                break;
            }
            yield return null;
        }

        // Clearing BookHolder destroys this book instance, so the next entry into Book creates a
        // fresh one.
        OverlayManager.Instance.Menu.gameObject.SetActive(false);

        // Exit state
        yield return StartCoroutine(IEExitState(BookHolder));

        // FSM
        FSM();
    }

    IEnumerator Games()
    {
        // Switch to 2D scene
        MainCanvas.gameObject.SetActive(false);
        // The scene is loaded additively, so this object and its state machine stay alive. The
        // yield waits until loading has finished.
        yield return Application.LoadLevelAdditiveAsync("SwapPieces");

        var gameObj = GameObject.Find("SwapPieces");
        // The mini-game's canvas renders through this camera and its own camera is turned off, so
        // a single camera draws the frame.
        gameObj.transform.Find("Canvas").gameObject.GetComponent<Canvas>().worldCamera = MyCamera;
        gameObj.transform.Find("Camera").gameObject.SetActive(false);

        // Enter state
        OverlayManager.Instance.Menu.gameObject.SetActive(true);
        OverlayManager.Instance.BackButton.gameObject.SetActive(true);
        OverlayManager.Instance.BackButton.onClick.RemoveAllListeners();
        // Back pops the history, and the wait loop below then sees a different state.
        OverlayManager.Instance.BackButton.onClick.AddListener(() => {
            BackToPreviousState();
        });
        yield return StartCoroutine(IEEnterState());

        while (_currentState == ControlCenterState.Games) {
            if (_isSMReloaded) {
                _isSMReloaded = false;
                break;
            }
            yield return null;
        }

        OverlayManager.Instance.Menu.gameObject.SetActive(false);
        OverlayManager.Instance.BackButton.gameObject.SetActive(false);

        // Switch to 3D scene
        MainCanvas.gameObject.SetActive(true);

        // Exit state
        yield return StartCoroutine(IEExitState());
        // Without a panel IEExitState only fades, so the root object of the additive scene is
        // destroyed here instead.
        Destroy(gameObj);

        // FSM
        FSM();
    }

    //////////////////////////
    /// DATA
    //////////////////////////
    public BookInfo GetBookInfo()
    {
        // The path is relative to a Resources folder and leaves out the file extension.
        TextAsset t = Resources.Load("Book/book_info") as TextAsset;
        string infoRawData = string.Empty;
        if (t != null) {
            infoRawData = t.text;
        }
        // Returns null both when the asset is missing and when its text is empty.
        if (!string.IsNullOrEmpty(infoRawData)) {
            return LorrevikUtil.GetBookInfoFromRawData(infoRawData);
        } else {
            return null;
        }
    }

    public List<PageInfo> GetPageInfos()
    {
        TextAsset t = Resources.Load("Book/info") as TextAsset;
        string infoRawData = string.Empty;
        if (t != null) {
            infoRawData = t.text;
        }
        if (!string.IsNullOrEmpty(infoRawData)) {
            return LorrevikUtil.GetPageInfoFromRawData(infoRawData);
        } else {
            return null;
        }
    }

    public string GetMoreBooksUrl()
    {
        string url = string.Empty;
        // Any platform other than Android or iPhone, the editor included, falls back to the public
        // domain setting.
        if (Application.platform == RuntimePlatform.Android) {
            url = Settings.AndroidUrl.Value;
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            url = Settings.IOSUrl.Value;
        } else {
            url = ServiceManager.BaseSettings.PublicDomain.Value;
        }
        return url;
    }

    //////////////////////////
    /// Generic handling UI
    //////////////////////////
    void CheckAppDeprecated()
    {
        if (Settings.AppDeprecated.Value) {
            string title = "Warring";
            string msg = Settings.AppDeprecatedMessage.Value;
            // The callback is passed by method name together with this object's name, so
            // AppDeprecatedCallback has to keep that exact name.
            NativeUtil.ShowDialog(title, msg, "OK", "AppDeprecatedCallback", this.name);
        }
    }

    void AppDeprecatedCallback()
    {
        string url = Settings.AppDeprecatedUrl.Value;
        // The URL is opened only when it is set and not empty.
        if (url != null && !url.Equals(string.Empty)) {
            Application.OpenURL(url);
        }
    }
}
