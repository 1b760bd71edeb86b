using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial of a stage, in the scene "Scenes/Tutorials/&lt;stage&gt;" that the game view stacks over the game. Its
/// fields say what it allows and gives: its steps each allow one drop or one tap, and show their hint while they
/// wait (once they are done, play is free); free tool uses and a free boost; the group sizes that make powers (0 keeps
/// the game's own); and a message that shows before the stage is won, the win going on once it is closed.
/// </summary>
public class TutorManager : MonoBehaviour
{
    /// <summary>
    /// A tap on (X, Y), or a drop of a piece on (X, Y) and (X2, Y2).
    /// </summary>
    [Serializable]
    public class Step
    {
        public bool Tap;
        public int X, Y, X2, Y2;
        public GameObject Hint;
    }

    public static TutorManager Instance { get; private set; }
    public static string Name { get; set; }
    public static event Action<int, int, int> SetPowerThresholds;

    public List<Step> Steps = new List<Step>();
    public int ToolCount;
    public int BoostCount;
    public int BombThreshold, CrossThreshold, NexusThreshold;
    public GameObject WinMessage;

    int step;
    bool winShown;

    /// <summary>
    /// The game board, found in the game scene under this one.
    /// </summary>
    public GameObject GameBlocks { get; private set; }

    void Awake()
    {
        Instance = this;
        GameBlocks = FindObjectOfType<GameView>().gameObject;
        ShowHint(true);
    }

    void Start()
    {
        if (SetPowerThresholds != null)
            SetPowerThresholds(BombThreshold, CrossThreshold, NexusThreshold);
        // The boost dialog opened with the game view, before this scene loaded: it shows the free boost now.
        BoostPanel panel = FindObjectOfType<BoostPanel>();
        if (BoostCount > 0 && panel != null)
            panel.UpdateUI();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        // The grids that listened belong to the game being left.
        SetPowerThresholds = null;
    }

    /// <summary>
    /// Whether a piece may land on (i, j) and (k, l); a drop (isDrop) that the step waits for moves on to the next one.
    /// </summary>
    public bool Droppable(int i, int j, int k, int l, bool isDrop = false)
    {
        if (step >= Steps.Count)
            return true;
        Step s = Steps[step];
        bool allowed = !s.Tap && ((s.X == i && s.Y == j && s.X2 == k && s.Y2 == l) || (s.X == k && s.Y == l && s.X2 == i && s.Y2 == j));
        if (allowed && isDrop)
            Next();
        return allowed;
    }

    public bool Clickable(int x, int y)
    {
        if (step >= Steps.Count)
            return true;
        Step s = Steps[step];
        bool allowed = s.Tap && s.X == x && s.Y == y;
        if (allowed)
            Next();
        return allowed;
    }

    /// <summary>
    /// True when the tutorial takes the win: it shows its message, and wins the stage once the message is closed.
    /// </summary>
    public bool OnWin()
    {
        if (WinMessage == null || winShown)
            return false;
        winShown = true;
        WinMessage.SetActive(true);
        StartCoroutine(WinAfterMessage());
        return true;
    }

    IEnumerator WinAfterMessage()
    {
        while (WinMessage.activeSelf)
            yield return null;
        GameBlocks.GetComponent<GameView>().WinNow();
    }

    void Next()
    {
        ShowHint(false);
        step++;
        ShowHint(true);
    }

    void ShowHint(bool show)
    {
        if (step < Steps.Count && Steps[step].Hint != null)
            Steps[step].Hint.SetActive(show);
    }
}
