// Stand-in for Android Native's AndroidNotificationManager (device stand-in): no device is here, so scheduled local notifications are kept in a list with their ids, which cancelling empties.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    readonly List<LocalNotificationTemplate> scheduled = new List<LocalNotificationTemplate>();
    int lastId;

    public static AndroidNotificationManager instance
    {
        get { return Instance; }
    }

    /// <summary>The notifications waiting to be shown, in the order they were scheduled.</summary>
    public ReadOnlyCollection<LocalNotificationTemplate> ScheduledNotifications
    {
        get { return scheduled.AsReadOnly(); }
    }

    /// <summary>Schedules a notification in the given number of seconds; returns its id.</summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        LocalNotificationTemplate n = new LocalNotificationTemplate(++lastId, title, message, seconds);
        scheduled.Add(n);
        Debug.Log("Notification " + n.Id + " scheduled in " + seconds + " s: " + title);
        return n.Id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs)
    {
        if (scheduled.RemoveAll(n => n.Id == id) > 0)
            Debug.Log("Notification " + id + " cancelled");
    }

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
        Debug.Log("Notifications all cancelled");
    }
}

/// <summary>A scheduled local notification.</summary>
public class LocalNotificationTemplate
{
    public int Id { get; private set; }
    public string Title { get; private set; }
    public string Message { get; private set; }
    public int Seconds { get; private set; }

    public LocalNotificationTemplate(int id, string title, string message, int seconds)
    {
        Id = id;
        Title = title;
        Message = message;
        Seconds = seconds;
    }
}
