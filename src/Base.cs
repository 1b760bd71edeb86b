/*
 * A scene-root singleton that configures the app, holds shared managers and player data, and boots
 * the scene set. Awake sets Instance, applies input, frame-rate and screen settings, and
 * initializes tracking and tweening. It then additively loads the optional debug scene, the start,
 * store and option scenes, and finally splash. Start completes setup a frame later, including
 * handing the device's Android ID to AppsFlyer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Base : MonoBehaviour
{
	public static Base Instance { get; private set; }

	public Settings Settings;
	public HeartManager HeartMgr;
    public QuarkNotify Notify = new QuarkNotify();
    public SoundControl SoundControl;
    public LoadingControl LoadingCtrl;

    public DynamoDBAgent DynamoDB;
    public IRemoteDatabase RemoteDB { get { return DynamoDB; } }
    public bool AlvaRaCrossReady { get; private set; }

    #region Player Data
    public PlayerData PlayerData;
    public FriendsData FriendsData;
    #endregion

	void Awake(){
		// Instance is assigned first so components that read Base.Instance in their own Start,
		// such as the ad and button code, find it set. Settings must be assigned in the scene,
		// since Awake reads it at once.
		Instance = this;
        if (!Settings.Debug)
            Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
        Screen.fullScreen = false;

        Tracker.Initialize();
        DOTween.Init();

		if (Settings.Debug) {
			SceneManager.LoadScene("Scenes/debug", LoadSceneMode.Additive);
		}
		
        StartGame();
		SceneManager.LoadScene("Scenes/splash", LoadSceneMode.Additive);
	}

    IEnumerator Start(){
        // Splash becomes the active scene once its load, asked for in Awake, completes a frame
        // later. The promo manager is then moved into this object's scene so it shares Base's
        // lifetime.
        yield return null;
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Scenes/splash"));

        GameObject zpm = new GameObject("AlvaraPromoManager");
        SceneManager.MoveGameObjectToScene(zpm, this.gameObject.scene);
        zpm.AddComponent<AlvaraPromoManager>();
        // AlvaRaCrossReady turns true on success and is never reset.
        AlvaraPromoManager.OnInitSuccess += OnAlvaRaCrossSuccess;

        // Reads the secure android_id setting through JNI; AndroidJavaClass works only on Android.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
        string androidId = settingsSecure.CallStatic<string>("getString", contentResolver, "android_id");
        Debug.Log("AndroidId: " + androidId);
        
        AppsFlyer.setAndroidIdData(androidId);
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID(Settings.BundleId);
    }

    void OnAlvaRaCrossSuccess() {
        AlvaRaCrossReady = true;
    }

    public void StartGame() {
        SceneManager.LoadScene("Scenes/start", LoadSceneMode.Additive);
        SceneManager.LoadScene("Scenes/store", LoadSceneMode.Additive);
        SceneManager.LoadScene("Scenes/option", LoadSceneMode.Additive);
    }
}
