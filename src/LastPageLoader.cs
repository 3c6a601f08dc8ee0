/*
 * Drives the book's closing page, which holds replay, sharing, an optional email form and up to
 * two cross-promotion buttons beside a main store button. IeLoadData fetches promotion entries
 * from the PromoSettings endpoint and filters them. It caches the result as JSON in
 * ExtendedPlayerPrefs together with the time of the fetch. GetPromoData draws two random entries
 * from that cache, InitPromo assigns them to the side buttons, and IELoadPromoButton downloads
 * each icon before showing its button. The cache is refreshed whenever the app regains focus and
 * it is empty or older than the sync interval. Replay hands control to NarrationManager, and share
 * hands control to FBController.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LastPageLoader : MonoBehaviour
{
    /// <summary>
    /// Canvas Group
    /// </summary>
    public CanvasGroup CanvasGroup;
    public Transform Top;
    public Button PromoLeft;
    public Button PromoMain;
    public Button PromoRight;
    public Transform Bot;
    public Transform EmailPanel;
    public InputField Email;
    public Button EmailSubmitButton;
    public Button ShareButton;
    public Button ReplayButton;
    public Text EmailPlaceholderText;
    public Text ShareButtonText;
    public Text ReplayButtonText;
    /// <summary>
    /// True while IeLoadData runs; a second start exits at once instead of sending another request.
    /// </summary>
    private bool ieLoadDataProcessing = false;
    /// <summary>
    /// Promo names longer than this many characters are cut to this length and get "..." appended.
    /// </summary>
    private int _maxNameLength = 30;

    void Awake()
    {
        // Both side buttons stay hidden until IELoadPromoButton has downloaded their icons, and
        // the email panel is revealed only in released builds.
        PromoLeft.gameObject.SetActive(false);
        PromoRight.gameObject.SetActive(false);
        EmailPanel.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(InitPromo());

        if (AppUtil.IsReleased())
        {
            EmailPanel.gameObject.SetActive(true);

            // A saved email is shown as the placeholder, otherwise the localized prompt; this
            // needs LanguageManager to have loaded SelectedLanguageData.
            if (!string.IsNullOrEmpty(UserData.Email.Value))
            {
                EmailPlaceholderText.text = UserData.Email.Value;
            }
            else
            {
                EmailPlaceholderText.text = LanguageManager.Instance.SelectedLanguageData.AskEmail;
            }
            
            EmailSubmitButton.onClick.AddListener(() =>
            {
                this.SaveEmail();
            });
        }
        
        ReplayButton.onClick.AddListener(() =>
        {
            // Leaving End ends NarrationManager's End loop, whose FSM call then starts Undecided,
            // which re-inits the book and reads the title again.
            NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.Undecided;
        });
        ReplayButtonText.text = LanguageManager.Instance.SelectedLanguageData.Replay;

        ShareButton.onClick.AddListener(() =>
        {
            this.ShareFB();
        });
        ShareButtonText.text = LanguageManager.Instance.SelectedLanguageData.Share;
    }

    public void FadeIn()
    {
        // Only alpha changes here; the group's interactable and raycast settings are left as they
        // are.
        this.CanvasGroup.alpha = 1f;

        StartCoroutine(IEPlaySound());
    }

    public void FadeOut()
    {
        this.CanvasGroup.alpha = 0f;
    }

    private void SaveEmail()
    {
        // Empty input is ignored, so neither the stored email nor the thank-you popup changes.
        if (string.IsNullOrEmpty(Email.text))
            return;

        UserData.Email.Value = Email.text;

        PopupUtil.LoadPopupMessage(LanguageManager.Instance.SelectedLanguageData.MessageThankForSubscription);
    }

    private void ShareFB()
    {
        StartCoroutine(IEShareFB());
    }
    private IEnumerator IEShareFB()
    {
        // The share count is sampled before sharing; the thank-you popup appears only if the count
        // has grown by the time the callback arrives.
        int count = Settings.Local.FBShareCount.Value;

        FBController.Instance.ShareUrl(LorrevikUtil.GetFBSharingUrl(ControlCenter.Instance.CurrentBook.uuid), true);

        // Polls every frame until FBController reports its callback; the coroutine keeps waiting
        // for as long as the flag stays false.
        while (!FBController.Instance.IsCallBackReceived)
        {
            yield return null;
        }

        if (Settings.Local.FBShareCount.Value > count)
        {
            PopupUtil.LoadPopupThankYouAfterSharing();
        }
    }
    
    private IEnumerator IEPlaySound()
    {
        // The last-page sound starts one second after FadeIn.
        yield return new WaitForSeconds(1);
        AudioManager.Instance.PlaySound(AudioManager.Instance.LastPage, false);
    }
    IEnumerator InitPromo()
    {
        // With an empty cache InitPromo waits for an immediate fetch; if a fetch is already
        // running IeLoadData exits at once and the cache may still be empty below.
        if (promoData.Equals(string.Empty))
        {
            yield return StartCoroutine(IeLoadData(0f));
        }
        
        ArrayList promoPackage = GetPromoData();
        if (promoPackage.Count > 0)
        {
            int count = 0;
            // The first entry goes to the left button and each later one to the right;
            // GetPromoData returns at most two entries, so the right button gets at most one.
            foreach (Hashtable item in promoPackage)
            {
                // Each entry is a Hashtable decoded from the cached JSON, and these three keys are
                // read from it as strings.
                string iconUrl = item["IconUrl"].ToString();
                string promoUrl = item["AndroidPromoUrl"].ToString();
                string name = item["Name"].ToString();
                if (count == 0)
                {
                    StartCoroutine(IELoadPromoButton(PromoLeft, iconUrl, promoUrl, name));
                }
                else
                {
                    StartCoroutine(IELoadPromoButton(PromoRight, iconUrl, promoUrl, name));
                }
                count++;
            }
        }


        string url = string.Empty;

        // The main button opens the Android store URL on Android and the iOS URL elsewhere; the
        // choice is captured once when InitPromo runs.
        if (Application.platform == RuntimePlatform.Android)
        {
            url = Settings.AndroidUrl.Value;
        }
        else
        {
            url = Settings.IOSUrl.Value;
        }

        PromoMain.onClick.AddListener(() =>
            {
                Application.OpenURL(url);
            }
        );

        yield return null;
    }

    IEnumerator IELoadPromoButton(Button button, string iconUrl, string promoUrl, string name)
    {
        WWW www = new WWW(iconUrl);
        yield return www;

        // The button is shown only after a successful download that produced a texture; on error
        // the error is logged and the button stays hidden.
        if (www.error == null && www.texture != null)
        {
            // Child 0 of the button holds the icon Image, and that child's first child holds the
            // name Text.
            button.transform.GetChild(0).GetComponent<Image>().sprite = Util.ConvertTextureToSprite(www.texture);
            // For example, a 40-character name becomes its first 30 characters followed by "...".
            if (name.Length > _maxNameLength)
            {
                name = name.Substring(0, _maxNameLength) + "...";
            }
            button.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = name;

            button.onClick.AddListener(() =>
                {
                    Application.OpenURL(promoUrl);
                }
            );

            button.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    /// <summary>
    /// store the list promote package
    /// </summary>
    private string promoData
    {
        // Holds the JSON array of filtered promo entries; an empty string means nothing has been
        // fetched yet.
        get
        {
            string key = "_key_app_promote_data";
            return ExtendedPlayerPrefs.GetString(key, string.Empty);
        }
        set
        {
            string key = "_key_app_promote_data";
            ExtendedPlayerPrefs.SetString(key, value);
        }
    }

 
    /// <summary>
    /// last time to load data
    /// </summary>
    private int loadPromoDataLastTime
    {
        // Time of the last successful fetch in Util.GetCurrentSecondTime units; 0 if nothing has
        // been fetched.
        get
        {
            string key = "key_loadAppPromoDataLastTime";
            return ExtendedPlayerPrefs.GetInt(key, 0);
        }
        set
        {
            string key = "key_loadAppPromoDataLastTime";
            ExtendedPlayerPrefs.SetInt(key, value);
        }
    }
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            // Regaining focus triggers a refresh check, so returning to the app can update the
            // cache.
            LoadPromoData();
        }
    }

    public ArrayList GetPromoData()
    {
        // Draws up to two distinct entries at random; the list is empty when the cache is empty or
        // fails to decode, and shorter when fewer entries are cached.
        ArrayList randomLst = new ArrayList();

        if (!promoData.Equals(string.Empty))
        {
            bool isDecoded = true;
            ArrayList arrayListData = (ArrayList) JSON.JsonDecode(promoData, ref isDecoded);

            if (isDecoded)
            {
                int count = 2;

                for (int index = 0; index < count; index++)
                {
                    int totalPackage = arrayListData.Count;

                    if (totalPackage > 0)
                    {
                        totalPackage = totalPackage + 10;
                        // The integer overload of Range excludes its maximum, so after the shift
                        // below the index lies in 0..n-1. For example, 3 entries give Range(10,
                        // 13), which yields 10 to 12 and then 0 to 2.
                        int randomIndex = UnityEngine.Random.Range(10, totalPackage);

                        randomIndex = randomIndex - 10;

                        randomLst.Add(arrayListData[randomIndex]);

                        // Removing the picked entry stops the second draw from repeating it.
                        arrayListData.RemoveAt(randomIndex);
                    }
                }
            }

            
        }
        return randomLst;

    }
    private void LoadPromoData()
    {
        // A reload is due when the cache is empty or the interval has passed. For example, with an
        // interval of 3600, a last fetch at 1000 and a current time of 5000, the gap is 4000,
        // which is more than 3600, so a reload runs.
        bool isReloadDue = promoData.Equals(string.Empty) || (Util.GetCurrentSecondTime() - loadPromoDataLastTime) > CrossPromoPopup.CrossPromoSettings.SyncPromoteDataInterval.Value;

        if (isReloadDue)
        {
            // Started by name with a zero delay.
            StartCoroutine("IeLoadData", 0);
        }
    }

    IEnumerator IeLoadData(float delayTime)
    {
        print("IeLoadData");  
        if (this.ieLoadDataProcessing)
            yield break;

        this.ieLoadDataProcessing = true;

        yield return new WaitForSeconds(delayTime);

        // Requests classes/PromoSettings from ServiceManager.API.ParseUrl, sending its headers.
        WWW www = new WWW(ServiceManager.API.ParseUrl + "classes/PromoSettings/", null, ServiceManager.API.ParseHeaders);
        yield return www;

        // On a network error neither the cache nor the timestamp changes, so the next focus check
        // tries again.
        if (www.error == null)
        {
            bool isDecoded = false;
            Hashtable hashData = (Hashtable) JSON.JsonDecode(www.text, ref isDecoded);

            // Only a decoded object that holds a "results" list can update the cache.
            if (isDecoded && hashData.ContainsKey("results"))
            {
                ArrayList lstData = (ArrayList) hashData["results"];
                print("lstData-count:"+lstData.Count);
                if (lstData != null && lstData.Count > 0)
                {
                    string identify = Util.GetPackageName();

                    Debug.Log("identify:"+identify);

                    Debug.Log("---------lstData:"+JSON.JsonEncode(lstData));

                    // Walks backwards so that RemoveAt shifts only entries that have already been
                    // checked.
                    for (int index = lstData.Count - 1; index >= 0; index--)
                    {
                        Hashtable item = (Hashtable) lstData[index];

                        string packageName = (string) item["PackageName"];

                        string promoUrl = (string) item["AndroidPromoUrl"];

                        // Drops entries that lack a promo URL or package name, the app's own
                        // package, and entries whose Active value is false; entries without an
                        // Active key are kept.
                        if (promoUrl == null || promoUrl.Trim().Equals(string.Empty) || packageName == null || packageName.Trim().Equals(string.Empty))
                        {
                            lstData.RemoveAt(index);
                        }
                        else if (packageName.Trim().Equals(identify))
                        {
                            lstData.RemoveAt(index);
                        }
                        else if(item.ContainsKey("Active"))
                        {
                            bool isActive = (bool) item["Active"];

                            if (isActive == false)
                            {
                                lstData.RemoveAt(index);
                            }
                        }

                    }

                    // The encoded list is stored even if filtering left it empty, and the
                    // timestamp is updated along with it.
                    promoData = JSON.JsonEncode(lstData);
                    loadPromoDataLastTime = Util.GetCurrentSecondTime();
                }
            }
        }

        // Cleared after both successful and failed requests, so later calls can fetch again.
        this.ieLoadDataProcessing = false;
        print("End IeLoadData");
        yield return 0;
    }
}
