/*
 * Shows one station on the map and turns a tap on it into opening the stage. The display covers
 * its locked, opened or cleared look, its star count, the player's friend-ranking medal and the
 * avatars of friends whose progress is here. UpdateStation reads the stage record and friend data.
 * It reruns on StationDataChanged, on Hero.Unlock and whenever StationManager assigns the object a
 * new station. Pointer and pan events decide whether a click counts; an accepted click opens the
 * station through StationManager and makes the Hero jump to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Station : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> starObj = new List<GameObject>();
    [SerializeField]
    private List<Sprite> medalImgs = new List<Sprite>();

    [SerializeField]
    private GameObject lockedObj;
    [SerializeField]
    private GameObject openedObj;
    [SerializeField]
    private GameObject clearedObj;
    [SerializeField]
    private Animator unlockAni;
    [SerializeField]
    private Text openedStationNumberText;
    [SerializeField]
    private Text clearedStationNumberText;

    [SerializeField]
    private Image medalObj;

    [SerializeField]
    private Transform fbFriendRoot;

    /// <summary>
    /// Set when the camera pans between pointer down and click, so a drag does not count as a tap.
    /// </summary>
    [SerializeField]
    [ReadOnly]
    private bool ignoreClick;

    public enum StationMedal
    {
        GoldMedal,
        SilverMedal,
        BronzeMedal,
        NoMedal
    }

    public int StationNumber;
    public string StationName;

    public GameObject Chest;

    private void OnEnable()
    {
        Hero.Instance.Unlock += UpdateStation;
    }

    private void OnDisable()
    {
        Hero.Instance.Unlock -= UpdateStation;
        if(unlockAni.enabled)
        {
            unlockAni.enabled = false;
        }
    }

    private void Start()
    {          
        Chest.SetActive(false);

        unlockAni.enabled = false;
        lockedObj.SetActive(false);
        openedObj.SetActive(false);
        clearedObj.SetActive(false);
        UpdateStation();

        StationManager.Instance.StationDataChanged.AddListener(UpdateStation);
    }

    public void UpdateStation()
    {
        UpdateStation(false);
    }

    private void UpdateStation(bool hasAni)
    {
        int number = StationNumber + 1;
        string numberText = number.ToString();

        clearedStationNumberText.text = numberText;
        openedStationNumberText.text = numberText;

        StageScore stage = Base.Instance.PlayerData.Stage.Get(StationName);
        // A station with no stage record is shown as locked, with zero stars.
        StageState state = stage == null ? StageState.Lock : stage.State;
        switch (state)
        {
            case StageState.Lock:
                // The chest shows only for locked or open stages whose reward entry is not empty.
                Chest.SetActive(!string.IsNullOrEmpty(Stages.Dict[StationName]["reward"]));

                unlockAni.enabled = false;
                lockedObj.SetActive(true);
                lockedObj.transform.localScale = Vector3.one;
                openedObj.SetActive(false);
                clearedObj.SetActive(false);
                break;
            case StageState.Open:
                Chest.SetActive(!string.IsNullOrEmpty(Stages.Dict[StationName]["reward"]));

                if (hasAni)
                {
                    // The animation plays only when an unlock is passed with hasAni. The public
                    // overload always passes false.
                    unlockAni.enabled = true;
                }
                else
                {
                    unlockAni.enabled = false;
                }

                lockedObj.SetActive(false);
                openedObj.SetActive(true);
                clearedObj.SetActive(false);
                break;
            case StageState.Clear:
                Chest.SetActive(false);

                unlockAni.enabled = false;
                lockedObj.SetActive(false);
                openedObj.SetActive(false);
                clearedObj.SetActive(true);
                break;
        }

        int star = stage == null ? 0 : stage.Star;
        for (int i = 0; i < starObj.Count; i++)
        {
            // Only the star object for the star count is lit: 2 stars lights starObj[1], and 0
            // lights none.
            starObj[i].SetActive(i == (star - 1));
        }

        int medalIndex = (int)StationMedal.NoMedal;
        if (Base.Instance.PlayerData.GetBool("Connected"))
        {
            List<ScoreData> list = Base.Instance.FriendsData.GetScoreData(StationName);
            string fbId = Base.Instance.PlayerData.GetString("FBID");
            // The player's place among the first three friend scores maps to GoldMedal,
            // SilverMedal or BronzeMedal in enum order. Any other place stays NoMedal.
            for (int i = 0; i < list.Count && i < 3; i++)
            {
                if (list[i].FBID == fbId)
                {
                    medalIndex = i;
                    break;
                }
            }
        }

        // NoMedal, index 3, hides the image when only three sprites are set.
        if (medalIndex < medalImgs.Count)
        {
            medalObj.sprite = medalImgs[medalIndex];
            medalObj.gameObject.SetActive(true);
        }
        else
        {
            medalObj.sprite = null;
            medalObj.gameObject.SetActive(false);
        }

        UpdateFBFriend();
    }

    private void UpdateFBFriend()
    {
        // Inactive cells are included, so cells turned off earlier and clones made earlier are
        // reused.
        FBProfileUI[] fbStageCells = fbFriendRoot.GetComponentsInChildren<FBProfileUI>(true);
        if (fbStageCells.Length <= 0)
        {
            Debug.LogWarning("No FB Profile UI");
            return;
        }

        List<string> fidList = StationManager.Instance.GetFriendStageProgress(StationName);

        int shownIndex = 0;
        int fbStageCellsIndex = 0;
        for (; shownIndex < fidList.Count; shownIndex++)
        {
            // Friends with no loaded profile texture are skipped and take no cell.
            Texture2D texture = Base.Instance.FriendsData.GetProfileTexture(fidList[shownIndex]);
            if (texture != null)
            {
                FBProfileUI profileUI;
                if (fbStageCellsIndex < fbStageCells.Length)
                {
                    profileUI = fbStageCells[fbStageCellsIndex];
                    fbStageCellsIndex++;
                }
                else
                {
                    // Extra cells are cloned from the first and parented under fbFriendRoot, so
                    // the next call finds them.
                    RectTransform rt = Instantiate(fbStageCells[0].gameObject).GetComponent<RectTransform>();
                    rt.SetParent(fbFriendRoot);
                    rt.SetDefaultScale();
                    profileUI = rt.GetComponent<FBProfileUI>();
                }

                profileUI.Set(texture, string.Empty, 0);
            }
        }

        // Cells left over after the last friend are turned off.
        for (; fbStageCellsIndex < fbStageCells.Length; fbStageCellsIndex++)
        {
            fbStageCells[fbStageCellsIndex].SetOff();
        }
    }

    #region button event
    public void OnPointerDown()
    {
        ignoreClick = false;
        // The listener is removed in OnPointerUp, so only pans during this press set ignoreClick.
        Camera.main.GetComponent<CameraController>().OnPanUpdate.AddListener(OnPanUpdate);
    }

    public void OnPointerUp()
    {
        Camera.main.GetComponent<CameraController>().OnPanUpdate.RemoveListener(OnPanUpdate);
    }

    public void OnPanUpdate()
    {
        ignoreClick = true;
    }

    public void OnStationClick()
    {
        if(Hero.Instance.IsMoving || ignoreClick)
        {
            ignoreClick = false;
            return;
        }

        // This uses the GameObject name, which SetStationParams in StationManager sets to the
        // station name. Open returns false unless StationManager is idle, and only then does the
        // Hero jump.
        if(StationManager.Instance.Open(name))
        {
            StationInfo info = new StationInfo();
            info.Name = name;
            info.Position = transform.position;
            Hero.Instance.Jump(info);
        }
        ignoreClick = false;
    }

    public void OnStationUnlockFinish()
    {
        StationManager.Instance.Open(StationName);
        Hero.Instance.UnlockInput();
    }
    #endregion
}
