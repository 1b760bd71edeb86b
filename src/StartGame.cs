/*
 * Loads level data, then initialises player and friend data, turns on the heart manager and checks
 * the map in Awake; Start then auto-connects the player and sets up notifications.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour {
	void Awake() {
		LevelsData.Load();

		Base.Instance.PlayerData.Initialize();
		Base.Instance.FriendsData.BuildScoreData();

		Debug.Log("LEVEL and PLAYER data loaded");

		Base.Instance.HeartMgr.gameObject.SetActive(true);

		MapManager.CheckMap();
	}

	void Start() {
		Base.Instance.PlayerData.AutoConnect();
		Base.Instance.Notify.Initial();
	}
}
