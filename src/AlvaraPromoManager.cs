/*
 * Bridges a promotion service on Android. Static methods call static methods on the app's main
 * activity class, and public instance methods receive the results and raise matching static
 * events. Awake stores the newest instance in Instance, and Start then initialises the service
 * with a debug flag taken from Base.Instance.Settings. Each call passes the current activity and
 * the name "AlvaraPromoManager". The callbacks log their argument before raising the event, and
 * several events drop that argument entirely.
 */
using System;
using UnityEngine;

public class AlvaraPromoManager : MonoBehaviour {

	/// <summary>
	/// Set only in Awake, so a later instance overwrites an earlier one and nothing clears it on
	/// destroy.
	/// </summary>
	public static AlvaraPromoManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	// Initialization

	public static event Action OnInitSuccess;
	public static event Action<string> OnInitFail;
	public static event Action<string> OnPreparedFail;
	public static event Action OnPrepared;
	public static event Action OnExposure;
	public static event Action OnClosed;
	public static event Action<string> OnClicked;
	public static event Action<string> OnShowFail;
	public static event Action<string> OnGetRewardsSuccess;
	public static event Action<string> OnGetRewardsFail;
	public static event Action<string> OnGetTaskListSuccess;
	public static event Action<string> OnGetTaskListFail;
	public static event Action OnReportingTasksSuccess;
	public static event Action<string> OnReportingTasksFail;

	// Android Specific

	void Start()
	{
		// UnityPlayer.currentActivity supplies the running Android activity, which every call here
		// passes first. Base.Instance must already exist when Start runs, otherwise reading
		// Settings throws; the flag is sent as the string "1" or "0".
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject javaObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass MainActivity = new AndroidJavaClass("com.example.zplayhtunitydemo.MainActivity");
		MainActivity.CallStatic("AlvaraPormoInit", javaObj, Base.Instance.Settings.Debug ?  "1" : "0", "AlvaraPromoManager");
	}

	/// <summary>
	/// Show, GetRewards, GetTaskList and ReportTasks repeat the same lookup on each call and differ
	/// only in the Java method called. Results come back later through the callbacks below, not as
	/// return values.
	/// </summary>
	public static void Show()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject javaObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass MainActivity = new AndroidJavaClass("com.example.zplayhtunitydemo.MainActivity");
		MainActivity.CallStatic("AlvaraPormoShow", javaObj, "AlvaraPromoManager");
	}

	public static void GetRewards()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject javaObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass MainActivity = new AndroidJavaClass("com.example.zplayhtunitydemo.MainActivity");
		MainActivity.CallStatic("AlvaraPormoGetRewards", javaObj, "AlvaraPromoManager");
	}

	public static void GetTaskList()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject javaObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass MainActivity = new AndroidJavaClass("com.example.zplayhtunitydemo.MainActivity");
		MainActivity.CallStatic("AlvaraPormoGetTaskList", javaObj, "AlvaraPromoManager");
	}

	public static void ReportTasks()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject javaObj = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass MainActivity = new AndroidJavaClass("com.example.zplayhtunitydemo.MainActivity");
		MainActivity.CallStatic("AlvaraPormoReportingTasks", javaObj, "AlvaraPromoManager");
	}

	/// <summary>
	/// The data string is only logged. OnInitSuccess takes no argument, and neither do OnPrepared,
	/// OnExposure, OnClosed or OnReportingTasksSuccess.
	/// </summary>
	public void onInitSuccess(string data)
	{
		Debug.Log("AlvaraPromoManager OnInitSuccess: " + data);
		if (OnInitSuccess != null)
		{
			OnInitSuccess();
		}
	}

	/// <summary>
	/// Failure callbacks forward the error code text unchanged after logging it.
	/// </summary>
	public void onInitFail(string errorcode)
	{
		Debug.Log("AlvaraPromoManager OnInitFail: " + errorcode);
		if (OnInitFail != null)
		{
			OnInitFail(errorcode);
		}
	}

	public void onPreparedFail(string errorcode)
	{
		Debug.Log("AlvaraPromoManager OnPreparedFail: " + errorcode);
		if (OnPreparedFail != null)
		{
			OnPreparedFail(errorcode);
		}
	}

	public void onPrepared(string data)
	{
		Debug.Log("AlvaraPromoManager OnPrepared: " + data);
		if (OnPrepared != null)
		{
			OnPrepared();
		}
	}

	public void onExposure(string data)
	{
		Debug.Log("AlvaraPromoManager OnExposure: " + data);
		if (OnExposure != null)
		{
			OnExposure();
		}
	}

	public void onClosed(string data)
	{
		Debug.Log("AlvaraPromoManager OnClosed: " + data);
		if (OnClosed != null)
		{
			OnClosed();
		}
	}

	/// <summary>
	/// The click code is both logged and forwarded to subscribers.
	/// </summary>
	public void onClicked(string code)
	{
		Debug.Log("AlvaraPromoManager OnClicked: " + code);
		if (OnClicked != null)
		{
			OnClicked(code);
		}
	}

	public void onShowFail(string errorcode)
	{
		Debug.Log("AlvaraPromoManager OnShowFail: " + errorcode);
		if (OnShowFail != null)
		{
			OnShowFail(errorcode);
		}
	}

	/// <summary>
	/// The reward data is passed on as raw text, and parsing it is left to subscribers.
	/// </summary>
	public void onGetRewardsSuccess(string data)
	{
		Debug.Log("AlvaraPromoManager OnGetRewardsSuccess: " + data);
		if (OnGetRewardsSuccess != null)
		{
			OnGetRewardsSuccess(data);
		}
	}

	public void onGetRewardsFail(string data)
	{
		Debug.Log("AlvaraPromoManager OnGetRewardsFail: " + data);
		if (OnGetRewardsFail != null)
		{
			OnGetRewardsFail(data);
		}
	}

	/// <summary>
	/// The task list data also arrives as an unparsed string.
	/// </summary>
	public void onGetTaskListSuccess(string data)
	{
		Debug.Log("AlvaraPromoManager OnGetTaskListSuccess: " + data);
		if (OnGetTaskListSuccess != null)
		{
			OnGetTaskListSuccess(data);
		}
	}

	public void onGetTaskListFail(string data)
	{
		Debug.Log("AlvaraPromoManager OnGetTaskListFail: " + data);
		if (OnGetTaskListFail != null)
		{
			OnGetTaskListFail(data);
		}
	}
	
	/// <summary>
	/// Success here raises a parameterless event, so the returned data is visible only in the log.
	/// </summary>
	public void onReportingTasksSuccess(string data)
	{
		Debug.Log("AlvaraPromoManager OnReportingTasksSuccess: " + data);
		if (OnReportingTasksSuccess != null)
		{
			OnReportingTasksSuccess();
		}
	}

	/// <summary>
	/// A failure, unlike a success, passes its data to subscribers.
	/// </summary>
	public void onReportingTasksFail(string data)
	{
		Debug.Log("AlvaraPromoManager OnReportingTasksFail: " + data);
		if (OnReportingTasksFail != null)
		{
			OnReportingTasksFail(data);
		}
	}
}
