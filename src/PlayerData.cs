/*
 * Keeps the player's local data through PP key/value calls and a StageData instance, and syncs it
 * with a remote database keyed by the stored FBID. Initialize either creates defaults on first
 * launch or loads the stage data. Connecting runs OnConnect, which fetches the name and then calls
 * Sync. Sync loads the remote record once, merges or uploads it, then fetches friends and their
 * records. Save writes locally and pushes to the remote only when stage data changed. The
 * isSyncing and hasRemoteData flags are shared across these callbacks to stop overlapping or
 * repeated loads.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Record sent to and loaded from the remote database; StageRecord holds compressed stage JSON, and
/// an empty CID means no data has been stored remotely yet.
/// </summary>
public class RemotePlayer {
    public string CID{ get; set; }
    public string FBID{ get; set; }
    public byte[] StageRecord{ get; set; }
    public string StageProgress{ get; set; }
}

public class PlayerData : MonoBehaviour {
    public StageData Stage;
    private bool hasRemoteData = false;
    private bool isSyncing = false;

    public UnityEvent ConnectSuccessEvent = new UnityEvent();
    public UnityEvent ConnectFailEvent = new UnityEvent();
    public UnityEvent DisconnectSuccessEvent = new UnityEvent();
    public UnityEvent DisconnectFailEvent = new UnityEvent();

    public UnityEvent SyncSuccessEvent = new UnityEvent();
    public UnityEvent SyncFailEvent = new UnityEvent();
    public UnityEvent SyncStartEvent = new UnityEvent();

    private Dictionary<string, string> fbFriends = new Dictionary<string, string>();

    public UnityEvent SyncChangedEvent = new UnityEvent();

    public void Initialize(){
        Stage = new StageData ("me");

        // A missing "NewUser" key marks a first launch; CreateDefault sets it.
        if (!HasKey("NewUser")) {
            Tracker.LogEvent ("First Launch");
            CreateDefault ();
            Save ();
        } else {
            Tracker.LogEvent ("Launch");
            Stage.Load ();
        }
    }

    public void Connect(){
        Base.Instance.RemoteDB.Connect (OnConnect, GetString ("FBID"));
    }

    private void CreateDefault(){
        SetBool ("NewUser", true);

        // Opens the first station of the "teach" map, so a new player has a playable stage.
        var map = Maps.Dict ["teach"];
        if (map.StationNames.Count > 0) {
            Stage.Update (map.StationNames [0], StageState.Open, 0, 0);
        }
    }

    public void DeleteAll(){
        PP.DeleteAll ();
        PP.Flush ();

        Stage.DeleteAll ();

        // With all keys gone, Initialize takes the first-launch path and rebuilds the defaults.
        Initialize ();
        Save ();
    }

    public bool HasKey(string key){
        return PP.HasKey (key);
    }

    public void DeleteKey(string key){
        PP.DeleteKey (key);
    }

    public void SetBool(string key, bool value){
        PP.SetBool (key, value);
    }

    public bool GetBool(string key){
        return PP.GetBool (key);
    }

    public bool GetBool(string key, bool defaultValue){
        return PP.GetBool (key, defaultValue);
    }

    public void SetInt(string key, int value){
        PP.SetInt (key, value);
    }

    public int GetInt(string key){
        return PP.GetInt (key);
    }

    public int GetInt(string key, int defaultValue){
        return PP.GetInt (key, defaultValue);
    }

    public void SetString(string key, string value){
        PP.SetString (key, value);
    }

    public string GetString(string key){
        var v = PP.GetString (key);
        // Returns an empty string instead of null, so callers can test Length or compare with
        // string.Empty.
        return v == null ? string.Empty : v;
    }
    public string GetString(string key, string defaultValue){
        return PP.GetString (key, defaultValue);
    }

    public void UpdateStageProgress(string stage){
        // Progress only moves forward, as decided by CompareStageProgress.
        var currentProgress = GetString ("StageProgress", string.Empty);

        if (CompareStageProgress (stage, currentProgress)) {
            SetString ("StageProgress", stage);
        }
    }

    /// <summary>
    /// Returns true when stage1 is further along than stage2. Stages starting with "b" never count.
    /// A longer name wins, so "a10" beats "a9", and an empty stage1 never wins. For equal lengths,
    /// "a" ranks below any other prefix, then the numeric suffixes decide: "a12" beats "a09". A
    /// suffix that cannot be parsed counts as 0.
    /// </summary>
    private bool CompareStageProgress(string stage1, string stage2){
        if (stage1.StartsWith ("b")) {
            return false;
        }

        if (stage1.Length != stage2.Length || stage1.Length == 0) {
            return stage1.Length > stage2.Length;
        }

        var prefix1 = stage1.Substring (0, 1) == "a" ? 0 : 1;
        var prefix2 = stage2.Substring (0, 1) == "a" ? 0 : 1;

        if (prefix1 != prefix2) {
            return prefix1 > prefix2;
        }

        int i1 = 0, i2 = 0;
        int.TryParse (stage1.Substring (1), out i1);
        int.TryParse (stage2.Substring (1), out i2);

        return i1 > i2;
    }

    public bool IsConnected(){
        // Requires both the stored flag and a live remote connection.
        return GetBool ("Connected") && Base.Instance.RemoteDB.IsConnected ();
    }

    public void ResetFriends(){
        SetString ("Friend", string.Empty);
        fbFriends.Clear ();
    }

    public Dictionary<string, string> GetFriendList(){
        // Rebuilds the cache from the stored "Friend" JSON when it is empty.
        if (fbFriends.Keys.Count == 0) {
            var json = GetString ("Friend");
            if (json != string.Empty) {
                SetFriendsJson (json);
            }
        }

        return fbFriends;
    }

    private bool SaveLocal(){
        PP.Flush ();

        // NeedSave is read before Stage.Save, so the result tells whether stage data had pending
        // changes.
        var save = Stage.NeedSave;
        Stage.Save ();

        return save;
    }

    public void Save(){
        PDLog ("SAVE Requested");

        if (SaveLocal ()) {
            if (IsConnected ()) {
                PDLog ("SAVED & SYNC!");
                // Without a loaded remote record, Sync merges the remote data first and uploads
                // afterwards, rather than pushing local data straight away.
                if (hasRemoteData) {
                    var data = new RemotePlayer();
                    CopyToRemotePlayer (data);
                    SaveRemotePlayer (data, (success) => {
                    });
                } else {
                    Sync ();
                }
            }
        }
    }

    private void CopyToRemotePlayer(RemotePlayer remotePlayer){
        if (remotePlayer == null) {
            return;
        }

        remotePlayer.FBID = GetString("FBID");
        remotePlayer.StageRecord = StaticMethods.Compress (Stage.GetJsonStr ());
        remotePlayer.StageProgress = GetString ("StageProgress");
    }

    private void SaveRemotePlayer(RemotePlayer remotePlayer, UnityAction<bool> callback){
        PDLog ("SaveRemotePlayer");
        Base.Instance.RemoteDB.Save (remotePlayer, callback);
    }

    private bool UseRemote(RemotePlayer remotePlayer){
        PDLog ("Sync remote");
        var json = StaticMethods.Decompress (remotePlayer.StageRecord);

        // Identical MD5 sums of remote and local JSON mean there is nothing to merge, and the
        // caller skips the re-upload.
        if (Common.Md5Sum (json) == Common.Md5Sum (Stage.GetJsonStr ())) {
            return false;
        }

        Stage.Sync (json);

        var stageProgress = remotePlayer.StageProgress;
        // A remote progress that is empty or unknown becomes empty, which UpdateStageProgress
        // never accepts.
        if (string.IsNullOrEmpty (stageProgress) || !Stages.Dict.ContainsKey (stageProgress)) {
            stageProgress = string.Empty;
        }
        UpdateStageProgress (stageProgress);

        var localStageProgress = GetString ("StageProgress", string.Empty);
        // Reopens the stage of the local progress, so it stays playable after the remote merge.
        if (!string.IsNullOrEmpty (localStageProgress) && Stages.Dict.ContainsKey (localStageProgress)) {
            Stage.Update (localStageProgress, StageState.Open, 0, 0);
        }

        return true;
    }

    public void AutoConnect(){
        // Only a player who connected before is reconnected automatically.
        if (GetBool ("Connected")) {
            Base.Instance.RemoteDB.SetAutoConnectAction (OnConnect, GetString ("FBID"));
        }
    }

    public void Disconnect(){
        Base.Instance.RemoteDB.Disconnect (() => {
            SetBool("Connected", false);
            SetString("FBName", string.Empty);
            SetString("FBID", string.Empty);
            ResetFriends();
            SaveLocal();
            Base.Instance.FriendsData.DeleteAll ();
            // Clearing hasRemoteData makes the next connection load the remote record again.
            hasRemoteData = false;
            DisconnectSuccessEvent.Invoke();
        });
    }

    private void OnConnect(string fbid){
        // An empty fbid or an empty name counts as a failed connection.
        if (string.IsNullOrEmpty (fbid)) {
            ConnectFailEvent.Invoke ();
            return;
        }

        var remote = Base.Instance.RemoteDB;
        remote.GetName ((name) => {
            if(name.Length == 0){
                ConnectFailEvent.Invoke();
                return;
            }

            PDLog("FB Connected");
            SetBool("Connected", true);
            SetString("FBID", fbid);
            SetString("FBName", name);
            SaveLocal();

            remote.DownloadProfileTexture(fbid);

            ConnectSuccessEvent.Invoke();
            Sync();
        });
    }

    private void Sync(){
        // Returns without events while a sync is running or once remote data is loaded.
        if (isSyncing || hasRemoteData) {
            return;
        }

        isSyncing = true;
        SyncStartEvent.Invoke ();
        var remote = Base.Instance.RemoteDB;
        var remotePlayerId = GetString ("FBID");

        remote.Load<RemotePlayer> (remotePlayerId, (result) => {
            if(result == null){
                SyncFail();
                return;
            }

            // Set before the record is processed, so Save uploads directly from then on.
            hasRemoteData = true;

            var data = result;
            // No CID means a new remote record, which is filled from local data; otherwise the
            // remote is merged in and the merged result is uploaded.
            if(string.IsNullOrEmpty(data.CID)){
                PDLog("No Remote Data Yet");
                CopyToRemotePlayer(data);
                SaveRemotePlayer(data, (success) => {});
            }else{
                PDLog("Already Has Data");
                if(UseRemote(data)){
                    SaveLocal ();
                    CopyToRemotePlayer(data);
                    SaveRemotePlayer(data, (success) => {});
                }
            }

            // Friend loading runs only after the player record is handled, and SyncSuccess fires
            // only after the friends' records load.
            OnPlayerDataDone(true);
        });
    }

    private void OnPlayerDataDone(bool success){
        if (!success) {
            SyncFail ();
            return;
        }

        var remote = Base.Instance.RemoteDB;
        remote.GetFriends ((json) => {
            if(json.Length == 0){
                SyncFail();
                return;
            }

            SetFriendsJson(json);

            foreach(string fbid in fbFriends.Keys){
                remote.DownloadProfileTexture(fbid);
            }

            remote.BatchLoad<RemotePlayer>(fbFriends.Keys, (result) => {
                if(result == null){
                    SyncFail();
                }else{
                    Base.Instance.FriendsData.Set(result);
                    SyncSuccess();
                }
            });
        });
    }

    /// <summary>
    /// Expects an object whose "data" array holds objects with "id" and "first_name", and maps id
    /// to first name; a repeated id overwrites the earlier entry.
    /// </summary>
    private void SetFriendsJson(string json){
        SetString ("Friend", json);
        fbFriends.Clear ();
        var dict = Json.Deserialize (json) as Dictionary<string, object>;
        foreach (object obj in (List<object>)dict ["data"]) {
            var friend = obj as Dictionary<string, object>;
            fbFriends [friend ["id"].ToString ()] = friend ["first_name"].ToString ();
        }
    }

    private void PDLog(string message){
    }

    /// <summary>
    /// Clearing isSyncing lets a later Sync run again.
    /// </summary>
    private void SyncSuccess(){
        isSyncing = false;
        SyncSuccessEvent.Invoke ();
    }

    private void SyncFail(){
        isSyncing = false;
        SyncFailEvent.Invoke ();
    }
}
