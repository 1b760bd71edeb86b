using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local notifications: List is scheduled by day and time, DynamicList holds the one-off reminders by title.
/// </summary>
public class SerializableNotificationList : ScriptableObject
{
	public List<NotificationItem> List = new List<NotificationItem>();
	public List<NotificationItem> DynamicList = new List<NotificationItem>();
}
