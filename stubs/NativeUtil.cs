// Stand-in for the native dialog plug-in (not the real plug-in): prints the dialog and takes it as
// the press of its one button, which sends the callback to the named object.
using UnityEngine;

public class NativeUtil
{
    public static void ShowDialog(string title, string message, string button, string callback, string objectName)
    {
        Debug.Log("Dialog: " + title + " | " + message + " | [" + button + "]");
        GameObject.Find(objectName).SendMessage(callback);
    }
}
