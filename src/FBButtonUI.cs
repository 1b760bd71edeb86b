/*
 * Shows either the Facebook connect button or the disconnect button to match the player's
 * connection state, and reports each connect or disconnect result in a message dialog. Player-data
 * event callbacks only store a message key and raise needUpdateUI. A coroutine started in OnEnable
 * polls that flag every 0.3 seconds and does the UI work. Connect and Disconnect turn the escape
 * key off, and UpdateUI turns it back on. When Facebook is disabled in settings, no listeners are
 * added and both buttons are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FBButtonUI : MonoBehaviour {
    [SerializeField]
    private Button connectButton;
    [SerializeField]
    private Button disonnectButton;
    [SerializeField]
    private DialogController waitingUI;
    [SerializeField]
    private string connectSuccessString;
    [SerializeField]
    private string connectFailString;
    [SerializeField]
    private string disconnectCompleteString;
    [SerializeField]
    private string disconnectFailString;
    [SerializeField]
    private DialogController messageDialog;
    [SerializeField]
    private LangTextCtrl messageText;

    /// <summary>
    /// Set by the event callbacks and cleared by UpdateCoroutine once the UI has been refreshed.
    /// </summary>
    private bool needUpdateUI = false;
    /// <summary>
    /// Language key of the pending message; an empty value means the refresh opens no dialog.
    /// </summary>
    private string messageString;

    /// <summary>
    /// The polling coroutine is started again on each enable, because Unity stops a GameObject's
    /// coroutines when it is deactivated.
    /// </summary>
    void OnEnable() {
        if (Base.Instance.Settings.EnableFacebook) {
            StartCoroutine (UpdateCoroutine ());
        }
    }

    // Use this for initialization
    void Start () {
        if (Base.Instance.Settings.EnableFacebook) {
            PlayerData playerData = Base.Instance.PlayerData;
            playerData.ConnectSuccessEvent.AddListener (OnConnectSuccess);
            playerData.ConnectFailEvent.AddListener (OnConnectFail);
            playerData.DisconnectSuccessEvent.AddListener (OnDisconnectSuccess);
            playerData.DisconnectFailEvent.AddListener (OnDisconnectFail);
            playerData.SyncStartEvent.AddListener (OnSyncStart);
            playerData.SyncSuccessEvent.AddListener (OnSync);
            playerData.SyncFailEvent.AddListener (OnSync);
            // Sets the initial button state and closes the waiting dialog before any event
            // arrives.
            UpdateUI ();
        } else {
            connectButton.gameObject.SetActive (false);
            disonnectButton.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Removes the same listeners Start added, under the same setting check, so player data keeps
    /// no reference to a destroyed component.
    /// </summary>
    void OnDestroy() {
        if (Base.Instance.Settings.EnableFacebook) {
            PlayerData playerData = Base.Instance.PlayerData;
            playerData.ConnectSuccessEvent.RemoveListener (OnConnectSuccess);
            playerData.ConnectFailEvent.RemoveListener (OnConnectFail);
            playerData.DisconnectSuccessEvent.RemoveListener (OnDisconnectSuccess);
            playerData.DisconnectFailEvent.RemoveListener (OnDisconnectFail);
            playerData.SyncStartEvent.RemoveListener (OnSyncStart);
            playerData.SyncSuccessEvent.RemoveListener (OnSync);
            playerData.SyncFailEvent.RemoveListener (OnSync);
        }
    }

    /// <summary>
    /// Loops until the object is disabled or destroyed. Several events inside one 0.3-second wait
    /// collapse into a single refresh that shows only the last stored message.
    /// </summary>
    private IEnumerator UpdateCoroutine() {
        while (true) {
            if (needUpdateUI) {
                UpdateUI ();
                if (messageString.Length > 0) {
                    messageText.SetKey (messageString);
                    messageDialog.Open ();
                    // Clearing the key keeps the same message from showing again on a later
                    // refresh.
                    messageString = string.Empty;
                }
                needUpdateUI = false;
            }
            yield return StartCoroutine (CoroutineUtil.WaitForRealSeconds (0.3f));
        }
    }

    private void UpdateUI() {
        // Disconnect opens no waiting dialog. DialogController.Close then does nothing if its
        // animator is inactive.
        waitingUI.Close ();
        // Turns the escape key back on after Connect or Disconnect turned it off while the request
        // was pending.
        ScreenStackManager.SetEnableEscapeKey (true);
        if (Base.Instance.PlayerData.IsConnected () == true) {
            connectButton.gameObject.SetActive (false);
            disonnectButton.gameObject.SetActive (true);
        } else {
            connectButton.gameObject.SetActive (true);
            disonnectButton.gameObject.SetActive (false);
        }
    }

    private void SetNeedUpdateUI() {
        needUpdateUI = true;
    }

    public void Connect() {
        waitingUI.Open ();
        ScreenStackManager.SetEnableEscapeKey (false);
        Base.Instance.PlayerData.Connect ();
    }

    public void Disconnect() {
        ScreenStackManager.SetEnableEscapeKey (false);
        Base.Instance.PlayerData.Disconnect ();
    }

    private void OnConnectSuccess() {
        messageString = connectSuccessString;
        SetNeedUpdateUI ();
    }

    private void OnConnectFail() {
        messageString = connectFailString;
        SetNeedUpdateUI ();
    }

    private void OnDisconnectSuccess() {
        messageString = disconnectCompleteString;
        SetNeedUpdateUI ();
    }

    private void OnDisconnectFail() {
        messageString = disconnectFailString;
        SetNeedUpdateUI ();
    }

    /// <summary>
    /// Registered for both sync success and sync failure, so the connect button becomes clickable
    /// again whatever the outcome.
    /// </summary>
    private void OnSync() {
        connectButton.interactable = true;
    }

    /// <summary>
    /// Blocks the connect button while a sync is running.
    /// </summary>
    private void OnSyncStart() {
        connectButton.interactable = false;
    }
}
