// Stand-in for the iTween animation package (not the real package): ValueTo, a per-frame value
// tween that sends its value to "onupdate" on "onupdatetarget" and ends exactly on "to".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.IEValueTo(args));
    }

    IEnumerator IEValueTo(Hashtable args)
    {
        float from = Convert.ToSingle(args["from"]);
        float to = Convert.ToSingle(args["to"]);
        float time = Convert.ToSingle(args["time"]);
        var receiver = (GameObject)args["onupdatetarget"];
        string method = (string)args["onupdate"];
        for (float elapsed = Time.deltaTime; elapsed < time; elapsed += Time.deltaTime)
        {
            receiver.SendMessage(method, Mathf.Lerp(from, to, elapsed / time));
            yield return null;
        }
        receiver.SendMessage(method, to);
        Destroy(this);
    }
}
