/*
 * Runs the book's narration mode as a state machine in which each NarrationState has a coroutine
 * of the same name, started by FSM. Each state coroutine waits until CurrentState is changed
 * elsewhere, then calls FSM to start the coroutine for the new state. IEInit loads the book data,
 * enters End and waits until Undecided sets IsInit after initializing the book. OnEnable restarts
 * the machine when the object is enabled again, because Unity stops a behaviour's coroutines when
 * it is disabled.
 */
using UnityEngine;
using System.Collections;

public class NarrationManager : MonoBehaviour
{
    #region State & Variable

    /// <summary>
    /// Member names must match the coroutine method names exactly, because FSM starts coroutines by
    /// _currentState.ToString().
    /// </summary>
    public enum NarrationState
    {
        Undecided = 0,
        ReadMySelf = 1,
        ReadForMe = 2,
        AutoPlay = 3,
        End = 4
    }
    #endregion

    #region Properties
    /// <summary>
    /// Set after IEInit's first FSM call; before that, OnEnable does nothing.
    /// </summary>
    private bool _isStarted;

    private NarrationState _currentState;

    /// <summary>
    /// The mode that End returns to once the current page is no longer the last one; it is set from
    /// outside this class.
    /// </summary>
    private NarrationState _lastState;
    //Instance
    private static NarrationManager _instance;

    public bool IsInit
    {
        get; 
        set;
    }
    #endregion

    void OnEnable()
    {
        if (_isStarted)
        {
            FSM();
            // BookManager's own state machine is restarted only outside Undecided, because
            // Undecided already re-initializes the book.
            if (_currentState != NarrationState.Undecided)
            {
                BookManager.Instance.FSM();
            }
        }
    }

    public IEnumerator IEInit()
    {
        yield return StartCoroutine(BookManager.Instance.IEInitData());

        // Starting in End means the first pass switches to _lastState as soon as the current page
        // is not the last one.
        _currentState = NarrationState.End;
        FSM();
        _isStarted = true;

        //End when IsInit is true
        while (!IsInit)
        {
            yield return null;
        }
        // Reset so that a later IEInit waits for a new Undecided pass.
        IsInit = false;
    }
    #region Get & Set

    public NarrationState CurrentState
    {
        get { return _currentState; }
        set { _currentState = value; }
    }

    public NarrationState LastState
    {
        get { return _lastState; }
        set { _lastState = value; }
    }

    public void FSM()
    {
        Debug.Log("<color='blue'> NarrationManager current state:</color> " + _currentState.ToString());
        StartCoroutine(_currentState.ToString());
    }
    #endregion

    #region IEnumerator FSM

    IEnumerator Undecided()
    {
        yield return StartCoroutine(BookManager.Instance.IEInit());

        BookManager.Instance.CurrentPageLoader.HideSubText();
        OverlayManager.Instance.BackButton.gameObject.SetActive(false);
        IsInit = true;
        bool shouldReadTitle = true;
        // Waits here until another component picks a reading mode; the title is read once, and
        // page turning is blocked again every frame.
        while (_currentState == NarrationState.Undecided)
        {
            if (shouldReadTitle)
            {
                BookManager.Instance.ReadTitle();
                shouldReadTitle = false;
            }

            BookManager.Instance.CanTurnPage = false;
            yield return null;
        }

        OverlayManager.Instance.BackButton.gameObject.SetActive(true);
        BookManager.Instance.CurrentPageLoader.ShowSubText();

        if (BookManager.Instance.FirstPageHolder.childCount > 0)
        {
            // The first child of the first-page holder is hidden when the title stage ends.
            BookManager.Instance.FirstPageHolder.GetChild(0).gameObject.SetActive(false);
        }

        BookManager.Instance.StopReadingTitle();

        BookManager.Instance.CanTurnPage = true;

        FSM();
    }

    IEnumerator ReadMySelf()
    {
        while (_currentState == NarrationState.ReadMySelf)
        {
            yield return null;

        }

        FSM();
    }

    IEnumerator ReadForMe()
    {
        while (_currentState == NarrationState.ReadForMe)
        {
            yield return null;
        }
        FSM();
    }
    IEnumerator AutoPlay()
    {
        while (_currentState == NarrationState.AutoPlay)
        {
            yield return null;
        }
        FSM();
    }

    IEnumerator End()
    {
        while (_currentState == NarrationState.End)
        {
            // Any page other than MaxIndex sends the machine back to the mode used before the end;
            // for example, turning back from the last page resumes ReadForMe.
            if (BookManager.Instance.CurrentIndex != BookManager.Instance.MaxIndex)
            {
                _currentState = _lastState;
            }
            yield return null;
        }
        FSM();
    }
    #endregion

    //Singleton Implementation
    public static NarrationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NarrationManager)) as NarrationManager;
            }
            return _instance;
        }
    }
}
