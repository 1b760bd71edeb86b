/*
 * A serializable record of two integers and two strings for one notification.
 */
using System;
using UnityEngine;

[Serializable]
public class NotificationItem
{ 
    public int Day;
    public int Time;
    public string Title;
    public string Desc;
}
