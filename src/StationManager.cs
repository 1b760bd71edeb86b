/*
 * Keeps the current map's stations on screen, runs the stage panel and tracks friends' progress.
 * Start builds a fixed pool of 2 × HalfDynamicStationInstance + 1 Station objects around the saved
 * current station. As the camera moves, the pool is reassigned to whichever stations lie near it.
 * One additive planet scene per 25 stations is loaded or unloaded to match the stations in use.
 * The Idle and Open states show and hide the stage panel, and Open is entered only from Idle. Data
 * syncs set a flag that a coroutine checks every 0.3 s to rebuild friend data and raise
 * StationDataChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class StationManager : StateBehaviour
{
    public enum State
    {
        Idle,
        Open,
        Close
    }

    public static StationManager Instance { private set; get; }

    [SerializeField]
    private GameObject stationPrefab;

    [SerializeField]
    private StagePanel stagePanel;

    private static string currentStationKey = "CurrentStation";
    /// <summary>
    /// Stored in player data, and saved only when the value actually changes.
    /// </summary>
    public static string CurrentStation
    {
        set
        {
            if (CurrentStation != value)
            {
                Base.Instance.PlayerData.SetString(currentStationKey, value);
                Base.Instance.PlayerData.Save();
            }
        }
        get
        {
            return Base.Instance.PlayerData.GetString(currentStationKey, string.Empty);
        }
    }

    public static event UnityAction IdleEntered;
    public static event UnityAction OpenEntered;

    public UnityEvent StationDataChanged = new UnityEvent();

    private bool needUpdateUI;

    /// <summary>
    /// Index of the station at or just below the camera when the pool was last updated. It starts
    /// at 0.
    /// </summary>
    int cameraStationIndex;
    public int HalfDynamicStationInstance = 6;
    public float StationUpdateThreshold = 9f;
    /// <summary>
    /// Pooled stations. A StationNumber of -1 marks an object as free and inactive.
    /// </summary>
    Station[] stations;
    float lastCameraPositionForStations;

    [SerializeField]
    List<FBProfileUI> clearMapUIList = new List<FBProfileUI>();
    Dictionary<string, List<string>> friendProgress = new Dictionary<string, List<string>>();
    List<string> clearMapFriends = new List<string>();

    string mapName = "main";

    private PlanetSceneStatus[] planetSceneStatus;

    private void Update()
    {
        float currentY = Camera.main.transform.position.y;
        // The walk runs only after the camera has moved more than StationUpdateThreshold, 9 units
        // by default, since the last walk.
        if ((Mathf.Abs(currentY - lastCameraPositionForStations)) > StationUpdateThreshold)
        {
            UpdateDynamicStations();
            lastCameraPositionForStations = currentY;
        }
    }

    private void UpdateDynamicStations()
    {
        int updateIndex = cameraStationIndex;

        var stationPositions = MapManager.GetMap().StationPositions;

        float currentY = Camera.main.transform.position.y;
        float stationPrevY = stationPositions[cameraStationIndex].y;
        // Walks up from the last index while the next station is below the camera. With stations
        // at y 0, 10, 20, 30 and the camera at 25, the result is 2. Past the top, the walk stops
        // at the second-to-last index.
        if (currentY > stationPrevY && cameraStationIndex < stationPositions.Count - 1)
        {
            for (int i = cameraStationIndex + 1; i < stationPositions.Count; i++)
            {
                updateIndex = i - 1;
                if (currentY <= stationPositions[i].y)
                {
                    break;
                }
            }
        }
        else if (currentY < stationPrevY && cameraStationIndex > 0)
        {
            // Walks down until a station lies below the camera. From index 3 with the camera at
            // 15, the result is 1. Below every station, the walk stops at 0.
            for (int i = cameraStationIndex - 1; i > -1; i--)
            {
                updateIndex = i;
                if (currentY > stationPositions[i].y)
                {
                    break;
                }
            }
        }

        if (updateIndex != cameraStationIndex)
        {
            var map = MapManager.GetMap();
            cameraStationIndex = updateIndex;
            // With HalfDynamicStationInstance 6 and index 10, the window is stations 4 to 16,
            // clamped to the map's ends.
            int topIndex = cameraStationIndex + HalfDynamicStationInstance;
            if (topIndex > stationPositions.Count - 1)
                topIndex = stationPositions.Count - 1;
            int bottomIndex = cameraStationIndex - HalfDynamicStationInstance;
            if (bottomIndex < 0)
                bottomIndex = 0;

            // Objects outside the window are freed first so the loop below can reuse them.
            for (int i = 0; i < stations.Length; i++)
            {
                var station = stations[i];
                if (station.StationNumber > topIndex || station.StationNumber < bottomIndex)
                {
                    station.StationNumber = -1;
                    station.gameObject.SetActive(false);
                }
            }

            for (int i = bottomIndex; i <= topIndex; i++)
            {
                Station station = null;
                for (int j = 0; j < stations.Length; j++)
                {
                    if (stations[j].StationNumber == i)
                    {
                        station = stations[j];
                        break;
                    }
                }

                if (station == null)
                {
                    // A station missing from the pool takes the first free object. The pool holds
                    // as many objects as the widest window, so enough are free.
                    for (int j = 0; j < stations.Length; j++)
                    {
                        var item = stations[j];
                        if (item.StationNumber < 0)
                        {
                            SetStationParams(item, i, map);
                            item.gameObject.SetActive(true);
                            break;
                        }
                    }
                }
            }

            UpdatePlanetScenes();
        }
    }

    private void UpdatePlanetScenes()
    {
        bool[] shouldLoad = new bool[planetSceneStatus.Length];
        foreach (Station s in stations)
        {
            // Station 30 marks scene 30 / 25 = 1. Only stations numbered above zero count; free
            // objects are -1.
            if (s.StationNumber > 0)
            {
                int index = s.StationNumber / 25;
                shouldLoad[index] = true;
            }
        }

        for (int i = 0; i < shouldLoad.Length; i++)
        {
            // Scenes still Loading are left alone until their load finishes.
            if (shouldLoad[i] && planetSceneStatus[i] == PlanetSceneStatus.Unloaded)
            {
                StartCoroutine(LoadPlanetScene(i));
            }
            else if (!shouldLoad[i] && planetSceneStatus[i] == PlanetSceneStatus.Loaded)
            {
                UnloadPlanetScene(i);
            }
        }
    }

    private void SetStationParams(Station station, int index, Map map)
    {
        station.name = map.StationNames[index];
        station.transform.SetParent(transform, false);
        station.transform.localScale = Vector3.one;
        station.transform.position = map.StationPositions[index];
        station.StationNumber = index;
        station.StationName = map.StationNames[index];
        station.UpdateStation();
    }

    private string GetPlanetSceneName(int index)
    {
        // Map main with index 1 gives Scenes/Planets/planet_main_01.
        return $"Scenes/Planets/planet_{mapName}_{index.ToString("00")}";
    }

    private void UnloadPlanetScene(int index)
    {
        if (planetSceneStatus[index] == PlanetSceneStatus.Loaded)
        {
            // The scene is marked Unloaded before the call, so later passes treat it as gone at
            // once.
            planetSceneStatus[index] = PlanetSceneStatus.Unloaded;
            SceneManager.UnloadScene(GetPlanetSceneName(index));
        }
    }

    private IEnumerator LoadPlanetScene(int index)
    {
        if (planetSceneStatus[index] == PlanetSceneStatus.Unloaded)
        {
            // The scene is marked Loading before the load starts, so repeated UpdatePlanetScenes
            // calls do not start it twice.
            planetSceneStatus[index] = PlanetSceneStatus.Loading;
            AsyncOperation op = SceneManager.LoadSceneAsync(GetPlanetSceneName(index), LoadSceneMode.Additive);
            yield return op;
            planetSceneStatus[index] = PlanetSceneStatus.Loaded;
        }
    }

    /// <summary>
    /// Handed to the loading controller in Awake. Each frame it unloads every loaded planet scene,
    /// and it ends on the first pass that finds no scene Loading.
    /// </summary>
    private IEnumerator WaitForUnload()
    {
        while (true)
        {
            bool isClear = true;
            for (int i = 0; i < planetSceneStatus.Length; i++)
            {
                PlanetSceneStatus s = planetSceneStatus[i];
                if (s == PlanetSceneStatus.Loading)
                {
                    isClear = false;
                }
                else if (s == PlanetSceneStatus.Loaded)
                {
                    UnloadPlanetScene(i);
                }
            }

            if (isClear)
            {
                break;
            }
            yield return null;
        }
    }

    #region initialize
    private void Awake()
    {
        Base.Instance.LoadingCtrl.WaitForUnload = WaitForUnload;
    }

    private void Start()
    {
        Instance = this;

        // GetMap may change MapManager.Map and CurrentStation, so mapName and stationBeg are read
        // after it.
        Map currentMap = MapManager.GetMap();

        mapName = MapManager.Map;

        int stationBeg = currentMap.StationNames.IndexOf(CurrentStation);
        if (stationBeg < 0)
            stationBeg = 0;

        stations = new Station[HalfDynamicStationInstance * 2 + 1];
        for (int i = 0; i < stations.Length; i++)
        {
            // The pool is centred on the current station. With HalfDynamicStationInstance 6 and
            // station 2, the slots cover indices -4 to 8, and the four below zero are parked as
            // free.
            int index = i + stationBeg - HalfDynamicStationInstance;
            GameObject go = Instantiate(stationPrefab);
            Station station = go.GetComponent<Station>();
            if (index < 0 || index > currentMap.StationNames.Count - 1)
            {
                go.transform.SetParent(transform, false);
                station.StationNumber = -1;
                go.SetActive(false);
            }
            else
            {
                SetStationParams(station, index, currentMap);
            }

            stations[i] = station;
        }

        // Distance is measured from the start station, so the first walk waits until the camera
        // moves StationUpdateThreshold away from it.
        lastCameraPositionForStations = currentMap.StationPositions[stationBeg].y;

        // One scene per 25 stations, the last one possibly part-filled.
        int planetNum = (currentMap.StationNames.Count + 24) / 25;
        // Keeps at least one scene slot for a map with no stations.
        if (planetNum == 0)
        {
            planetNum = 1;
        }
        planetSceneStatus = new PlanetSceneStatus[planetNum];
        for (int i = 0; i < planetSceneStatus.Length; i++)
        {
            planetSceneStatus[i] = PlanetSceneStatus.Unloaded;
        }
        UpdatePlanetScenes();

        // BuildFriendProgress must run before UpdateClearMapFriendUI, which consumes the list it
        // fills.
        BuildFriendProgress();
        UpdateClearMapFriendUI();

        Base.Instance.PlayerData.SyncSuccessEvent.AddListener(SetStationDataChanged);
        Base.Instance.PlayerData.DisconnectSuccessEvent.AddListener(SetStationDataChanged);

        Initialize<State>();
        ChangeState(State.Idle);
        StartCoroutine(UpdateCoroutine());
    }
    #endregion

    private void OnDestroy()
    {
        Base.Instance.PlayerData.SyncSuccessEvent.RemoveListener(SetStationDataChanged);
        Base.Instance.PlayerData.DisconnectSuccessEvent.RemoveListener(SetStationDataChanged);
    }

    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            // Any number of syncs or disconnects within one 0.3 s wait produce a single rebuild
            // and one StationDataChanged.
            if (needUpdateUI)
            {
                BuildFriendProgress();
                UpdateClearMapFriendUI();
                StationDataChanged.Invoke();
                needUpdateUI = false;
            }

            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.3f));
        }
    }

    private void Idle_Enter()
    {
        stagePanel.Close();

        if (IdleEntered != null)
        {
            IdleEntered();
        }
    }

    private void Open_Enter()
    {
        string currentStage = CurrentStation;
        Map map = MapManager.GetMap();

        StageScore score = Base.Instance.PlayerData.Stage.Get(currentStage);
        // Without a stage record, no panel opens and OpenEntered is not raised, though the state
        // stays Open until Close.
        if (score == null)
        {
            return;
        }

        List <ScoreData> list = Base.Instance.FriendsData.GetScoreData(currentStage);

        // The panel gets the station's 1-based number within the map.
        stagePanel.Open(map.StationNames.IndexOf(currentStage) + 1, score, ToCell.GetStageGoals(currentStage), list);

        if (OpenEntered != null)
        {
            OpenEntered();
        }
    }

    #region button event
    public bool Open(string name)
    {
        if (GetState().Equals(State.Idle))
        {
            // CurrentStation is set before ChangeState because Open_Enter reads it.
            CurrentStation = name;
            ChangeState(State.Open);
            return true;
        }
        return false;
    }

    public void Close()
    {
        ChangeState(State.Idle);
    }

    public void Load()
    {
        if (HeartManager.HeartCount > 0)
        {
            Base.Instance.LoadingCtrl.LoadScene("Scenes/game");
        }
        else
        {
            // When no hearts remain, the no-heart dialog opens, and OnNoHeartDialogEnd handles its
            // end once.
            StoreControl.Instance.NoHeartDialog.OnDialogEnd.AddListener(OnNoHeartDialogEnd);
            StoreControl.Instance.NoHeartDialog.Open();
        }
    }

    private void OnNoHeartDialogEnd()
    {
        // The listener is removed first so this handler runs once per dialog. The stage panel is
        // closed and the manager returned to Idle only if hearts are still zero and the panel is
        // on top of the screen stack.
        StoreControl.Instance.NoHeartDialog.OnDialogEnd.RemoveListener(OnNoHeartDialogEnd);
        if (HeartManager.HeartCount <= 0 && ScreenStackManager.Instance.GetTopScreen() == stagePanel.GetComponent<ScreenBehaviour>())
        {
            stagePanel.GetComponent<DialogController>().OnDialogCloseComplete();
            stagePanel.GetComponent<DialogController>().OnDialogNone();
            Close();
        }
    }
    #endregion

    private void BuildFriendProgress()
    {
        friendProgress.Clear();
        clearMapFriends.Clear();

        if (Base.Instance.PlayerData.GetBool("Connected"))
        {
            FriendsData friendsData = Base.Instance.FriendsData;
            List<string> fidList = new List<string>(Base.Instance.PlayerData.GetFriendList().Keys);

            var stationNames = MapManager.GetMap().StationNames;
            string lastStationInMap = stationNames[stationNames.Count - 1];

            foreach (string fid in fidList)
            {
                // Friends with empty progress are skipped. A friend who cleared the map's last
                // station goes to clearMapFriends only if they have a profile texture. All other
                // friends are grouped under their progress stage.
                string stage = friendsData.GetProgress(fid);
                if (stage.Length > 0)
                {
                    if (friendsData.Get(fid).GetState(lastStationInMap) == StageState.Clear)
                    {
                        if (friendsData.GetProfileTexture(fid) != null)
                        {
                            clearMapFriends.Add(fid);
                        }
                    }
                    else
                    {
                        if (!friendProgress.ContainsKey(stage))
                        {
                            friendProgress[stage] = new List<string>();
                        }

                        friendProgress[stage].Add(fid);
                    }
                }
            }
        }
    }

    private void UpdateClearMapFriendUI()
    {
        FriendsData friendsData = Base.Instance.FriendsData;
        int count = 0;
        for (; count < clearMapUIList.Count && clearMapFriends.Count > 0; count++)
        {
            // Picks friends at random without repeats by removing each one chosen. With 5 friends
            // and 3 cells, 3 are shown and 2 stay in the list.
            int k = Random.Range(0, clearMapFriends.Count);
            string fid = clearMapFriends[k];
            clearMapUIList[count].Set(friendsData.GetProfileTexture(fid), string.Empty, 0);
            clearMapFriends.RemoveAt(k);
        }

        for (; count < clearMapUIList.Count; count++)
        {
            clearMapUIList[count].SetOff();
        }
    }

    private void SetStationDataChanged()
    {
        needUpdateUI = true;
    }

    public List<string> GetFriendStageProgress(string stage)
    {
        if (friendProgress.ContainsKey(stage))
        {
            // Returns the stored list itself, so changes a caller makes would alter it. An unknown
            // stage gets a new empty list.
            return friendProgress[stage];
        }

        return new List<string>();
    }

    public void GetPreviousAndCurrentStationInfo(out StationInfo previous, out StationInfo current)
    {
        Map currentMap = MapManager.GetMap();
        int currentIndex = currentMap.StationNames.IndexOf(CurrentStation);
        if (currentIndex < 0)
            currentIndex = 0;

        current = new StationInfo();
        current.Name = currentMap.StationNames[currentIndex];
        current.Position = currentMap.StationPositions[currentIndex];

        // At the first station, previous and current are the same station.
        currentIndex--;
        if (currentIndex < 0)
            currentIndex = 0;
        previous = new StationInfo();
        previous.Name = currentMap.StationNames[currentIndex];
        previous.Position = currentMap.StationPositions[currentIndex];
    }
}
