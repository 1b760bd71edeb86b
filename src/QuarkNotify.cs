/*
 * Schedules localized Android local notifications through AndroidNotificationManager. The on/off
 * switch is stored in PlayerPrefs under "Notify" and defaults to on. Initial applies the saved
 * switch at startup. Each change of the switch clears all notifications, recreates the fixed ones
 * from Notification.List if enabled, and raises OnReset. Dynamic notifications are looked up by
 * title in Notification.DynamicList, and their ids are kept so they can be cancelled individually.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class QuarkNotify {

    public UnityEvent OnReset = new UnityEvent();
    private Dictionary<string, int> dynamicDict = new Dictionary<string, int>();
    private bool enable = true;

    public void Initial(){
        EnableNotifications (NotifySwitch);
    }

    public bool NotifySwitch{
        get{ return PlayerPrefs.GetInt ("Notify", 1) > 0; }
        set {
            // Acts only on a real change, so setting the current value does not clear and
            // reschedule notifications.
            if (value != (PlayerPrefs.GetInt ("Notify", 1) > 0)) {
                EnableNotifications (value);
                PlayerPrefs.SetInt ("Notify", value ? 1 : 0);
            }
        }
    }

    public void OnNotifyToggle(bool isOn){
        NotifySwitch = isOn;
    }

    private void EnableNotifications(bool val){
        enable = val;

        ClearAllNotifications ();
        CreateDefaultNotifications ();
        OnReset.Invoke ();
    }

    public void CreateDefaultNotifications(){
        if (!enable) {
            return;
        }

        foreach(var item in Notification.List){
            // Fires at midnight today plus Day days and Time seconds; Day 1 with Time 72000 is
            // tomorrow at 20:00. The delay is the remaining whole seconds from now.
            var target = DateTime.Today.AddDays(item.Day).AddSeconds(item.Time);
            var timeSpan = target - DateTime.Now;
            var language = LangManager.GetLanguage ();
            SetNotification ((int)timeSpan.TotalSeconds, Langs.GetLangKeyValue (language, item.Title), Langs.GetLangKeyValue (language, item.Desc));
        }
    }

    public void ClearAllNotifications(){
        AndroidNotificationManager.instance.CancelAllLocalNotifications ();
    }

    private int SetNotification(int delaySecond, string title, string message, bool sound = true, bool vibrate = true, bool light = true){
        return AndroidNotificationManager.instance.ScheduleLocalNotification (title, message, delaySecond);
    }

    private void DebugNotifications(){
        SetNotification (20, "Hello, World", "Ralterel");
        SetNotification (300, "Byebye, World", "Ralterel");
    }

    public void CreateDynamic(string title){
        // Cancels first, so each title has at most one pending notification; it is also cancelled
        // while notifications are disabled.
        CancelDynamic (title);

        if (!enable) {
            return;
        }

        NotificationItem target = null;
        foreach (var item in Notification.DynamicList) {
            if (item.Title == title) {
                target = item;
                break;
            }
        }

        if (target == null) {
            return;
        }

        // Counted from now rather than from midnight: Day 0 with Time 3600 fires an hour later.
        DateTime fireTime = DateTime.Now.AddDays (target.Day).AddSeconds (target.Time);
        var timeSpan = fireTime - DateTime.Now;
        var language = LangManager.GetLanguage ();
        var nid = SetNotification ((int)timeSpan.TotalSeconds, Langs.GetLangKeyValue (language, target.Title), Langs.GetLangKeyValue (language, target.Desc));
        // The returned id is stored so CancelDynamic can cancel this notification by title.
        dynamicDict [title] = nid;
    }

    public void CancelDynamic(string title){
        if (dynamicDict.ContainsKey (title)) {
            var nid = dynamicDict [title];
            AndroidNotificationManager.instance.CancelLocalNotification (nid, true);
            dynamicDict.Remove (title);
        }
    }
}
