/*
 * Represents one screen on the ScreenStackManager stack. Launch and Finish ask the manager to push
 * or pop the screen. The manager then calls OnLaunch, OnFinish, OnSetFocus and OnLoseFocus, and
 * each of these fires its event only when its flag actually changes.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sample: Render UI in the Canvas which manage by ScreenStackManager
/// </summary>
[DisallowMultipleComponent]
public class ScreenBehaviour : MonoBehaviour {
	#region Private
	[SerializeField, ReadOnly]
	private bool isLaunch;
	[SerializeField, ReadOnly]
	private bool inFocus;
	#endregion
	#region Properties
	public bool IsLaunch {
		get {
			return isLaunch;
		}
		private set {
			isLaunch = value;
		}
	}
	public bool InFocus {
		get {
			return inFocus;
		}
		private set {
			inFocus = value;
		}
	}
	#endregion

	#region Setting
	public bool AutoLaunchInAwake;
	public bool ExecuteLoseFocusInFinish;
	public bool AllowEscapeKey = true;
	public bool AllowFinish = true;
	public UnityEvent OnLaunchEvent = new UnityEvent();
	public UnityEvent OnFinishEvent = new UnityEvent();
	public UnityEvent OnSetFocusEvent = new UnityEvent();
	public UnityEvent OnLoseFocusEvent = new UnityEvent();
	public UnityEvent OnEscapeKeyEvent = new UnityEvent();
	#endregion

	#region Unity Event
	void Awake() {
		// Launching in Awake needs ScreenStackManager.Instance to be assigned already, which
		// depends on the manager's Awake running first.
		if(AutoLaunchInAwake) {
			Launch();
		}
	}
	#endregion
	public void Launch() {
		ScreenStackManager.Instance.PushScreen(this);
	}

	public void Finish() {
		// With AllowFinish false, Finish does nothing, so the manager's escape handling cannot pop
		// this screen either.
		if(AllowFinish) {
			ScreenStackManager.Instance.PopScreen(this);
		}
	}

	public void OnEscapeKey() {
		OnEscapeKeyEvent.Invoke();
	}

	public void OnLaunch() {
		// A second push of a launched screen does not fire OnLaunchEvent again.
		if(!IsLaunch) {
			IsLaunch = true;
			OnLaunchEvent.Invoke();
		}
	}

	public void OnFinish() {
		if(IsLaunch) {
			IsLaunch = false;
			OnFinishEvent.Invoke();
		}
	}

	public void OnSetFocus() {
		if(!InFocus) {
			InFocus = true;
			OnSetFocusEvent.Invoke();
		}
	}

	public void OnLoseFocus() {
		if(InFocus) {
			InFocus = false;
			OnLoseFocusEvent.Invoke();
		}
	}
}
