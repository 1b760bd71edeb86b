/*
 * Thin static wrapper over promotion functions linked into the iOS player under "__Internal". It
 * initialises with a key, secret, channel and flag, then shows the promotion, fetches the task
 * list, claims an award or commits a task by event id. Each public method calls its native
 * counterpart directly, with no editor check.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class AlvaraPromoUnity
{
	public AlvaraPromoUnity ()
	{
	}

	// Initialization
	[DllImport("__Internal")]
	private static extern void _initWithAppkey(string appkey,string appsecret,string channelID, bool flag);
	
	public static void initWithAppkey(string appkey,string appsecret,string channelID, bool flag)
	{
		_initWithAppkey(appkey,appsecret,channelID,flag);
	}
	
	[DllImport("__Internal")]
	private static extern void _showPushPlatWithShowType();
	
	public static void  showPushPlatWithShowType()
	{
		_showPushPlatWithShowType();
	}
	
	[DllImport("__Internal")]
	private static extern void _getTaskList();
	
	public static void  getTaskList()
	{
		_getTaskList();
	}
	
	
	[DllImport("__Internal")]
	private static extern void _getAward();
	
	public static void  getAward()
	{
		_getAward();
	}
	
	[DllImport("__Internal")]
	private static extern void _commitTaskWithEventID(string eventID);
	
	public static void commitTaskWithEventID(string eventID)
	{
		_commitTaskWithEventID(eventID);
	}

	void Start () {
	}

	void Update () {
	}
}
