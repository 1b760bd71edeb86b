/*
 * Runs one stage on screen. It picks the stage (possibly a prerequisite stage in place of the
 * map's current one), builds or resumes the Game from the stage tables, and creates a GameBlock
 * for every non-null grid cell. Drags, drops, taps and hammer hits change the Game first and are
 * then replayed as DOTween sequences on the blocks. TriggerCoroutine repeats game.Trigger until it
 * returns None, animating each result and waiting for it. CheckResult then chooses the win path
 * (WinCoroutine, Win, ShowResultUI) or the loss and add-moves path, and input is held off by
 * lockers that are disposed when their using blocks end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using AssetBundles;

using Tuple = System.Tuple<int, int>;

public partial class GameView : MonoBehaviour, IPointerDownHandler
{
    [Header("UI & Mapping Objects")]
    public StageMusicSettings MusicSettings;
    public SourceSetup SourceSetup;
    public GameObject GameBlockPrefab;
    public TextTweener ScoreTotal;
    public Text StepText;
    public GameTool GameTool;
    public StarProgressUI StarProgress;
    public ResultPanel ResultUI;
    public FadeInOutUI NoMovesHintUI;
    public DialogController AddMovesDialog;
    public LangTextCtrl AddMovesTitle;
    public GameObject FreeMovesUI;
    public WonSplash WonSplash;
    public Transform CrossAnchor;
    public BoostStrikeEffect BoostStrikeEffect;
    public Animator MasterGroupEffectAnimator;
    public GameObject ResistPrefab;
    public GameObject ResistAndForbiddenPrefab;
    public FadeInOutUI HammerForbiddenTip;
    public LangTextCtrl HammerForbiddenTipText;
    public GoalView StarGoalView;
    public GoalView SunGoalView;
    public GoalView MoonGoalView;
    public DialogController RewardDialog;
    public AudioClip RewardDialogSound;
    public Image RewardIcon;
    public LangTextCtrl RewardText;
    public GoalDialog GoalDialog;
    /// <summary>
    /// Extra wait added before the result dialog once a trigger chain ends.
    /// </summary>
    public float TriggerResultDialogDelay;

    [Header("Parameters")]
    public float NoMovesHintUIDelay = 0.3f;
    public float AddMovesDialogDelay = 0.5f;
    public float AddMovesToResultTime = 0.3f;
    public float OnlyStepBonusWinDialogDelay = 1f;

    [Header("Events")]
    public GameViewEvent OnInitialize;
    public OnGameViewLoadStageTexture OnLoadStageTexture;
    public GameViewEvent OnBorderChange;
    public OnGameViewUpdateStep OnUpdateStep;
    public OnGameViewEnableTools OnEnableTools;
    public UnityEvent OnInitialDisplay;
    public UnityEvent OnApplyBoost;
    public UnityEvent OnDisableSource;
    public UnityEvent OnEnableSource;
    public UnityEvent OnBeforeStart;
    public UnityEvent OnBeforeTrigger;
    public UnityEvent OnAfterTrigger;

    private Game resumedGame;
    private SourceSetup.Source[] resumedSources;
    private GameBlock[,] array;
    /// <summary>
    /// The two drag preview blocks. Both are shown or hidden together, and IsOverBlocksEnabled
    /// checks only the first.
    /// </summary>
    private GameObject[] overBlocks;
    private List<GameBlock> powerIndicators;
    /// <summary>
    /// Blocks whose powers fire next; RemoveFirstPower takes one from the front for each power
    /// result.
    /// </summary>
    private List<GameBlock> powerBlocks;
    /// <summary>
    /// Set when this run plays a prerequisite stage in place of the map's stage; empty for a main
    /// stage.
    /// </summary>
    private string targetStageName;
    /// <summary>
    /// 1-based position in the map's station list; 0 if the name is not found, since IndexOf
    /// returns -1.
    /// </summary>
    private int stageNumber = 1;
    private string stageName;
    [NonSerialized]
    private Game game;
    private Boost boost;
    private bool hasTutor;
    /// <summary>
    /// Set by CheckResult or WinNow. While it is true, Trigger runs in winning mode and Win is
    /// allowed to proceed.
    /// </summary>
    private bool isWinning = false;
    /// <summary>
    /// Set by OnAddFreeMovesDialogEnd and polled by ShowResultUI while the add-moves dialog is
    /// open.
    /// </summary>
    private bool lastConfirm;
    private bool freeStage;
    /// <summary>
    /// Reward item name and count parsed from the stage's reward field; a count of 0 means no
    /// reward.
    /// </summary>
    private string reward;
    private int rewardCount;
    /// <summary>
    /// Highest final combo number of any trigger chain, reported with the stage result.
    /// </summary>
    private int maxCombo;
    /// <summary>
    /// -1 means a video was used, 0 that none is known, 1 that one is ready; HadAdsVideo reads the
    /// -1 state.
    /// </summary>
    private int hasAdsVideo;
    /// <summary>
    /// Set by Win; Restart and Back consume it to show the rating pop-up once before acting.
    /// </summary>
    private bool hasRate;

    public GameBlock[,] GameBlocks { get { return array; } }
    public bool IsResumed { get; private set; }
    public bool HasWon { get; private set; }
    public bool BoostHasApplied { get; private set; }
    public bool IsFree { get { return freeStage; } }
    public bool HadAdsVideo { get { return hasAdsVideo < 0; } }

    public string GetStageName() { return stageName; }
    /// <summary>
    /// Static, so it survives the scene reload that DoRestart starts. It is set just before that
    /// reload and read and cleared by the next InitializeStageName.
    /// </summary>
    private static bool skipPreStage = false;

    private StageState GetStageState() { return Base.Instance.PlayerData.Stage.GetState(stageName); }
    /// <summary>
    /// Keeps a name already set by Resume and otherwise takes the map's current station.
    /// </summary>
    private void InitializeStageName()
    {
        // Stage Name
        if (string.IsNullOrEmpty(stageName))
        {
            stageName = StationManager.CurrentStation;
            // An uncleared stage listed in Prerequisites.Targets is swapped for the stage at the
            // same index in Prerequisites.List, and the original becomes targetStageName. If
            // Targets[2] is the current station, List[2] is played.
            if (!skipPreStage && GetStageState() != StageState.Clear)
            {
                Prerequisites p = Base.Instance.Settings.Prerequisites;
                int index = Array.IndexOf(p.Targets, stageName);
                if (index >= 0)
                {
                    targetStageName = stageName;
                    stageName = p.List[index];
                }
            }
        }
        // Stage Number
        if (string.IsNullOrEmpty(targetStageName))
            stageNumber = MapManager.GetMap().StationNames.IndexOf(stageName) + 1;
        else
            stageNumber = MapManager.GetMap().StationNames.IndexOf(targetStageName) + 1;

        // Cleared after one use, so only the load right after DoRestart skips the redirect.
        skipPreStage = false; // recovery
    }

    private GameBlock GenerateBlock(int i, int j, string prefix, bool withCell = true)
    {
        GameObject instance = Instantiate(GameBlockPrefab);
        instance.SetActive(true);
        // Names look like GameBlock3-4.
        instance.name = prefix + i + "-" + j;
        instance.transform.SetParent(transform, false);

        var block = instance.GetComponent<GameBlock>();
        block.SetIndex(i, j);
        // Blocks made without a cell, like the drag previews and power indicators, get their
        // sprite from the caller.
        if (withCell)
            block.Initialize(game.Grid.Cells[i, j]);

        return block;
    }

    private void Align()
    {
        // Into 8x8 length of array size
        Vector2 max = new Vector2(Single.NegativeInfinity, Single.NegativeInfinity);
        Vector2 min = new Vector2(Single.PositiveInfinity, Single.PositiveInfinity);

        // The view moves so the middle of the blocks' bounding box lands on the board center.
        // Blocks spanning x 0.74 to 10.4 have their middle at 5.57.
        ForEach.InGrid<GameBlock>(array, (block, i, j) =>
        {
            if (block == null) return;
            Vector3 localPos = block.transform.localPosition;

            if (localPos.x > max.x) max.x = localPos.x;
            if (localPos.y > max.y) max.y = localPos.y;
            if (localPos.x < min.x) min.x = localPos.x;
            if (localPos.y < min.y) min.y = localPos.y;
        });

        Vector2 center = (max + min) / 2;
        Vector3 diff = new Vector2(Constants.BoardHorizontalCenter, Constants.BoardVerticalCenter) - center;
        transform.localPosition += diff;
    }

    /// <summary>
    /// Called from GameKeeper before Start, so it only stages data: Initialize uses resumedGame and
    /// resumedSources and clears them, and the stage name set here makes InitializeStageName skip
    /// its lookup.
    /// </summary>
    public void Resume(GameKeeper.Record r)
    {
        IsResumed = true;

        // Stage
        stageName = r.StageName;
        Prerequisites p = Base.Instance.Settings.Prerequisites;
        // A saved prerequisite stage is mapped back to the target it stands in for.
        int index = Array.IndexOf(p.List, stageName);
        if (index >= 0)
            targetStageName = p.Targets[index];
        stageNumber = MapManager.GetMap().StationNames.IndexOf(stageName) + 1; // Stage Number

        // Game
        resumedGame = r.Game;
        resumedSources = r.Sources;
        HasWon = r.HasWon;
        BoostHasApplied = r.BoostHasApplied;
        boost = r.Boost;
        // ShuffleBoost is a flag in GameTool, so a saved 1 sets it and a saved 0 leaves it as it
        // is.
        GameTool.AddToolNumber(GameToolType.ShuffleBoost, r.BoostShuffleCount);
        // Marks the video as used so it is not offered again.
        if (r.HadAdsVideo) hasAdsVideo = -1;

        // UI
        OptionUI.Instance.SetTitle(stageNumber);
    }

    private void ChangeScene(string name)
    {
        AdManager adManager = Base.Instance.GetComponent<AdManager>();
        adManager.HideBanner();
        Base.Instance.LoadingCtrl.LoadScene(name);
    }

    private void PlayStageMusic(string background)
    {
        // Falls back to the first setting when no entry matches the background.
        StageMusicSetting setting = MusicSettings.Settings[0];
        foreach (var s in MusicSettings.Settings)
        {
            if (s.Background == background)
            {
                setting = s;
                break;
            }
        }
        Base.Instance.SoundControl.BGMPlayer.Play(setting.Primary, setting.Secondary, true);
    }

    void Start()
    {

        Tracker.LogScreen("Game");
        // Blocks read this shared animator when their group overlay turns on.
        GameBlock.MasterGroupEffectAnimator = MasterGroupEffectAnimator;

        // Listeners run before the stage is chosen or the board is built.
        OnBeforeStart.Invoke();

        Base.Instance.LoadingCtrl.LoadingUIComplete();
        Base.Instance.GetComponent<AdManager>().ShowBanner();

        // Stage
        InitializeStageName();
        if (IsResumed)
            Tracker.LogEvent("Stage Resume", new Dictionary<string, string>() { { "Stage", stageName } });
        else
            Tracker.LogEvent("Stage Start", new Dictionary<string, string>() { { "Stage", stageName } });

        // Initialize
        Initialize();

        // Tutor
        TutorManager.Name = stageName;
        // A tutorial exists when a scene named after the stage can be loaded. That scene is
        // stacked on this one, and the grid's power thresholds are hooked to TutorManager.
        if (Application.CanStreamedLevelBeLoaded("Scenes/Tutorials/" + stageName))
        {
            hasTutor = true;
            TutorManager.SetPowerThresholds += game.Grid.SetPowerThresholds;
            string tutorName = "Scenes/Tutorials/" + stageName;
            Base.Instance.LoadingCtrl.StackScene(tutorName);
        }
        else
            hasTutor = false;

        // Indicators
        powerIndicators = new List<GameBlock>();
        powerBlocks = new List<GameBlock>();

        // Boost Blocks
        overBlocks = new GameObject[2];
        // Two hidden preview blocks show where a dragged pair would land. They have no cell and
        // are moved by SetIndex.
        for (int i = 0; i < 2; ++i)
        {
            var overBlock = GenerateBlock(0, i, "OverBlock", false);
            overBlock.GetComponent<SpriteRenderer>().sprite = BlockSprites.Instance.GetSprite("over");
            overBlock.gameObject.SetActive(false);
            overBlocks[i] = overBlock.gameObject;
        }

        // Main
        array = new GameBlock[game.Grid.Width, game.Grid.Height];
        ForEach.InGrid<Cell>(game.Grid.Cells, (cell, i, j) =>
        {
            if (cell != null)
            {
                array[i, j] = GenerateBlock(i, j, "GameBlock", true);
                // Blocks stay hidden until GrowAllBlocks shows them in InitialDisplay.
                array[i, j].gameObject.SetActive(false);
            }
        });

        // Align
        Align();

        // Stage Number
        OptionUI.Instance.SetTitle(stageNumber);

        OnBorderChange.Invoke(this);
        OnInitialize.Invoke(this);
    }

    public void WinNow()
    {
        // Forces the win path without checking the grid.
        isWinning = true;
        Win(0);
    }

    private void FulfillRandoms(Grid grid)
    {
        ToCell.FulfillRandoms(grid, SourceSetup);
    }

    private IEnumerator LoadStageTexture(string textureName)
    {
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync("images", textureName, typeof(Texture2D));
        yield return request;

        Texture2D stageTexture = request.GetAsset<Texture2D>();
        OnLoadStageTexture.Invoke(stageTexture);
    }

    private void Initialize()
    {
        // Stage settings are read by key from this row, and a missing key throws.
        Dictionary<string, string> s = Stages.Dict[stageName];
        // Free stages skip the add-moves offer and the out-of-steps check, and GameKeeper never
        // saves them.
        freeStage = s["free_stage"] == "1";

        // reward
        string rewardString = s["reward"];
        if (!string.IsNullOrEmpty(rewardString))
        {
            // The reward is written as name+count, so x+3 gives reward x and rewardCount 3.
            var rewards = rewardString.Split('+');
            reward = rewards[0];
            rewardCount = Convert.ToInt32(rewards[1]);
        }

        // Grid
        Board b = Boards.Dict[s["board"]];
        int[,] layout = b.Layout;
        
        StartCoroutine(LoadStageTexture(s["background"]));
        PlayStageMusic(s["background"]);

        // SourceSetup
        string limit_color = s["limit_color"];
        SourceSetup.PreInitialize(limit_color);

        int maxStep = 0;
        // A missing, unparsable or zero max_block gives 99 steps.
        int.TryParse(s["max_block"], out maxStep);
        if (maxStep == 0) maxStep = 99;

        // Index 0 is a zero threshold in front of the three star scores.
        int[] stars = { 0, Convert.ToInt32(s["star1"]), Convert.ToInt32(s["star2"]), Convert.ToInt32(s["star3"]) };
        // A resumed game is used once and then forgotten; otherwise a new game is built from the
        // board layout.
        if (resumedGame != null)
        {
            game = resumedGame;
            resumedGame = null;
        }
        else
        {
            game = new Game(
                (i, j) => { return ToCell.From(layout[i, j]); },
                FulfillRandoms,
                maxStep,
                stars
            );
        }
        string sourceSetup = s["source_setup"];
        string disableSource = s["disable_slot"];
        string specialGen = s["special_gen"];
        string specialGenRate = s["special_gen_rate"];
        SourceSetup.Initialize(
            sourceSetup, 
            disableSource, 
            specialGen, 
            specialGenRate, 
            resumedSources, 
            game.Grid);
        resumedSources = null;

        // Star Progress
        StarProgress.Initial(stars);

        // Step
        UpdateStep();

        ScoreTotal.SetNumber(game.Score.Total);

        // Tools start disabled; InitialDisplay enables them from the stage settings.
        OnEnableTools.Invoke(false, false);
    }

    private Tuple GetBlockIndexByLocal(Vector2 local)
    {
        float t;
        float u;
        return this.GetBlockIndexByLocal(local, out t, out u);
    }

    private Tuple GetBlockIndexByLocal(Vector2 local, out float fi, out float fj)
    {
        // Floors the local point divided by the cell pitch, so (3.5, 4.88) gives 2.53 and 3.53,
        // which are cells 2 and 3; points left of or below the board give negative indices.
        fi = local.x / 1.38f;
        fj = local.y / 1.38f;
        int i = (int)Mathf.Floor(fi);
        int j = (int)Mathf.Floor(fj);
        return new Tuple(i, j);
    }

    private bool CheckSource(int i, int j, int k, int l)
    {
        Cell fc = game.Grid.Cells[i, j];
        Cell tc = game.Grid.Cells[k, l];

        // Both target cells must exist and have HitPoint 0.
        if (fc != null && fc.HitPoint == 0 && tc != null && tc.HitPoint == 0)
            return true;

        return false;
    }

    /// <summary>
    /// Turns a world drop point into the two grid cells that a vertical or horizontal two-cell
    /// source would cover, pulling points up to half a cell outside an edge back onto the board. It
    /// invokes call with (i, j, k, l) only when both cells pass CheckSource, and returns call's
    /// result, or false.
    /// </summary>
    private bool DragDropHelper(Vector2 sourcePosition, bool isVertical, Func<int, int, int, int, bool> call)
    {
        Vector2 fromView = transform.InverseTransformPoint(sourcePosition);
        float w = game.Grid.Width;
        float h = game.Grid.Height;
        if (isVertical)
        {
            // The upward shift of half a block plus half a gap makes the point select the upper
            // cell of the vertical pair; the lower one is j - 1.
            Vector2 mousePosition = new Vector2(fromView.x, fromView.y + Constants.BlockGapHalf + Constants.BlockSizeHalf);

            float fi;
            float fj;
            Tuple ij = GetBlockIndexByLocal(mousePosition, out fi, out fj);
            int i = ij.Item1;
            // fi in (-0.5, 0) snaps to column 0 and fi in [w, w + 0.5) to the last column. Rows
            // snap at the top in the same way, and fj in (0.5, 1) becomes row 1 so the pair still
            // fits with row 0 below it.
            if (fi < 0 && fi > -0.5f)
                i = 0;
            else if (fi >= w && fi < w + 0.5f)
                i = game.Grid.Width - 1;

            int j = ij.Item2;
            if (fj >= h && fj < h + 0.5f)
                j = game.Grid.Height - 1;
            else if (fj < 1 && fj > 0.5f)
                j = 1;

            // The upper cell must lie in rows 1 to 7 and columns 0 to 7.
            if (i >= 0 && i < 8 && j > 0 && j < 8 && CheckSource(i, j, i, j - 1))
            {
                return call.Invoke(i, j, i, j - 1);
            }
        }
        else
        {
            // The left shift makes the point select the left cell of the horizontal pair; the
            // right one is i + 1.
            Vector2 mousePosition = new Vector2(fromView.x - Constants.BlockGapHalf - Constants.BlockSizeHalf, fromView.y);
            float fi;
            float fj;
            Tuple ij = GetBlockIndexByLocal(mousePosition, out fi, out fj);

            int i = ij.Item1;
            // At the right edge, fi in [w - 1, w - 0.5) snaps to w - 2, so the pair's right cell
            // is the last column.
            if (fi < 0 && fi > -0.5f)
                i = 0;
            else if (fi >= w - 1 && fi < w - 0.5f)
                i = game.Grid.Width - 2;

            int j = ij.Item2;
            if (fj < 0 && fj > -0.5f)
                j = 0;
            else if (fj >= h && fj < h + 0.5f)
                j = game.Grid.Height - 1;

            // The left cell must lie in columns 0 to 6 and rows 0 to 7.
            if (i >= 0 && i < 7 && j >= 0 && j < 8 && CheckSource(i, j, i + 1, j))
            {
                return call.Invoke(i, j, i + 1, j);
            }
        }

        return false;
    }

    private void EnableOverBlocks(int i, int j, int k, int l)
    {
        if (!IsOverBlocksEnabled())
        {
            overBlocks[0].SetActive(true);
            overBlocks[1].SetActive(true);
        }
        overBlocks[0].GetComponent<GameBlock>().SetIndex(i, j);
        overBlocks[1].GetComponent<GameBlock>().SetIndex(k, l);
    }

    private void DisableOverBlocks()
    {
        if (IsOverBlocksEnabled())
        {
            overBlocks[0].SetActive(false);
            overBlocks[1].SetActive(false);
        }
    }

    private bool IsOverBlocksEnabled()
    {
        // Both previews are always toggled together, so the first stands for both.
        return overBlocks[0].activeSelf;
    }

    public void OnSourceDrag(Vector2 sourcePosition, bool isVertical)
    {
        // A tutorial can veto a target; when no target is accepted, the previews are hidden.
        bool foundTarget = DragDropHelper(sourcePosition, isVertical, delegate(int i, int j, int k, int l) {
            if(hasTutor && !TutorManager.Instance.Droppable(i, j, k, l))
            {
                return false;
            }

            EnableOverBlocks(i, j, k, l);
            return true;
        });

        if(!foundTarget)
            DisableOverBlocks();
    }

    public bool OnSourceDrop(Vector2 sourcePosition, Cell[] cells, bool isVertical)
    {
        // Only a drag that ended with the previews shown can drop, and the drop point is then
        // resolved again.
        if (IsOverBlocksEnabled())
        {
            return DragDropHelper(sourcePosition, isVertical, delegate(int i, int j, int k, int l)
            {
                // The previews hide before the tutorial check, so a refused drop clears them too.
                DisableOverBlocks();
                if (hasTutor && !TutorManager.Instance.Droppable(i, j, k, l, true))
                {
                    return false;
                }
                // cells[0] goes to (i, j) and cells[1] to (k, l).
                game.Grid.PlaceCell(i, j, cells[0], k, l, cells[1]);

                // Halo occurs after Placement
                if (cells[0].Color == Cell.Colors.Halo)
                    array[i, j].UpdateWithoutEffect(game.Grid.Cells[i, j]);
                if (cells[1].Color == Cell.Colors.Halo)
                    array[k, l].UpdateWithoutEffect(game.Grid.Cells[k, l]);

                // Compute runs after any halo cells are shown. Then the step is counted and the
                // placement is animated around the pair's midpoint, so (3, 4) and (3, 3) give (3,
                // 3.5).
                game.Grid.Compute();
                game.Step++;
                StartCoroutine(UpdateArrayOnPlacingCoroutine(new Vector2((i + k) / 2.0f, (j + l) / 2.0f)));
                GoalViewsIncrement(cells);
                UpdateStep();
                EffectHub.Instance.PlayPlacementSound();
                return true;
            });
        }

        // since no target was found it won't be placed, just return false and let DragControl move it back to it's original position
        return false;
    }

    public void OnSourceUpdate()
    {
        // Sources changing count as a check for both win and loss after the add-moves delay.
        CheckResult(AddMovesDialogDelay, false, true);
    }

    public int GetStepLeft()
    {
        return game.MaxStep - game.Step;
    }

    private void TweenStep(int target, float duration, float delay = 0)
    {
        // The current number is read back from the text on each update, so StepText must hold an
        // integer.
        DOTween.To(() => Convert.ToInt32(StepText.text), (x) => { StepText.text = x.ToString(); }, target, duration).SetDelay(delay);
    }
    public void UpdateStep()
    {
        int step = GetStepLeft();
        StepText.text = step.ToString();
        OnUpdateStep.Invoke(game.Step, game.MaxStep);
    }


    private IEnumerator UpdateArrayOnPlacingCoroutine(Vector2 place)
    {
        // The view's collider stays locked until the placement sequence plus PlaceCellTime has
        // completed, because the locker is disposed when the using block ends after the wait.
        using (var cl = new ComponentLocker(GetComponent<Collider2D>()))
        {
            var seq = DOTween.Sequence();
            UpdateArrayOnPlacing(seq, place);
            seq.AppendInterval(EffectHub.Instance.PlaceCellTime);
            yield return seq.WaitForCompletion();
        }
    }

    private IEnumerator UpdateArrayOnClearCoroutine(float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        using (var cl = new ComponentLocker(GetComponent<Collider2D>()))
        {
            var seq = DOTween.Sequence();
            UpdateArrayOnClear(seq, null);
            seq.AppendInterval(EffectHub.Instance.PlaceCellTime);
            yield return seq.WaitForCompletion();
        }
    }

    private IEnumerator UpdateArrayOnExternalHitCoroutine(float delay)
    {
        // The delay lets the strike effect land before the board shows the hit.
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        using (var cl = new ComponentLocker(GetComponent<Collider2D>()))
        {
            var seq = DOTween.Sequence();
            UpdateArrayOnExternalHit(seq);
            seq.AppendInterval(EffectHub.Instance.PlaceCellTime);
            yield return seq.WaitForCompletion();
        }
    }

    private int GetDeltaInGrid(int x, int y, int i, int j)
    {
        // Manhattan distance: from (3, 3) to (3, 6) is 3.
        return Math.Abs(x - i) + Math.Abs(y - j);
    }

    private float[,] GetCrossDelays(TriggerResult result)
    {
        // Only Cross results get delays, which grow with each cell's grid distance from the power.
        // A power at (3, 3) with CrossClearDelay 0.05 gives cell (3, 6) a delay of 0.15, and cells
        // the cross walk does not visit stay 0. Other kinds return null, meaning no stagger.
        if (result.Kind == TriggerResult.Kinds.Cross)
        {
            float[,] delays = new float[game.Grid.Width, game.Grid.Height];
            var power = result.Power;
            int x = power.X;
            int y = power.Y;
            ForEach.InCross<GameBlock>(array, (block, i, j) =>
            {
                float delta = GetDeltaInGrid(x, y, i, j);
                delays[i, j] = delta * EffectHub.Instance.CrossClearDelay;
            }, x, y, 0, 0);
            return delays;
        }
        return null;
    }

    private Text GeneratePop(GameObject prefab, string text, float offset, GameObject parent)
    {
        GameObject po = Instantiate(prefab);
        po.transform.SetParent(parent.transform, false);
        po.transform.localPosition = new Vector3(0, offset, 0);

        // The pop prefab needs a child named Text.
        Text popText = po.transform.Find("Text").GetComponent<Text>();
        popText.text = text;

        return popText;
    }
    private void AnimatePop(float delay, float show, float stay, float fade, Text pop, Sequence seq)
    {
        Sequence popSeq = DOTween.Sequence();

        popSeq.AppendInterval(delay);

        // Scales in from almost nothing, holds for stay, then fades the text to clear.
        popSeq.Append(DOTween.To(() => pop.transform.localScale, (x) => { pop.transform.localScale = x; }, new Vector3(0.002f, 0.002f, 1), show).From());
        popSeq.AppendInterval(stay);
        popSeq.Append(DOTween.To(() => pop.color, (x) => { pop.color = x; }, Color.clear, fade));
        new TweenEffect(popSeq).Queue(seq);
    }

    private void PopScore(TriggerResult result, Sequence seq)
    {
        int i = 0;
        int j = 0;
        if (result.Kind == TriggerResult.Kinds.Group)
        {
            // While winning, group results get no pop; only power results show their score.
            if (isWinning)
                return;
            i = result.Center.Item1;
            j = result.Center.Item2;
        }
        else
        {
            var power = result.Power;
            i = power.X;
            j = power.Y;
        }

        EffectHub ehub = EffectHub.Instance;

        GameObject popGroup = new GameObject("Pop");
        popGroup.transform.SetParent(gameObject.transform, false);
        // The pop group sits PopShift above the cell's center.
        popGroup.transform.localPosition = GameBlock.ComputeLocalPosition(i, j) + new Vector3(0, ehub.PopShift, 0);

        // During the win only the score pops; otherwise the combo pops first and the score
        // follows, shifted by ScoreShift and later by ScoreDelay.
        if (isWinning)
        {
            Text popScore = GeneratePop(ehub.PopScore, "+" + result.Score, 0f, popGroup);
            AnimatePop(ehub.PopDelay, ehub.ScoreShowTime, ehub.ScoreStayTime, ehub.ScoreFadeTime,
                popScore, seq);
        }
        else
        {
            Text popCombo = GeneratePop(ehub.PopCombo, "Combo " + result.ComboNo, 0f, popGroup);
            AnimatePop(ehub.PopDelay, ehub.ComboShowTime, ehub.ComboStayTime, ehub.ComboFadeTime,
                popCombo, seq);

            Text popScore = GeneratePop(ehub.PopScore, "+" + result.Score, ehub.ScoreShift, popGroup);
            AnimatePop(ehub.PopDelay + ehub.ScoreDelay, ehub.ScoreShowTime, ehub.ScoreStayTime, ehub.ScoreFadeTime,
                popScore, seq);
        }
        // The whole group drifts up once the combo has popped in, and it is destroyed after the
        // hub's total pop time.
        Tween moveTween = popGroup.transform.DOLocalMoveY(popGroup.transform.localPosition.y + ehub.PopMoveDistance, ehub.PopMoveTime)
                .SetDelay(ehub.PopDelay + ehub.ComboShowTime);
        new TweenEffect(moveTween).Queue(seq);
        Destroy(popGroup, ehub.GetPopTotalTime());
    }

    private IEnumerator WinCoroutine(float delay)
    {
        // The splash runs only on the first win; later calls go straight to the triggers.
        if (!HasWon)
        {
            using (var cl = new EventSystemLocker())
            {
                GameTool.SetInUseTool(string.Empty);
                yield return new WaitForSeconds(delay);

                // compute all
                Game clonedGame = new Game(game);
                clonedGame.Grid.FinalCompute();
                TriggerResult r;
                for (r = clonedGame.Trigger(true); r.Kind != TriggerResult.Kinds.None; r = clonedGame.Trigger(true)) ;
                clonedGame.Score.Finalize(clonedGame.Grid.Cells, clonedGame.MaxStep - clonedGame.Step);

                // splash
                yield return StartCoroutine(WonSplash.Splash(clonedGame.Score.Star));
            }
        }

        // Then the real triggers run with isWinning set, and TriggerCoroutine calls Win at the
        // end.
        yield return StartCoroutine(TriggerCoroutine());
    }

    private void PlayCrackSound(TriggerResult result, Sequence seq)
    {
        // Each result plays at most one obstacle sound and one frozen sound, however many such
        // cells it hit.
        foreach (var cell in result.Hits)
        {
            if (cell.IsObstacle())
            {
                seq.AppendCallback(() =>
                {
                    EffectHub.Instance.PlayDelayedObstacleSound(EffectHub.Instance.ObstacleDelay);
                });
                break;
            }
        }
        foreach (var cell in result.Hits)
        {
            if (!cell.IsObstacle() && cell.HitPoint > 1)
            {
                seq.AppendCallback(() =>
                {
                    EffectHub.Instance.PlayDelayedFrozenSound(EffectHub.Instance.FrozenTurnDelay);
                });
                break;
            }
        }
    }

    private IEnumerator TriggerCoroutine()
    {
        OnBeforeTrigger.Invoke();
        // Remembers whether this run disabled the sources, so only this run enables them again.
        bool isSourceDisabled = false;
        float triggerTime = 0;
        int lastComboNo = 0;

        // analytics
        int maxGroupHit = 0;

        using (var cl = new EventSystemLocker())
        {
            TriggerResult result = game.Trigger(isWinning);
            // Sources are disabled only when something will trigger and the no-moves hint is not
            // showing.
            if (result.Kind != TriggerResult.Kinds.None && !NoMovesHintUI.gameObject.activeSelf)
            {
                isSourceDisabled = true;
                OnDisableSource.Invoke();
            }

            bool isFirst = true;
            while (result.Kind != TriggerResult.Kinds.None)
            {
                Sequence seq = DOTween.Sequence();

                // The first-step delay is added once per chain.
                if (isFirst && EffectHub.Instance.TriggerFirstDelay > 0)
                {
                    seq.AppendInterval(EffectHub.Instance.TriggerFirstDelay);
                    isFirst = false;
                }

                float[,] delays = null;

                // Power
                if (result.Kind != TriggerResult.Kinds.Group)
                {
                    Tracker.LogEvent("Use Power", new Dictionary<string, string>() { { "Kind", result.Kind.ToString()}, { "Stage", stageName } }, new Dictionary<string, float>() { { "Hit", result.Hits.Count } });

                    // Each power result uses the oldest entry in powerBlocks.
                    var powerBlock = RemoveFirstPower();
                    delays = GetCrossDelays(result);
                    // The returned value becomes triggerTime, the wait appended at the end of this
                    // step.
                    triggerTime = PlayPowerEffect(result, powerBlock, seq, delays);

                    // game part is done
                }
                else
                {
                    // Group
                    seq.AppendCallback(() => { EffectHub.Instance.PlayGroupSound(result.ComboNo); });
                    PlayCrackSound(result, seq);

                    if (result.Hits.Count > maxGroupHit)
                        maxGroupHit = result.Hits.Count;

                    triggerTime = EffectHub.Instance.GroupTriggerTime;
                }

                // Pop
                PopScore(result, seq);

                // Score
                int score = game.Score.Total;
                // The total is read now, before the next Trigger changes it, and the callback
                // shows it when the sequence reaches this point.
                seq.AppendCallback(() =>
                {
                    ScoreTotal.SetNumber(score);
                    StarProgress.UpdateUI(score);
                });

                // UpdateArrayOnClear returns the holy and shadow chain time, which lengthens this
                // step's final wait.
                triggerTime += UpdateArrayOnClear(seq, delays);

                // Resist
                PlayResist(seq, result, delays);

                // Powers
                UpdatePowers(seq, result, delays);

                // Result
                seq.AppendInterval(triggerTime);
                // The next Trigger waits until this step's sequence, including its final wait, has
                // completed.
                yield return seq.WaitForCompletion();
                lastComboNo = result.ComboNo;
                result = game.Trigger(isWinning);
            }
            Tracker.LogEvent("Trigger", new Dictionary<string, string>() { { "Stage", stageName } }, new Dictionary<string, float>() { { "Group Max", maxGroupHit }, { "Combo", lastComboNo } });

            if (lastComboNo > maxCombo)
                maxCombo = lastComboNo;

            OnAfterTrigger.Invoke();
        }

        // Without any trigger the result is checked at once. Otherwise the wait is the pop time
        // beyond the last step's wait, plus the dialog delay and the goal effects: a pop time of
        // 1.5, triggerTime 0.8, dialog delay 0.3 and two goal effects at 0.2 give 1.4, and a
        // negative sum is clamped to 0.
        float delay = 0;
        if(lastComboNo > 0)
        {
            delay = EffectHub.Instance.GetPopTotalTime() - triggerTime + TriggerResultDialogDelay
                    + GoalEffect.GetAndResetLastGlobalSerial() * EffectHub.Instance.GoalTriggerTime;
        }
        if (delay < 0)
            delay = 0;

        if (isWinning)
        {
            // A win reached with steps left but no trigger wait still pauses for the step bonus.
            if (GetStepLeft() > 0 && delay == 0f)
                delay = OnlyStepBonusWinDialogDelay;
            Win(delay);
        }
        else
            CheckResult(delay, true, true);

        // Sources come back only if this run disabled them and play continues.
        if (isSourceDisabled && !isWinning && !NoMovesHintUI.gameObject.activeSelf)
            OnEnableSource.Invoke();
    }

    private void Trigger()
    {
        StartCoroutine(TriggerCoroutine());
    }

    private GameBlock RemoveFirstPower()
    {
        GameBlock ret = powerBlocks[0];
        powerBlocks.RemoveAt(0);
        return ret;
    }

    private void PlayResist(Sequence seq, TriggerResult result, float[,] delays)
    {
        if (result.ResistList.Count > 0)
        {
            // Each resisting cell shows the resist prefab under its block for one second, added as
            // a sequence callback.
            foreach (var pair in result.ResistList)
            {
                int i = pair.Item1;
                int j = pair.Item2;
                seq.AppendCallback(() =>
                {
                    GameObject instance = Instantiate(ResistPrefab);
                    instance.transform.SetParent(array[i, j].transform, false);
                    Destroy(instance, 1f);
                });
            }
        }
    }

    private float PlayHolyShadow(Sequence masterSeq, List<GameBlock> holyList, List<GameBlock> shadowList)
    {
        Sequence seq = DOTween.Sequence();
        EffectHub eh = EffectHub.Instance;
        // The smaller of the two lists forms a chain that is cleared one by one with links between
        // neighbors; the larger list is the target set that the nexus hits at once. On equal
        // counts the holy list forms the chain.
        List<GameBlock> chainList = holyList;
        GameObject linkPS = eh.HolyLinkParticleSystem;
        GameObject pointPS = eh.HolyPointParticleSystem;
        List<GameBlock> targetList = shadowList;
        GameObject targetLinkPS = eh.ShadowLinkParticleSystem;
        GameObject targetPointPS = eh.ShadowPointParticleSystem;
        GameObject nexusPS = eh.ShadowNexusParticleSystem;
        if (holyList.Count > shadowList.Count)
        {
            chainList = shadowList;
            linkPS = eh.ShadowLinkParticleSystem;
            pointPS = eh.ShadowPointParticleSystem;
            targetList = holyList;
            targetLinkPS = eh.HolyLinkParticleSystem;
            targetPointPS = eh.HolyPointParticleSystem;
            nexusPS = eh.HolyNexusParticleSystem;
        }

        float wait_for_time = 0;
        seq.AppendInterval(eh.HolyShadowFirstClearDelay);
        wait_for_time += eh.HolyShadowFirstClearDelay;
        // With a single chain block, this branch and the loop are skipped, and that block is
        // cleared once, as the last one.
        if (chainList.Count > 1)
        {
            chainList[0].UpdateHolyShadow(seq, eh.ClearParticleSystem);
            seq.AppendInterval(eh.HolyShadowFirstLinkDelay);
            wait_for_time += eh.HolyShadowFirstLinkDelay;
            // first to second
            HolyShadowLink hsl = new HolyShadowLink(linkPS, pointPS, chainList[0].transform.parent,
                chainList[0].transform.localPosition, chainList[1].transform.localPosition);
            hsl.Queue(seq);
        }
        // Each middle block waits, clears, waits, and links to the next, so the links run forward
        // in list order.
        for (int i = 1; i < chainList.Count - 1; ++i)
        {
            seq.AppendInterval(eh.HolyShadowClearDelay);
            wait_for_time += eh.HolyShadowClearDelay;
            chainList[i].UpdateHolyShadow(seq, eh.ClearParticleSystem);
            seq.AppendInterval(eh.HolyShadowLinkDelay);
            wait_for_time += eh.HolyShadowLinkDelay;
            HolyShadowLink hsl = new HolyShadowLink(linkPS, pointPS, chainList[i].transform.parent,
                chainList[i].transform.localPosition, chainList[i + 1].transform.localPosition);
            hsl.Queue(seq);
        }

        seq.AppendInterval(eh.HolyShadowClearDelay);
        wait_for_time += eh.HolyShadowClearDelay;
        GameBlock last = chainList[chainList.Count - 1];
        last.UpdateHolyShadow(seq, eh.ClearParticleSystem);

        // nexus point
        seq.AppendInterval(eh.HolyShadowNexusDelay);
        wait_for_time += eh.HolyShadowNexusDelay;

        // wait_for_time sums these configured delays plus NexusTriggerTime; the method returns
        // this sum, not the duration of seq.
        wait_for_time += eh.NexusTriggerTime;
        ParticleEffect nexus = new ParticleEffect(nexusPS, last.transform.parent, last.transform.localPosition);
        nexus.Queue(seq);
        seq.AppendCallback(EffectHub.Instance.PlayNexusSound);

        seq.AppendInterval(EffectHub.Instance.NexusToLinkTime);
        List<Vector3> nexusTargets = new List<Vector3>();
        foreach (var s in targetList)
        {
            nexusTargets.Add(s.transform.localPosition);
        }
        // The nexus starts at the last cleared chain block and links out to every target position.
        SuperNexusEffect sne = new SuperNexusEffect(targetPointPS, targetLinkPS, targetPointPS, last.transform.parent,
            last.transform.localPosition, nexusTargets);
        sne.Queue(seq);
        seq.AppendCallback(eh.PlayNexusLinkSound);

        seq.AppendInterval(EffectHub.Instance.LinkToClearTime);
        // Goal effect delays restart before the targets clear.
        GoalEffect.ResetDelay();

        foreach (var s in targetList)
        {
            s.UpdateHolyShadow(seq, eh.ClearParticleSystem);
        }

        new TweenEffect(seq).Queue(masterSeq);
        // TriggerCoroutine adds this to triggerTime for the step's final wait.
        return wait_for_time;
    }

    private void UpdatePowerIndicators()
    {
        List<Power> powers = game.Grid.ToBePowers;
        if (powers != null)
        {
            // remember
            List<GameBlock> findResult = new List<GameBlock>();
            // For each upcoming power, finds an existing indicator on the same cell, or null.
            for (int i = 0; i < powers.Count; ++i)
            {
                Power p = powers[i];
                findResult.Add(null);
                for (int j = 0; j < powerIndicators.Count; ++j)
                {
                    if (powerIndicators[j].Column == p.X && powerIndicators[j].Row == p.Y)
                    {
                        findResult[i] = powerIndicators[j];
                        break;
                    }
                }
            }

            // detach all
            foreach (var indicator in powerIndicators)
            {
                // Detaching marks every old indicator. Indicators reused below get a parent again,
                // and any still without a parent afterward is destroyed.
                indicator.transform.SetParent(null, false);
            }
            // regenerate
            var removeIndicators = powerIndicators;
            powerIndicators = new List<GameBlock>();
            for (int i = 0; i < powers.Count; ++i)
            {
                Power p = powers[i];
                Sprite targetSprite = BlockSprites.Instance.GetSprite(p);
                GameBlock newIndicator;
                // An old indicator is reused only when its sprite already matches the power, so an
                // unchanged indicator does not replay its grow-in.
                if (findResult[i] != null && findResult[i].GetComponent<SpriteRenderer>().sprite == targetSprite)
                {
                    newIndicator = findResult[i];
                    newIndicator.transform.SetParent(transform, false);
                }
                else
                {
                    newIndicator = GenerateBlock(p.X, p.Y, "PowerIndicator", false);
                    newIndicator.GetSpriteRenderer().sprite = targetSprite;

                    // The particle prefab is chosen by the color value of the cell the power sits
                    // on.
                    var ps = Instantiate(EffectHub.Instance.PowerIndicatorParticleSystems[(int)game.Grid.Cells[p.X, p.Y].Color]);
                    ps.SetActive(false);
                    ps.transform.SetParent(newIndicator.transform, false);
                    ps.transform.localPosition = Vector3.zero;
                    // The sprite is sorted one step above the particles so it draws on top.
                    newIndicator.GetSpriteRenderer().sortingOrder = ps.GetComponent<Renderer>().sortingOrder + 1;

                    // The indicator grows from zero after PowerIndicatorDelay, and its sound and
                    // particles start only when that growth begins.
                    GameBlock.Grow(newIndicator.transform).SetDelay(EffectHub.Instance.PowerIndicatorDelay)
                        .OnPlay(() =>
                        {
                            EffectHub.Instance.PlayPowerIndicatorSound();
                            ps.SetActive(true);
                        });
                }
                powerIndicators.Add(newIndicator);
            }

            // remove
            foreach (var indicator in removeIndicators)
            {
                if (indicator.transform.parent == null)
                    Destroy(indicator.gameObject);
            }
            removeIndicators.Clear();
        }
        else
        {
            // With no upcoming powers, every indicator is destroyed.
            foreach (var indicator in powerIndicators)
            {
                Destroy(indicator.gameObject);
            }
            powerIndicators.Clear();
        }
    }

    public void UpdateArrayWithoutEffect()
    {
        // Syncs every block to the grid with no animation, then the goal counts and the power
        // indicators.
        ForEach.InGrid<Cell>(game.Grid.Cells, (cell, i, j) =>
        {
            if (array[i, j] != null)
                array[i, j].UpdateWithoutEffect(cell, game.Grid.IsInGroup(i, j));
        });
        UpdateGoalViews();
        UpdatePowerIndicators();
    }

    private void UpdateArrayOnPlacing(Sequence seq, Vector2 place)
    {
        List<GameBlock> blocks = new List<GameBlock>();
        List<Sequence> sequences = new List<Sequence>();

        float maxDuration = 0;
        float minDuration = float.PositiveInfinity;
        ForEach.InGrid<Cell>(game.Grid.Cells, (cell, i, j) =>
        {
            if (array[i, j] != null)
            {
                var inner_seq = array[i, j].UpdateOnPlacing(cell, seq, place);
                if (inner_seq != null)
                {
                    float du = inner_seq.Duration(false);
                    if (du > maxDuration)
                        maxDuration = du;
                    if(du < minDuration)
                        minDuration = du;
                    blocks.Add(array[i, j]);
                    sequences.Add(inner_seq);
                }
            }
        });

        // Each block's group update is delayed by how much shorter its sequence is than the
        // longest, so durations of 0.4 and 1.0 give delays of 0.6 and 0 and all group changes land
        // together.
        for(int i = 0; i < blocks.Count; ++i)
        {
            blocks[i].UpdateByGroup(game.Grid.IsInGroup(blocks[i].Column, blocks[i].Row),
                sequences[i], maxDuration - sequences[i].Duration(false));
        }

        UpdatePowerIndicators();
    }

    private void UpdateArrayOnExternalHit(Sequence seq)
    {
        List<GameBlock> holyList = new List<GameBlock>();
        List<GameBlock> shadowList = new List<GameBlock>();

        // External hits have no stagger. Holy or shadow blocks hit here play their own clear,
        // without the chain used by UpdateArrayOnClear.
        Func<int, int, float> getDelay = (x, y) => 0;

        ForEach.InGrid<Cell>(game.Grid.Cells, (cell, i, j) =>
        {
            if (array[i, j] != null)
            {
                array[i, j].UpdateOnClear(cell, seq, game.Grid.IsInGroup(i, j), getDelay(i, j), holyList, shadowList);
            }
        });

        foreach (var holy in holyList)
        {
            holy.UpdateHolyShadow(seq, EffectHub.Instance.ClearParticleSystem);
        }

        foreach (var shadow in shadowList)
        {
            shadow.UpdateHolyShadow(seq, EffectHub.Instance.ClearParticleSystem);
        }

        GoalEffect.ResetDelay();
        UpdatePowerIndicators();
    }

    private float UpdateArrayOnClear(Sequence seq, float[,] delays)
    {
        Func<int, int, float> getDelay = null;
        // Null delays start every block at once; Cross results stagger by the precomputed table.
        if (delays == null)
        {
            getDelay = (x, y) => 0;
        }
        else
        {
            getDelay = (x, y) => delays[x, y];
        }

        List<GameBlock> holyList = new List<GameBlock>();
        List<GameBlock> shadowList = new List<GameBlock>();

        ForEach.InGrid<Cell>(game.Grid.Cells, (cell, i, j) =>
        {
            if (array[i, j] != null)
            {
                array[i, j].UpdateOnClear(cell, seq, game.Grid.IsInGroup(i, j), getDelay(i, j), holyList, shadowList);
            }
        });

        float holyTime = 0;
        // The chain needs at least one holy and one shadow block; with only one kind collected,
        // PlayHolyShadow does not run and those blocks get no clear animation here.
        if (holyList.Count > 0 && shadowList.Count > 0)
        {
            holyTime = PlayHolyShadow(seq, holyList, shadowList);
        }

        GoalEffect.ResetDelay();
        UpdatePowerIndicators();

        return holyTime;
    }

    private bool WillLoseIfCellOut(Cell cell)
    {
        // Counts the non-empty holy and shadow cells, removes the candidate, and reports a loss if
        // either count reaches zero: with 1 holy and 3 shadow, removing the holy cell gives 0 and
        // returns true. Other cells return false.
        if (cell.IsHolyOrShadow())
        {
            int holyCount = 0;
            int shadowCount = 0;
            foreach (var c in game.Grid.Cells)
            {
                if (c != null && !c.IsEmpty())
                {
                    if (c.Tag == Cell.Tags.Holy)
                        holyCount++;
                    else if (c.Tag == Cell.Tags.Shadow)
                        shadowCount++;
                }
            }
            if (cell.Tag == Cell.Tags.Holy)
                holyCount--;
            else if (cell.Tag == Cell.Tags.Shadow)
                shadowCount--;

            if (shadowCount <= 0 || holyCount <= 0)
                return true;
        }
        return false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Screen point to world, then into the view's local space for GetBlockIndexByLocal.
        Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
        Tuple ij = GetBlockIndexByLocal(transform.InverseTransformPoint(pos));
        // 判断当前是否可以点击

        if (hasTutor && !TutorManager.Instance.Clickable(ij.Item1, ij.Item2))
            return;

        Cell c = game.Grid.GetCell(ij.Item1, ij.Item2);
        // With the hammer selected, a tap on a grouped cell does not trigger the group; the hammer
        // refuses it and the cell shows resistance below.
        if (GameTool.InUseTool == GameToolType.Hammer)
        {
            bool isWillLose = false;
            if (c != null && !game.Grid.IsInGroup(ij.Item1, ij.Item2))
            {
                // 查看当前的ij是否可以被打
                if (!(isWillLose = WillLoseIfCellOut(c)) && c.TakeExternalHit())
                {
                    // For an accepted hit, the grid is recomputed, the change is animated, the
                    // tool is used up, and the result is checked after the group trigger time.
                    game.Grid.ResetAndCompute();
                    Sequence seq = DOTween.Sequence();
                    seq.AppendCallback(EffectHub.Instance.PlayHammerSound);
                    UpdateArrayOnExternalHit(seq);
                    Tracker.LogEvent("Hammer Use", new Dictionary<string, string>() { { "Stage", stageName } });
                    GameTool.UseTool();
                    CheckResult(EffectHub.Instance.GroupTriggerTime, true, true);
                    return;
                }
            }
            // Refused taps on non-empty cells show the resist marker for a second and a tip giving
            // the reason: the last holy or shadow cell would go, or the cell resists.
            if (c != null && !c.IsEmpty())
            {
                // 显示可以的抗性
                GameObject instance = Instantiate(ResistAndForbiddenPrefab);
                instance.transform.SetParent(array[ij.Item1, ij.Item2].transform, false);
                Destroy(instance, 1f);
                if (isWillLose)
                    HammerForbiddenTipText.SetKey("hammer_last_sun_moon");
                else
                    HammerForbiddenTipText.SetKey("hammer_not");

                if (!HammerForbiddenTip.gameObject.activeSelf || HammerForbiddenTip.IsFadingOut)
                    HammerForbiddenTip.Fade(true, 0);
                // The hide coroutine is stopped and restarted by name, so each refused tap keeps
                // the tip up for a full 1.5 seconds.
                StopCoroutine("HideHammerForbiddenTip");
                StartCoroutine("HideHammerForbiddenTip");
            }
        }
        else if (c != null && game.Grid.IsInGroup(ij.Item1, ij.Item2))
        {
            Trigger();
        }
    }

    private IEnumerator HideHammerForbiddenTip()
    {
        yield return new WaitForSeconds(1.5f);
        HammerForbiddenTip.Fade(false); // fade once
    }

    public void OnRestartClick(DialogController dialog)
    {
        dialog.Open();
    }

    public void OnBackClick(DialogController dialog)
    {
        dialog.Open();
    }

    private bool UseHeart()
    {
        if (!isWinning)
        {
            // Outside a win, returns true only if the heart manager's UseHeart succeeds and
            // HeartCount is still above zero afterward; during a win no heart is used.
            return Base.Instance.HeartMgr.UseHeart() && HeartManager.HeartCount > 0;
        }
        else
            return true;
    }

    /// <summary>
    /// Skips the prerequisite redirect on the next load when the stage was won or was not a
    /// prerequisite, so the same stage or the target loads. A lost prerequisite goes through the
    /// redirect lookup again.
    /// </summary>
    private void DoRestart()
    {
        // 如果贏了 支線關卡必定不存在
        if (HasWon || string.IsNullOrEmpty(targetStageName))
            skipPreStage = true;
        ChangeScene("Scenes/game");
    }

    public void Restart()
    {
        // Ignored while a scene is loading.
        if (Base.Instance.LoadingCtrl.IsLoading())
            return;

        // The rating pop-up comes first, and its callback calls Restart again unless the player
        // chose to rate.
        if (hasRate)
        {
            hasRate = false;
            RateUsPopUp(OnRateUsPopUpRestart);
            return;
        }

        Tracker.LogEvent("Stage Restart", new Dictionary<string, string>() { { "Stage", stageName } });
        if (UseHeart())
        {
            DoRestart();
        }
        else
        {
            ScreenBehaviour screen = ScreenStackManager.Instance.GetTopScreen();
            StoreControl.Instance.NoHeartDialog.Open();
            // With no heart, the no-heart dialog opens and the restart waits for it.
            StartCoroutine(HeartlessRestart(screen));
        }
    }

    IEnumerator HeartlessRestart(ScreenBehaviour origin)
    {
        // Waits frame by frame until the screen that was on top before the dialog opened is on top
        // again, then restarts if hearts are available and goes to the main scene otherwise.
        while (ScreenStackManager.Instance.GetTopScreen() != origin)
        {
            yield return null;
        }
        if (HeartManager.HeartCount > 0)
            DoRestart();
        else
            ChangeScene("Scenes/main");
    }

    public void Back()
    {
        if (Base.Instance.LoadingCtrl.IsLoading())
            return;

        if (hasRate)
        {
            hasRate = false;
            RateUsPopUp(OnRateUsPopUpBack);
            return;
        }

        Tracker.LogEvent("Stage Quit", new Dictionary<string, string>() { { "Stage", stageName } });
        // Outside a win, leaving spends a heart; the return value is not needed here.
        UseHeart();
        MapManager.CheckMap();
        // Only a won main stage picks a cutscene. Two named stages have their own; a move to
        // another map plays the map-end scene; a next stage with a different background plays that
        // background's cutscene; otherwise the main scene loads.
        if (HasWon && Base.Instance.Settings.EnableCutscene && string.IsNullOrEmpty(targetStageName))
        {

            string curMap = MapManager.GetStageMap(stageName);
            string nextStage = Stages.GetNextStage(stageName);
            string nextMap = MapManager.GetStageMap(nextStage);
            if (stageName == "s300")
            {
                ChangeScene("cutscene_bg12end");
            }
            else if (stageName == "b025")
            {
                ChangeScene("cutscene_bgex01");
            }
            else if (nextMap != curMap)
            {
                ChangeScene("cutscene_bg00end");
            }
            else if (nextStage.Length > 0 && Stages.Dict[nextStage]["background"] != Stages.Dict[stageName]["background"])
            {
                string cutscene = "cutscene_" + Stages.Dict[nextStage]["background"];
                ChangeScene(cutscene);
            }
            else
            {
                ChangeScene("Scenes/main");
            }
        }
        else if (HasWon && !string.IsNullOrEmpty(targetStageName))
        {
            // A won prerequisite leads into its target stage through DoRestart.
            DoRestart();
        }
        else
        {
            ChangeScene("Scenes/main");
        }
    }

    private void RateUsPopUp(Action<AndroidDialogResult> onRateUsPopUp)
    {
        string language = LangManager.GetLanguage();

        string title = Langs.GetLangKeyValue(language, "rate_title");
        string message = Langs.GetLangKeyValue(language, "rate_desc");
        string yes = Langs.GetLangKeyValue(language, "rate_yes");
        string later = Langs.GetLangKeyValue(language, "rate_later");
        string no = Langs.GetLangKeyValue(language, "rate_no");

        var rateUsPopUp = AndroidRateUsPopUp.Create(title, message, PublisherValues.GooglePlayStoreUrl, yes, later, no);
        rateUsPopUp.ActionComplete += onRateUsPopUp;
    }

    private void OnRateUsPopUpBack(AndroidDialogResult result)
    {
        // nah is also remind
        if (result != AndroidDialogResult.REMIND)
        {
            // Any answer except REMIND counts as rated, so the pop-up is not asked for again.
            Base.Instance.PlayerData.SetBool("Rated", true);
            Base.Instance.PlayerData.Save();
        }
        // After anything but RATED, the original action continues; hasRate is already cleared, so
        // it does not ask twice.
        if (result != AndroidDialogResult.RATED)
            Back();
    }

    private void OnRateUsPopUpRestart(AndroidDialogResult result)
    {
        if (result != AndroidDialogResult.REMIND)
        {
            Base.Instance.PlayerData.SetBool("Rated", true);
            Base.Instance.PlayerData.Save();
        }
        if (result != AndroidDialogResult.RATED)
            Restart();
    }

    private IEnumerator ShowResultUI(bool isJammed = false, bool isUnbalanced = false, float delay = 0)
    {
        GameTool.SetInUseTool(string.Empty);
        NoMovesHintUI.Fade(false);
        bool isDeadEnd = isJammed || isUnbalanced;

        bool showresult = true;
        // A normal loss on a stage that is not free first offers extra moves. Dead ends (jammed or
        // unbalanced), free stages and EnableWhite go straight to the result.
        if(!HasWon && !isDeadEnd && !freeStage && !Base.Instance.Settings.EnableWhite)
        {
            lastConfirm = false;
            using (var cl = new EventSystemLocker())
            {
                yield return new WaitForSeconds(delay);
                // After this first wait, the later result display waits only AddMovesToResultTime.
                delay = AddMovesToResultTime;

                OpenAddMovesDialog(true);
            }
            // Polls until the add-moves dialog reports that it closed.
            while (!lastConfirm)
            {
                yield return new WaitForSeconds(0.3f);
            }
            // Moves were added, so play continues and no result is shown.
            if (GetStepLeft() > 0)
            {
                showresult = false;
            }
        }
        if(showresult)
        {
            using (var cl = new EventSystemLocker())
            {
                // Score and steps animate to their final values, with the steps counting down to 0
                // over the score's tween time.
                float duration = ScoreTotal.SetNumber(game.Score.Total);
                TweenStep(0, duration, 0);
                StarProgress.UpdateUI(game.Score.Total);
                yield return new WaitForSeconds(delay);

                if (HasWon)
                {
                    if (string.IsNullOrEmpty(targetStageName)) // 有贏過的主線關卡
                    {
                        ResultUI.OpenWin(stageName, stageNumber, game.Score.Total, game.Score.Star);
                    }
                    else // 主線未通過，自動進入自動進入主線關卡
                    {
                        // A won prerequisite restarts into its target stage in place of showing a
                        // result.
                        Restart();
                    }
                }
                else if (isUnbalanced && !isJammed && GetStepLeft() > 0)
                {
                    // Unbalanced with steps left gets a different lose screen from other losses.
                    ResultUI.OpenLose(true);
                }
                else
                {
                    ResultUI.OpenLose(false);
                }
            }

            if (HasWon)
            {
                Tracker.LogStageResult(stageName, "Win", maxCombo, game.Score.Star, game.Score.Total, game.Step);
            }
            else
            {
                Tracker.LogStageResult(stageName, "Lose", maxCombo, game.Score.Star, game.Score.Total, game.Step);
            }
        }
    }

    private void Win(float delay)
    {
        // Proceeds only after CheckResult or WinNow has set isWinning.
        if(!isWinning)
        {
            return;
        }

        bool hasLateReward = false;
        if (!HasWon)
        {
            
            // This block runs only while HasWon is false; setting HasWon at its end keeps later
            // calls from repeating progress, rewards and saves.
            game.Score.Finalize(game.Grid.Cells, game.MaxStep - game.Step);
            // 如果贏了 支線關卡必定不存在
            if (string.IsNullOrEmpty(targetStageName) && GetStageState() == StageState.Open)
            {
                // The next stage is unlocked only from a main stage whose state is still Open.
                string nextStage = Stages.GetNextStage(stageName);
                if (nextStage.Length > 0)
                {
                    Base.Instance.PlayerData.UpdateStageProgress(nextStage);
                }
                // Stage numbers 25, 50, 75 and so on ask for a rating, if publishing allows it and
                // the player has not rated.
                if (PublisherValues.AskRating && stageNumber % 25 == 0 && !Base.Instance.PlayerData.HasKey("Rated"))
                {
                    hasRate = true;
                }
            }
            Base.Instance.PlayerData.Stage.Update(stageName, StageState.Clear, game.Score.Star, game.Score.Total);
            Base.Instance.FriendsData.BuildScoreData(stageName);
            // reward
            if (rewardCount > 0 && !Base.Instance.PlayerData.HasKey("reward:" + stageName))
            {
                // A stage reward is granted once, tracked by its reward: key. Its dialog leads to
                // the result UI through OnRewardDialogClose.
                hasLateReward = true;
                StoreControl.AddStuff(reward, rewardCount);
                Base.Instance.PlayerData.SetInt("reward:" + stageName, 1);
                StartCoroutine(RewardCoroutine(delay));
            }

            Base.Instance.PlayerData.Save();

            HasWon = true;
        }

        // With a reward dialog pending, the result UI waits for it to close.
        if (!hasLateReward)
            StartCoroutine(ShowResultUI(false, false, delay));
    }

    public void OnRewardDialogClose()
    {
        StartCoroutine(ShowResultUI(false, false, 0.5f));
    }
    private IEnumerator RewardCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        RewardIcon.sprite = StoreControl.Instance.IconDict[reward];
        RewardText.SetKey("[" + reward + "] + {0}", rewardCount.ToString());
        RewardDialog.Open();
        Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, RewardDialogSound);
    }

    private void CheckResult(float delay = 0, bool checkWin = true, bool checkLoss = true)
    {
        // While the grid is not done, the only check is for running out of steps on a stage that
        // is not free: if PreCheckLoss returns false, shuffle is deselected and blocked and the
        // no-moves hint fades in.
        if (!game.Grid.IsDone())
        {
            if (GetStepLeft() <= 0 && !freeStage)
            {
                if (!game.PreCheckLoss(SourceSetup.HasVertical(), SourceSetup.HasHorizontal()))
                {
                    if (GameTool.InUseTool == GameToolType.Shuffle || GameTool.InUseTool == GameToolType.ShuffleBoost)
                        GameTool.SetInUseTool(string.Empty);
                    GameTool.AvoidUse(true); // Shuffle
                    if (!Base.Instance.Settings.EnableWhite && GetStepLeft() <= 0)
                        NoMovesHintUI.Fade(true, NoMovesHintUIDelay); // fade on
                }
            }
            return;
        }


        // HasWon keeps a finished stage winning on later checks even when CheckWin would say no.
        if (checkWin)
            isWinning = HasWon || game.CheckWin();

        // A tutorial may take over a win: when OnWin returns true, the win is dropped for now.
        if (isWinning && hasTutor && TutorManager.Instance.OnWin())
        {
            isWinning = false;
            return;
        }

        if (isWinning)
        {
            StartCoroutine(WinCoroutine(delay));
            return;
        }

        // loss
        bool havingIssue = false;
        bool isJammed = false, isUnbalanced = false;
        // Only an actual loss opens the result; otherwise play continues.
        if (checkLoss)
            havingIssue = game.CheckLoss(SourceSetup.HasVertical(), SourceSetup.HasHorizontal(), out isJammed, out isUnbalanced);

        if (havingIssue)
        {
            StartCoroutine(ShowResultUI(isJammed, isUnbalanced, delay));
        }
    }

    private void DelayToInvoke(float delay, UnityAction action)
    {
        StartCoroutine(DelayToInvokeAction(delay, action));
    }

    private IEnumerator DelayToInvokeAction(float delay, UnityAction action)
    {
        yield return new WaitForSeconds(delay);
        action.Invoke();
    }

    public void TrackShuffle()
    {
        Tracker.LogEvent("Shuffle Use", new Dictionary<string, string>() { { "Stage", stageName } });
    }
    public void TrackBoostShuffle()
    {
        Tracker.LogEvent("Shuffle Boost Use", new Dictionary<string, string>() { { "Stage", stageName } });
    }

    public void SetBoost(Boost b)
    {
        boost = b;
    }
    
    private void GoalViewsIncrement(Cell[] cells)
    {
        int goalCount = 0;
        int holyCount = 0;
        int shadowCount = 0;
        // Counts goal, holy and shadow tags among the just-placed cells, and sends only nonzero
        // counts.
        foreach(var c in cells)
        {
            if (c.Tag == Cell.Tags.Goal)
                goalCount++;
            else if (c.Tag == Cell.Tags.Holy)
                holyCount++;
            else if (c.Tag == Cell.Tags.Shadow)
                shadowCount++;

        }
        if (goalCount > 0)
            StarGoalView.Increment(goalCount);
        if (holyCount > 0)
            SunGoalView.Increment(holyCount);
        if (shadowCount > 0)
            MoonGoalView.Increment(shadowCount);
    }

    private void UpdateGoalViews()
    {
        Cell[,] cells = game.Grid.Cells;
        int goalCount = 0;
        int holyCount = 0;
        int shadowCount = 0;
        foreach (var c in cells)
        {
            if (c != null && !c.IsEmpty())
            {
                if (c.Tag == Cell.Tags.Goal)
                    goalCount++;
                else if (c.Tag == Cell.Tags.Holy)
                    holyCount++;
                else if (c.Tag == Cell.Tags.Shadow)
                    shadowCount++;
            }
        }
        // -1 is passed for a kind with none left.
        StarGoalView.SetCount(goalCount > 0 ? goalCount : -1);
        SunGoalView.SetCount(holyCount > 0 ? holyCount : -1);
        MoonGoalView.SetCount(shadowCount > 0 ? shadowCount : -1);
    }

    public void GrowAllBlocks()
    {
        ForEach.InGrid<GameBlock>(array, (block, i, j) =>
        {
            if (block != null)
            {
                block.gameObject.SetActive(true);
                // Grow scales each block up from zero to its current scale.
                GameBlock.Grow(block.transform);
            }
        });
    }

    public void InitialDisplay(float delay, bool showGoalDialog)
    {
        // Resumed stages never show the goal dialog.
        if (IsResumed)
            showGoalDialog = false;

        Dictionary<string, string> s = Stages.Dict[stageName];
        OnEnableTools.Invoke(s["enable_shuffle"] == "1", s["enable_hammer"] == "1");
        if (!showGoalDialog)
        {
            StarGoalView.gameObject.SetActive(true);
            SunGoalView.gameObject.SetActive(true);
            MoonGoalView.gameObject.SetActive(true);
        }

        // A resumed grid is recomputed and the blocks are synced without animation before they
        // grow in.
        if(IsResumed)
        {
            game.Grid.ResetAndCompute();
            UpdateArrayWithoutEffect();
        }
        else
            UpdateGoalViews();

        GrowAllBlocks();

        OnInitialDisplay.Invoke();
        StartCoroutine(PostDisplayCoroutine(delay, EffectHub.Instance.BlockGrowTime, showGoalDialog));
    }

    private IEnumerator PostDisplayCoroutine(float boostDelay, float blockDelay, bool showGoalDialog)
    {
        using (var cl = new EventSystemLocker())
        {
            // A boost is applied once: BoostHasApplied is saved in snapshots, so a resumed stage
            // does not apply it again.
            if (boost != null && !BoostHasApplied)
            {
                yield return new WaitForSeconds(boostDelay + blockDelay);
                float boostTime = boost.Apply(this);
                BoostHasApplied = true;
                Tracker.LogEvent("Boost", new Dictionary<string, string>() { { "Kind", boost.Kind.ToString() }, { "Stage", stageName } });
                yield return new WaitForSeconds(boostTime);
            }
            else
            {
                BoostHasApplied = true;
                yield return new WaitForSeconds(blockDelay);
            }
        }
        OnApplyBoost.Invoke();

        // Resumed stages check for a result right away; new ones show the goal dialog when asked.
        if (IsResumed)
        {
            CheckResult(0, true, true);
        }
        else if (showGoalDialog)
        {
            GoalDialog.SetParams(stageNumber, StarGoalView.gameObject, SunGoalView.gameObject, MoonGoalView.gameObject);
            GoalDialog.Dialog.Open();
        }
    }

    /// <summary>
    /// A strike target must still take hits and must not be a power that one hit would remove.
    /// </summary>
    private bool IsValidForStrike(GameBlock block)
    {
        if (block != null)
        {
            Cell cell = game.Grid.Cells[block.Column, block.Row];
            if (cell.HitPoint > 0)
            {
                if (!cell.IsPower() || cell.HitPoint > 1)
                    return true;
            }
        }
        return false;
    }

    private GameBlock ChooseStrikeBlock()
    {
        Grid grid = game.Grid;
        int holyCount = game.GetTagCount(Cell.Tags.Holy);
        int goalCount = game.GetTagCount(Cell.Tags.Goal);
        List<GameBlock> validList = new List<GameBlock>();
        ForEach.InGrid<GameBlock>(array, (block, i, j) =>
        {
            if (IsValidForStrike(block))
                validList.Add(block);
        });

        GameBlock ret;
        bool found = false;
        // Picks random valid blocks until one is not the only holy cell or the only goal cell, as
        // counted by GetTagCount.
        do
        {
            int key = UnityEngine.Random.Range(0, validList.Count);
            ret = validList[key];
            Cell cell = grid.Cells[ret.Column, ret.Row];
            if (cell.Tag == Cell.Tags.Holy && holyCount == 1)
                continue;
            else if (cell.Tag == Cell.Tags.Goal && goalCount == 1)
                continue;

            found = true;
        } while (!found);

        return ret;
    }

    private GameBlock ChooseHeavyStrikeBlock()
    {
        Grid grid = game.Grid;
        int holyCount = game.GetTagCount(Cell.Tags.Holy);
        int goalCount = game.GetTagCount(Cell.Tags.Goal);
        List<GameBlock> validList = new List<GameBlock>();
        ForEach.InGrid<GameBlock>(array, (block, i, j) =>
        {
            if (IsValidForStrike(block))
                validList.Add(block);
        });

        GameBlock ret;
        bool found = false;
        do
        {
            int key = UnityEngine.Random.Range(0, validList.Count);
            ret = validList[key];
            int x = ret.Column;
            int y = ret.Row;
            // The picked block is the lower-left corner of a 2 by 2 area, which must fit inside
            // the grid.
            if (x > grid.Width - 2 || y > grid.Height - 2)
                continue;

            int curHolyCount = 0;
            int curGoalCount = 0;
            bool curHasPower = false;
            for (int i = 0; i < 2; ++i)
            {
                for (int j = 0; j < 2; ++j)
                {
                    Cell cell = grid.Cells[i + x, j + y];
                    if (cell != null && !cell.IsEmpty())
                    {
                        if (cell.IsPower() && cell.HitPoint == 1)
                        {
                            curHasPower = true;
                        }
                        else if (cell.Tag == Cell.Tags.Holy)
                        {
                            curHolyCount++;
                        }
                        else if (cell.Tag == Cell.Tags.Goal)
                        {
                            curGoalCount++;
                        }
                    }
                }
            }
            // The area is rejected if it holds a single-hit power, or every holy or goal cell that
            // GetTagCount reports.
            if (curHasPower)
                continue;
            else if (curHolyCount > 0 && curHolyCount == holyCount)
                continue;
            else if (curGoalCount > 0 && curGoalCount == goalCount)
                continue;

            found = true;
        } while (!found);

        return ret;
    }

    public void BoostScatter()
    {
        GameBlock scattered = ChooseStrikeBlock();
        Cell scatteredCell = game.Grid.Cells[scattered.Column, scattered.Row];

        // The model is hit at once, while the board shows it after the strike effect's StrikeTime.
        scatteredCell.HitPoint--;

        List<Vector3> enemies = new List<Vector3>();
        enemies.Add(scattered.transform.localPosition);

        BoostStrikeEffect.gameObject.SetActive(true);
        BoostStrikeEffect.Strike(scattered.transform.localPosition, enemies);

        StartCoroutine(UpdateArrayOnExternalHitCoroutine(BoostStrikeEffect.StrikeTime));
    }

    public void BoostVanish()
    {
        GameBlock scattered = ChooseHeavyStrikeBlock();
        int x = scattered.Column;
        int y = scattered.Row;

        List<Vector3> enemies = new List<Vector3>();
        Vector3 center = Vector3.zero;
        // Every non-empty cell in the 2 by 2 area loses one hit point.
        for (int i = 0; i < 2; ++i)
        {
            for (int j = 0; j < 2; ++j)
            {
                Vector3 position = GameBlock.ComputeLocalPosition(i + x, j + y);
                enemies.Add(position);
                center += position;

                Cell cell = game.Grid.Cells[i + x, j + y];
                if(cell != null && !cell.IsEmpty())
                {
                    cell.HitPoint--;
                }
            }
        }
        // The strike aims at the mean of the four cell positions: cells 2 to 3 by 3 to 4 give
        // (4.19, 5.57).
        center /= 4.0f;
        BoostStrikeEffect.gameObject.SetActive(true);
        BoostStrikeEffect.Strike(center, enemies);

        StartCoroutine(UpdateArrayOnExternalHitCoroutine(BoostStrikeEffect.StrikeTime));
    }

    public void BoostExtend()
    {
        game.MaxStep += 5;
        // The step text counts over the last half second of the boost animation and ends at the
        // new MaxStep.
        TweenStep(game.MaxStep, .5f, EffectHub.Instance.BoostTime - .5f);
        OnUpdateStep.Invoke(game.Step, game.MaxStep);
    }

    public void BoostShuffle()
    {
        GameTool.AddToolNumber(GameToolType.ShuffleBoost, 1);
    }

    /// <summary>
    /// Five more moves from a watched video; the shuffle lock and the no-moves hint are lifted.
    /// </summary>
    private void FreeExtend()
    {
        game.MaxStep += 5;
        GameTool.SetInUseTool(string.Empty);
        GameTool.AvoidUse(false);
        NoMovesHintUI.Fade(false);
        UpdateStep();
    }

    public void ContinueExtend()
    {
        game.MaxStep += 5;
        // Continuing also gives one shuffle.
        StoreControl.AddStuff("shuffle", 1);
        GameTool.SetInUseTool(string.Empty);
        GameTool.AvoidUse(false);
        NoMovesHintUI.Fade(false);
        UpdateStep();
        Tracker.LogEvent("Stage Continue", new Dictionary<string, string>() { { "Stage", stageName } });
    }

    public Game GetGame() { return game; }
    public Boost GetBoost() { return boost; }

    public void SetNeverSleep(bool neverSleep)
    {
        // -1 and -2 are Unity's SleepTimeout.NeverSleep and SleepTimeout.SystemSetting.
        Screen.sleepTimeout = neverSleep ? -1 : -2;
    }

    private void CheckAdsVideo()
    {
        // Moves to 1 when a video is ready, unless one was already used (-1); nothing here moves
        // it back to 0.
        if (hasAdsVideo > -1)
        {
            AdManager adManager = Base.Instance.GetComponent<AdManager>();
            if (adManager != null)
            {
                if (adManager.HasVideo())
                {
                    hasAdsVideo = 1;
                }
            }
        }
    }
    public void OpenAddMovesDialog()
    {
        OpenAddMovesDialog(false);
    }
    private void OpenAddMovesDialog(bool isContinuing)
    {
        CheckAdsVideo();

        if (isContinuing)
            AddMovesTitle.SetKey("addmoves_continue");
        else
            AddMovesTitle.SetKey("addmoves");

        AddMovesDialog.Open();
        // The free-moves option shows only while a video is ready.
        if (hasAdsVideo > 0)
        {
            FreeMovesUI.SetActive(true);
        }
        else
        {
            FreeMovesUI.SetActive(false);
        }
    }

    public void OnAddFreeMovesDialogStart()
    {
        AdManager adManager = Base.Instance.GetComponent<AdManager>();
        if (adManager != null)
        {
            // The video listener lives from here until OnAddFreeMovesDialogEnd removes it.
            adManager.VideoFinishedEvent.AddListener(OnVideoFinish);
        }
    }
    public void OnAddFreeMovesDialogEnd()
    {
        AdManager adManager = Base.Instance.GetComponent<AdManager>();
        if (adManager != null)
        {
            adManager.VideoFinishedEvent.RemoveListener(OnVideoFinish);
        }
        // Releases the wait loop in ShowResultUI.
        lastConfirm = true;
    }

    private void OnVideoFinish()
    {
        AddMovesDialog.Close();
        // Marking the video as used before extending keeps FreeMovesUI hidden in later dialogs,
        // and the state goes into snapshots through HadAdsVideo.
        hasAdsVideo = -1;
        FreeExtend();
    }

    public void ShowVideo()
    {
        AdManager adManager = Base.Instance.GetComponent<AdManager>();
        if (adManager != null)
        {
            adManager.ShowVideo();
        }
    }
}
