/*
 * Read copies both lists of the given asset into new static lists; List and DynamicList stay null
 * until Read is first called.
 */
using System.Collections.Generic;

/// <summary>
/// Static notification table read from Settings.
/// </summary>
public class Notification
{
	public static List<NotificationItem> List;
	public static List<NotificationItem> DynamicList;

	public static void Read(SerializableNotificationList notificationList)
	{
		List = new List<NotificationItem>(notificationList.List);
		DynamicList = new List<NotificationItem>(notificationList.DynamicList);
	}
}
