// Stand-in for the Facebook SDK controller (not the real SDK): a share is reported done at once.
using UnityEngine;

public class FBController
{
    private static FBController _instance;

    public static FBController Instance
    {
        get
        {
            if (_instance == null) _instance = new FBController();
            return _instance;
        }
    }

    public bool IsCallBackReceived { get; private set; }

    public void Init()
    {
        Debug.Log("Facebook ready");
    }

    public void ShareUrl(string url, bool isFeed)
    {
        IsCallBackReceived = false;
        Debug.Log("Facebook share: " + url);
        Settings.Local.FBShareCount.Value = (int)Settings.Local.FBShareCount.Value + 1;
        IsCallBackReceived = true;
    }
}
