/*
 * Sets up the main map screen: music, option buttons, the event button, tutorial buttons, the
 * gallery after a cutscene, and the daily reward popup. It also runs the video daily bonus.
 * PlayBonusVideo marks a video as started; when the ad manager reports a finished video, this
 * class saves the bonus time and spawns a new reward screen under MainCanvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    public Transform MainCanvas;
    public GameObject DailyReward;
    public GameObject RewardPrefab;
    public GameObject EventButton;
    public Button EventGotoButton;
    [SerializeField] OptionUIAdapter optionUIAdapter;
    [SerializeField] GameObject quitTutorButton;
    [SerializeField] OptionUIAdapter.FuncButtonData tutorialFuncButton = new OptionUIAdapter.FuncButtonData();
    [SerializeField] OptionUIAdapter.FuncButtonData quitTutorialFuncButton = new OptionUIAdapter.FuncButtonData();
    [SerializeField] OptionUIAdapter.FuncButtonData backToTopFuncButton = new OptionUIAdapter.FuncButtonData();
    public DialogController DailyBonusDialog;

    bool isVideoStarted;

    public DialogController GalleryDialog;

    void OnEnable()
    {
        MapManager.IdleEntered += OnIdleEntered;
        Base.Instance.GetComponent<AdManager>().VideoFinishedEvent.AddListener(OnVideoFinish);
    }

    void OnDisable()
    {
        MapManager.IdleEntered -= OnIdleEntered;
        // Base.Instance can already be gone when this runs during teardown, so the listener is
        // removed only while it exists.
        if (Base.Instance)
        {
            Base.Instance.GetComponent<AdManager>().VideoFinishedEvent.RemoveListener(OnVideoFinish);
        }
    }

    void Start()
    {
        Tracker.LogScreen("Main");
        Base.Instance.SoundControl.BGMPlayer.Play("Menu");
        optionUIAdapter.FuncButtonDataList.Add(backToTopFuncButton);


        if(StaticMethods.IsDec2016())
        {
            EventButton.SetActive(true);
        }
        else
        {
            EventButton.SetActive(false);
        }


        bool isMainUnlocked = StaticMethods.IsMainUnlocked();
        if (isMainUnlocked)
        {
            quitTutorButton.SetActive(true);
            EventGotoButton.interactable = true;          
        }
        else
        {
            quitTutorButton.SetActive(false);
            EventGotoButton.interactable = false;         
        }
        optionUIAdapter.SetFuncButton();
        optionUIAdapter.LangUpdate();

        // Set by Gallery.OpenCutscene and cleared here, so the dialog reopens only once after a
        // cutscene.
        if (Gallery.IsInStory)
        {
            Gallery.IsInStory = false;
            GalleryDialog.Open();
        }

        double rewardtime = StaticMethods.HasDailyReward();
        // The reward time is saved as soon as the popup is shown. When no reward is due, Close
        // destroys the popup and still raises its OnClose.
        if (rewardtime>0 && isMainUnlocked)
        {
            StaticMethods.SaveDailyRewardTime(rewardtime);
            DailyReward.SetActive(true);
        }
        else
        {
            DailyReward.GetComponent<DailyReward>().Close();
        }
    }

    void OnIdleEntered()
    {
        Base.Instance.LoadingCtrl.LoadingUIComplete();
    }

    public void GoSceneTop()
    {
        Base.Instance.LoadingCtrl.LoadScene("Scenes/title");
    }

    public void LoadMain(string map)
    {
        // The map name is stored statically before loading, so the new scene can read it.
        MapManager.Map = map;
        Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
    }

    public void OpenDailyBonus()
    {
        DailyBonusDialog.Open();
    }

    public void PlayBonusVideo()
    {
        isVideoStarted = true;
        Base.Instance.GetComponent<AdManager>().ShowVideo();
    }


    void OnVideoFinish()
    {
        // Only videos started through PlayBonusVideo grant a bonus; other finished videos are
        // ignored.
        if (isVideoStarted)
        {
            isVideoStarted = false;
            StaticMethods.SaveDailyBonusTime(StaticMethods.HasDailyBonus());
            GameObject rewardObject = GameObject.Instantiate(RewardPrefab);
            rewardObject.transform.SetParent(MainCanvas, false);
            DailyReward reward = rewardObject.GetComponent<DailyReward>();
            reward.Title.SetKey("bonus_title");
            rewardObject.SetActive(true);
        }
    }
}
