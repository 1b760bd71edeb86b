/*
 * Keeps an ordered list of screens whose last entry is the focused top. PushScreen moves a screen
 * to the top and takes focus from the previous top. PopScreen removes a screen from any position
 * and gives focus to whatever is then on top. Update sends Escape presses to the top screen, and
 * destroyed entries are dropped when the top is read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sample: Manage the render sequence for the UI in Canvas.
/// </summary>
[DisallowMultipleComponent]
public class ScreenStackManager : MonoBehaviour {
	#region Private
	private static ScreenStackManager instance;
	[SerializeField]
	[ReadOnly]
	private List<ScreenBehaviour> screenStack = new List<ScreenBehaviour>();
	#endregion

	#region Setting
	public static bool EnableEscapeKey = true;
	public UnityEvent OnEscapeKeyEvent = new UnityEvent();
	public UnityEvent OnFocusShiftEvent = new UnityEvent();	// Trigger when focus change from screen1 to screen2
	#endregion

	#region Properties
	public int ScreenStackCount {
		get {
			return screenStack.Count;
		}
	}
	public static ScreenStackManager Instance {
		get {
			return instance;
		}
	}
	#endregion

	#region Unity Event
	void Awake() {
		// The last manager to wake becomes Instance.
		instance = this;
	}

	void Update() {
		if(EnableEscapeKey && Input.GetKeyUp(KeyCode.Escape)) {
			OnEscapeKeyEvent.Invoke();
			ScreenBehaviour screen = GetTopScreen();
			// The manager-wide escape event fires even when there is no top screen or the top
			// screen refuses escape.
			if(screen != null && screen.AllowEscapeKey) {
				screen.OnEscapeKey();
				screen.Finish();
			}
		}
	}
	#endregion

	public void Reset() {
		screenStack.Clear();
		OnEscapeKeyEvent.RemoveAllListeners();
		OnFocusShiftEvent.RemoveAllListeners();
	}

	public void PushScreen(ScreenBehaviour screen) {
		if(screen == null) {
			return;
		}
		ScreenBehaviour currentTopScreen = GetTopScreen();
		if(currentTopScreen == screen) {
			return;
		}

		if(currentTopScreen != null) {
			currentTopScreen.OnLoseFocus();
		}

		// A screen already deeper in the stack is removed first so it appears only once; pushing B
		// onto [A, B, C] gives [A, C, B].
		int index = GetScreenIndex(screen);
		if(index >= 0) {
			screenStack.RemoveAt(index);
		}

		screenStack.Add(screen);
		screen.OnLaunch();
		screen.OnSetFocus();
		OnFocusShiftEvent.Invoke();
	}

	public void PopScreen(ScreenBehaviour screen) {
		if(screen == null) {
			return;
		}
		int index = GetScreenIndex(screen);
		if(index >= 0) {
			// Focus-shift fires only when the removed screen was the top; removing A from [A, B]
			// leaves B focused and fires nothing.
			bool wasOnTop = index == screenStack.Count - 1;

			ScreenBehaviour poppedScreen = screenStack[index];
			if(poppedScreen.ExecuteLoseFocusInFinish) {
				poppedScreen.OnLoseFocus();
			}
			screenStack.RemoveAt(index);
			poppedScreen.OnFinish();

			ScreenBehaviour currentTopScreen = GetTopScreen();
			if(currentTopScreen != null) {
				currentTopScreen.OnSetFocus();
			}

			if(wasOnTop) {
				OnFocusShiftEvent.Invoke();
			}
		}
	}

	public ScreenBehaviour GetTopScreen() {
		while(screenStack.Count > 0) {
			ScreenBehaviour screen = screenStack[screenStack.Count - 1];

			// Destroyed Unity objects compare equal to null, so they are removed here until a live
			// screen is found or the list is empty.
			if(screen != null) {
				return screen;
			} else {
				screenStack.RemoveAt(screenStack.Count - 1);
			}
		}
		return null;
	}

	private int GetScreenIndex(ScreenBehaviour screen) {
		if(screen == null) {
			return -1;
		}
		return screenStack.IndexOf(screen);
	}

	public static void SetEnableEscapeKey(bool enable) {
		EnableEscapeKey = enable;
	}
}
