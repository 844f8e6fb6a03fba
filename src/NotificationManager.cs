/*
 * Creates notification pop-ups from the "NotificationUI" prefab in Resources as children of a
 * shared panel. SetNotifPanel must be called before Create, or Create throws on the null panel.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Static, so one panel serves every caller.
    /// </summary>
    private static GameObject notificationPanel;

    public static void Create(string title, string desc)
    {
        var prefabObj = Resources.Load("NotificationUI");
        GameObject notifObj = Instantiate(prefabObj, notificationPanel.transform) as GameObject;
        var notifScript = notifObj.GetComponent<Notification>();
        notifScript.SetParams(title, desc);
    }

    public static void SetNotifPanel(GameObject obj)
    {
        notificationPanel = obj;
    }
}
