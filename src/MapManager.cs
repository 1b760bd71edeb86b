/*
 * Streams the current map's background as numbered tile sprites around the camera, and picks which
 * map and station the player is on. When the Hero raises Init, OnHeroInit sizes the texture table
 * and enters Init. Each frame in Init and Idle, UpdateTextures keeps PreloadNum tiles either side
 * of the camera's tile, destroying tiles that leave that window and starting Add for tiles that
 * enter it. Init moves to Idle, raising IdleEntered, when the window's tiles have all loaded, as
 * checked in Init_Update. Map, GetMap and CheckMap choose the map from stage progress and keep
 * StationManager.CurrentStation inside it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using MonsterLove.StateMachine;
using UnityEngine.Events;

public class MapManager : StateBehaviour
{
    public enum State
    {
        Init,
        Idle
    }

    /// <summary>
    /// A null entry means that tile's texture is not loaded, or is still loading.
    /// </summary>
    private Dictionary<int, Texture2D> textures;

    /// <summary>
    /// Bounds of the tile window now kept. Starting at -1 lets the first update add the whole new
    /// window.
    /// </summary>
    private int bottom;
    private int top;
    private int topCap;
    public int PreloadNum = 1;

    public readonly float TileSize = 10.24f;

    private static string map = string.Empty;
    public static string Map
    {
        set
        {
            map = value;
            // Stations of ex, main and teach start with b, s and a. Since && binds tighter than
            // ||, any other map value, even an empty one, is stored without moving the station.
            if (map == "ex" && !StationManager.CurrentStation.StartsWith("b") || map == "main" && !StationManager.CurrentStation.StartsWith("s") || map == "teach" && !StationManager.CurrentStation.StartsWith("a"))
            {
                StageData stageData = Base.Instance.PlayerData.Stage;
                List<string> stationList = Maps.Dict[map].StationNames;
                string defaultStation = stationList[0];
                // defaultStation follows the last station that is not locked, and the player is put
                // there, so with stations open, open, locked the second is chosen. If no station is
                // locked, the last one is.
                foreach (string s in stationList)
                {
                    if (stageData.GetState(s) == StageState.Lock)
                    {
                        break;
                    }
                    else
                    {
                        defaultStation = s;
                    }
                }
                StationManager.CurrentStation = defaultStation;
            }
        }
        get
        {
            return map;
        }
    }

    public static MapManager Instance { private set; get; }

    public static event UnityAction IdleEntered;

    private void Awake()
    {
        Instance = this;
        textures = new Dictionary<int, Texture2D>();
    }

    private void OnEnable()
    {
        Hero.Instance.Init += OnHeroInit;
    }

    private void OnDisable()
    {
        Hero.Instance.Init -= OnHeroInit;
    }

    private void Start()
    {
        bottom = -1;
        top = -1;
        topCap = 0;

        Initialize<State>();
    }

    private void OnHeroInit()
    {
        int tileCount = Maps.Dict[Map].TileCount;
        topCap = tileCount - 1;
        for (int i = 0; i < tileCount; i++)
        {
            textures[i] = null;
        }

        ChangeState(State.Init);
    }

    private void Init_Update()
    {
        UpdateTextures();
        // Idle needs a window of at least two tiles, with top above zero and every tile loaded.
        if (top > bottom && top > 0)
        {
            bool allLoad = true;
            for (int i = bottom; i <= top; i++)
            {
                if (textures[i] == null)
                {
                    allLoad = false;
                    break;
                }
            }

            if (allLoad)
            {
                ChangeState(State.Idle);
            }
        }
    }

    private void Idle_Enter()
    {
        if (IdleEntered != null)
        {
            IdleEntered();
        }
    }

    private int GetIndex()
    {
        // A camera 25 units above this object gives 25 / 10.24 = 2.44, which is tile 2. Abs treats
        // a camera below this object the same as one above.
        return Mathf.FloorToInt(Mathf.Abs(Camera.main.transform.position.y - transform.position.y) / TileSize);
    }

    private void UpdateTextures()
    {
        int index = GetIndex();
        // With PreloadNum 1 and camera tile 2, the window is tiles 1 to 3, clamped to 0 and topCap
        // at the ends.
        int bot = index - PreloadNum;
        if (bot < 0) bot = 0;
        int tp = index + PreloadNum;
        if (tp > topCap) tp = topCap;

        // Tiles that are in both the old and the new window are neither destroyed nor reloaded.
        for (int i = bottom; i <= top; i++)
        {
            if (i < bot || i > tp)
            {
                Remove(i);
            }
        }

        for (int i = bot; i <= tp; i++)
        {
            if (!(i >= bottom && i <= top))
            {
                StartCoroutine(Add(i));
            }
        }

        top = tp;
        bottom = bot;
    }

    private void Idle_Update()
    {
        UpdateTextures();
    }

    IEnumerator Add(int i)
    {
        GameObject child = new GameObject(Map + i.ToString("00"));
        // Tiles stack upward and each is centred in its slot: tile 0 sits at y 5.12 and tile 1 at
        // 15.36.
        float y = (i + 0.5f) * TileSize;
        child.transform.SetParent(transform);
        child.transform.localPosition = new Vector3(0f, y, 1f);

        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync("images", Map + i.ToString("00"), typeof(Texture2D));
        yield return request;
        // This is true once Remove has destroyed the child during the load, so the texture is
        // dropped instead of shown.
        if (child == null)
        {
            Resources.UnloadUnusedAssets();
            yield break;
        }
        textures[i] = request.GetAsset<Texture2D>();

        SpriteRenderer sr = child.AddComponent<SpriteRenderer>();
        // At 100 pixels per unit, a texture 1024 pixels tall spans exactly one TileSize.
        sr.sprite = Sprite.Create(textures[i], new Rect(0f, 0f, textures[i].width, textures[i].height), new Vector2(0.5f, 0.5f), 100f);
    }

    private void Remove(int i)
    {
        Transform child = transform.Find(Map + i.ToString("00"));
        if (child)
        {
            Destroy(child.gameObject);
            if (textures[i] != null)
            {
                textures[i] = null;
                Resources.UnloadUnusedAssets();
            }
        }
    }

    /// <summary>
    /// An unknown Map, such as an empty one, becomes main if main's first station is Open.
    /// Otherwise it is teach until teach's last station is Clear, then main. The setter may also
    /// move CurrentStation.
    /// </summary>
    public static Map GetMap()
    {
        if (!Maps.Dict.ContainsKey(Map))
        {
            StageData stage = Base.Instance.PlayerData.Stage;
            List<string> stationsInMainMap = Maps.Dict["main"].StationNames;
            List<string> stationsInTeachMap = Maps.Dict["teach"].StationNames;
            if (stage.GetState(stationsInMainMap[0]) == StageState.Open)
            {
                Map = "main";
            }
            else
            {
                StageState last = stage.GetState(stationsInTeachMap[stationsInTeachMap.Count - 1]);
                if (last != StageState.Clear)
                {
                    Map = "teach";
                }
                else
                {
                    Map = "main";
                }
            }
        }
        return Maps.Dict[Map];
    }

    public static string GetStageMap(string stage)
    {
        foreach (KeyValuePair<string, Map> pair in Maps.Dict)
        {
            if (pair.Value.StationNames.IndexOf(stage) >= 0)
            {
                return pair.Key;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Moves to the next map from settings when the current station is cleared and its locked next
    /// stage lies outside this map.
    /// </summary>
    public static void CheckMap()
    {
        Map = GetStageMap(StationManager.CurrentStation);
        StageState state = Base.Instance.PlayerData.Stage.GetState(StationManager.CurrentStation);

        if (state == StageState.Clear)
        {
            string next = Stages.GetNextStage(StationManager.CurrentStation);
            if (next.Length > 0)
            {
                if (Base.Instance.PlayerData.Stage.GetState(next) == StageState.Lock)
                {

                    if (GetMap().StationNames.IndexOf(next) < 0)
                    {
                        string nextMap = Base.Instance.Settings.GetNextMap(Map);
                        if (nextMap.Length > 0)
                        {
                            Map = nextMap;
                        }
                    }
                }
            }
        }
    }
}
