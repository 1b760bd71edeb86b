/*
 * Backs a debug panel whose public methods edit player progress and inventory, reset local and
 * remote data, download a level asset bundle, and capture or restore a game snapshot. Most changes
 * go through Base.Instance.PlayerData and then reload the scene or refresh the UI they affect, so
 * they show at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugMethods : MonoBehaviour {
    bool profileSet = false;
	public Toggle musicToggle;
	public GameObject facebookProfile;
	public InputField UnlockTarget;
	public Text LocaleText;

    bool isDownloading = false;

    public static GameKeeper.Record Snapshot;

	void OnEnable(){
		musicToggle.isOn = Base.Instance.SoundControl.MusicSwitch;
		// Removing the listener before adding it keeps repeated enables from stacking duplicate
		// listeners.
		musicToggle.onValueChanged.RemoveListener(Base.Instance.SoundControl.OnMusicToggle);
		musicToggle.onValueChanged.AddListener(Base.Instance.SoundControl.OnMusicToggle);
		// Loads the profile picture once per connection; FBDisconnect and ResetAllLocalData clear
		// the flag.
		if(Base.Instance.PlayerData.IsConnected() && !profileSet){
			SetProfile();
		}

		LocaleText.text = Common.GetNativeLocale();
	}

	T GetObjectComponent<T>(string objectName){
		var o = GameObject.Find(objectName);
		if(o == null)
			return default(T);

		return o.GetComponent<T>();
	}

	public void CurrentStation(){
		StationManager.CurrentStation = UnlockTarget.text;
	}

	public void UnlockToMainStage(){
		var t = UnlockTarget.text;
		var map = Maps.Dict["main"];
		// Opens main-map stations in order up to and including the typed name; a name not found in
		// that map opens every one of its stations.
		foreach(var station in map.StationNames) {
			Base.Instance.PlayerData.Stage.Update(station, StageState.Open, 0, 0);

			if(station == t)
				break;
		}
		Base.Instance.PlayerData.Save();

		// Reloads main, but only when the active scene name ends with "main", so the map shows the
		// new stage states.
		if(SceneManager.GetActiveScene().name.EndsWith("main")){
            Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
		}
	}

	public void UnlockAllStages(){
		foreach(var map in Maps.Dict.Values){
			foreach(var station in map.StationNames) {
				Base.Instance.PlayerData.Stage.Update(station, StageState.Open, 0, 0);
			}
		}
		Base.Instance.PlayerData.Save();
		if(SceneManager.GetActiveScene().name.EndsWith("main")){
            Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
		}
	}

	public void UnlockThisMapStages(){
		// Uses whichever map MapManager reports as the current one.
		foreach (var stationName in MapManager.GetMap().StationNames) {
			Base.Instance.PlayerData.Stage.Update(stationName, StageState.Open, 0, 0);
		}
		Base.Instance.PlayerData.Save();
		if(SceneManager.GetActiveScene().name.EndsWith("main")){
            Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
		}
	}

	public void FBConnect(){
		Base.Instance.PlayerData.ConnectSuccessEvent.RemoveListener(SetProfile);
		// Removing the listener and then adding it keeps a single SetProfile subscription across
		// repeated connects.
		Base.Instance.PlayerData.ConnectSuccessEvent.AddListener(SetProfile);
		Base.Instance.PlayerData.Connect();
	}

	public void FBDisconnect(){
		Base.Instance.PlayerData.Disconnect();
		facebookProfile.GetComponent<RawImage>().texture = null;
		profileSet = false;
	}

	public void SetProfile(){
		profileSet = true;
		facebookProfile.GetComponent<RawImage>().texture =
			Base.Instance.RemoteDB.GetProfileTexture(Base.Instance.PlayerData.GetString("FBID"));
	}

	public void ResetAllLocalData(){
		facebookProfile.GetComponent<RawImage>().texture = null;
		profileSet = false;

		MapManager.Map = string.Empty;

		// Clears PlayerPrefs and both data stores, then unloads the start scene, reloads it
		// additively, and loads main.
		PlayerPrefs.DeleteAll();
		Base.Instance.PlayerData.DeleteAll();
		Base.Instance.FriendsData.DeleteAll();

		SceneManager.UnloadScene("Scenes/start");
		SceneManager.LoadScene("Scenes/start", LoadSceneMode.Additive);
        Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
	}

	public void DeleteRemoteData(){
		// Requires a connection because the remote record is keyed by the stored FBID.
		if(!Base.Instance.PlayerData.IsConnected())
			return;

		Base.Instance.RemoteDB.Delete<RemotePlayer>(Base.Instance.PlayerData.GetString("FBID"));
	}

	//debug
	public void AddHearts(int amount) {
		Base.Instance.HeartMgr.AddHeart(amount);
	}

	public void EmptyAllHearts() {
		Base.Instance.HeartMgr.Empty();
	}

    IEnumerator DownloadAssetBundle() {
        isDownloading = true;
        string url = "https://assets.example/levels";

        // Appends a platform suffix on iOS and Android; other platforms use the unsuffixed URL.
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            url += "_ios";
        } else if (Application.platform == RuntimePlatform.Android) {
            url += "_android";
        }

        // The callback clears isDownloading whatever the error is, so Download can run again
        // afterward.
        yield return StartCoroutine(StaticMethods.DownloadAssetBundle(url, "levels.assetbundle", (error) => {
            isDownloading = false;
        }));
    }

    public void DownloadData() { }

    public void Download() {
        // Ignores calls while a download is running and outside the scene named "title".
        if (isDownloading) return;
        if (SceneManager.GetActiveScene().name == "title") {
            StartCoroutine(DownloadAssetBundle());
        } else {
            Debug.LogWarning("Download data: Not in title scene");
        }
    }

    public void AddShuffle(int num) {
        var playerdata = Base.Instance.PlayerData;
        // Stores the count under the tool type's name; the refresh needs an object named Game in
        // the active game scene.
        playerdata.SetInt(GameToolType.Shuffle.ToString(), playerdata.GetInt(GameToolType.Shuffle.ToString(), 0) + num);
        if (SceneManager.GetActiveScene().name.EndsWith("game")) {
            GameObject.Find("Game").GetComponent<GameView>().GameTool.UpdateGameTool();
        }
    }

    public void AddHammer(int num) {
        var playerdata = Base.Instance.PlayerData;
        playerdata.SetInt(GameToolType.Hammer.ToString(), playerdata.GetInt(GameToolType.Hammer.ToString(), 0) + num);
        if (SceneManager.GetActiveScene().name.EndsWith("game")) {
            GameObject.Find("Game").GetComponent<GameView>().GameTool.UpdateGameTool();
        }
    }

    public void AddBoost(int num) {
        var playerdata = Base.Instance.PlayerData;
        playerdata.SetInt("Boost", playerdata.GetInt("Boost", 0) + num);
        if (SceneManager.GetActiveScene().name.EndsWith("game")) {
            // Refreshes the BoostPanel's count and buttons, which requires an active object named
            // BoostPanel.
            GameObject.Find("BoostPanel").GetComponent<BoostPanel>().UpdateUI();
        }
    }

    public void EmptyAllTool() {
        var playerdata = Base.Instance.PlayerData;
        playerdata.SetInt(GameToolType.Shuffle.ToString(), 0);
        playerdata.SetInt(GameToolType.Hammer.ToString(), 0);
        playerdata.SetInt("Boost", 0);
        if (SceneManager.GetActiveScene().name.EndsWith("game")) {
            GameObject.Find("Game").GetComponent<GameView>().GameTool.UpdateGameTool();
            GameObject.Find("BoostPanel").GetComponent<BoostPanel>().UpdateUI();
        }
    }

    public void DisableTutor() {
        var tutormgr = GameObject.Find("TutorCanvas/TutorManager");
        if (tutormgr) {
            tutormgr.SetActive(false);
        }
    }

    public void GameSnapshot() {
        // Captures a record from the first GameKeeper found into a static field, which keeps it
        // across scene loads.
        var keeper = FindObjectOfType<GameKeeper>();
        if (keeper != null) {
            Snapshot = GameKeeper.NewRecord(keeper.View, keeper.SourceBlocks);
        }
    }

    /// <summary>
    /// Writes the snapshot when the current scene is left, after the scene's own unload hook (the
    /// game keeper's drops its record), so the game scene that loads next resumes it.
    /// </summary>
    public void LoadSnapshot() {
        if (Snapshot == null) return;
        // The previous hook is captured in a local, because reading WaitForUnload inside the
        // lambda would return the lambda itself and recurse.
        var leave = Base.Instance.LoadingCtrl.WaitForUnload;
        Base.Instance.LoadingCtrl.WaitForUnload = () => SaveSnapshot(leave);
        Base.Instance.LoadingCtrl.LoadScene("Scenes/game");
    }

    IEnumerator SaveSnapshot(System.Func<IEnumerator> leave) {
        // Runs the previous hook's enumerator first, then writes the snapshot to GameKeeper.path.
        if (leave != null) {
            yield return leave();
        }
        GameKeeper.SaveInDataPath(GameKeeper.path, Snapshot);
    }

    public void WinGame() {
        // Matches the full asset path of the game scene, and after forcing the win it hides this
        // panel.
        if (SceneManager.GetActiveScene().path == "Assets/Scenes/game.unity") {
            var gview = GameObject.Find("/Root/Game").GetComponent<GameView>();
            gview.WinNow();
            gameObject.SetActive(false);
        }
    }

    public void ResetDailyReward() {
        // Deletes only the daily reward and bonus keys that end in StaticMethods.DateKeyPostfix,
        // saving after each key removed.
        string key = "DAILYREWARD" + StaticMethods.DateKeyPostfix;
        if(Base.Instance.PlayerData.HasKey(key)) {
            Base.Instance.PlayerData.DeleteKey(key);
            Base.Instance.PlayerData.Save();
        }

        key = "DAILYBONUS" + StaticMethods.DateKeyPostfix;
        if(Base.Instance.PlayerData.HasKey(key)) {
            Base.Instance.PlayerData.DeleteKey(key);
            Base.Instance.PlayerData.Save();
        }
    }

    public void ResetStageReward() {
        // Clears each stage's "reward:" key, saving after every key removed.
        foreach(var stgname in Stages.List) {
            if(Base.Instance.PlayerData.HasKey("reward:"+stgname)) {
                Base.Instance.PlayerData.DeleteKey("reward:"+stgname);
                Base.Instance.PlayerData.Save();
            }
        }
    }
}
