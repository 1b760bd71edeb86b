/*
 * Shows one game tool button in one of four looks: empty, unselected, selected or not allowed. It
 * does this by switching four lists of objects on and off. Setting Status switches the lists only
 * when the value changes, and the selected state also starts the tool's loop sound.
 * OnGameToolChanged and SetAvoidUse feed the state. The tool count from GameTool decides between
 * empty and the other states, and the in-use tool decides selected. While the state is AvoidUse,
 * tool changes are ignored until SetAvoidUse lifts it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameToolUI : MonoBehaviour {
    public GameToolType ToolType;

    [SerializeField]
    private Text NumText;
    [SerializeField]
    private GameObject NumBg;
    [SerializeField]
    private GameObject NumZeroBg;
    [SerializeField]
    private List<GameObject> EmptyList = new List<GameObject>();
    [SerializeField]
    private List<GameObject> UnselectedList = new List<GameObject>();
    [SerializeField]
    private List<GameObject> SelectedList = new List<GameObject>();
    [SerializeField]
    private List<GameObject> AvoidUseList = new List<GameObject>();
    [SerializeField]
    [ReadOnly]
    private ToolStatus status = ToolStatus.Null;

    [SerializeField]
    private AudioClip selectedAudioClip;

    public ToolStatus Status
    {
        get
        {
            return status;
        }
        set
        {
            // Assigning the same state again is skipped, so the sound does not restart and running
            // fades are not killed.
            if (status != value)
            {
                status = value;
                switch (status)
                {
                    case ToolStatus.Empty:
                        // Each case turns the other three lists off before turning its own list
                        // on. An object listed under two states therefore ends up on.
                        SetActive(ref UnselectedList, false);
                        SetActive(ref SelectedList, false);
                        SetActive(ref AvoidUseList, false);
                        SetActive(ref EmptyList, true);
                        break;
                    case ToolStatus.Unselected:
                        SetActive(ref SelectedList, false);
                        SetActive(ref EmptyList, false);
                        SetActive(ref AvoidUseList, false);
                        SetActive(ref UnselectedList, true);
                        break;
                    case ToolStatus.Selected:
                        SetActive(ref UnselectedList, false);
                        SetActive(ref EmptyList, false);
                        SetActive(ref AvoidUseList, false);
                        SetActive(ref SelectedList, true);
                        // The selected clip replaces whatever clip the shared tool loop source
                        // held before it is played.
                        Base.Instance.SoundControl.ToolLoopSource.clip = selectedAudioClip;
                        Base.Instance.SoundControl.Play.Invoke(Base.Instance.SoundControl.ToolLoopSource);
                        break;
                    case ToolStatus.AvoidUse:
                        SetActive(ref EmptyList, false);
                        SetActive(ref UnselectedList, false);
                        SetActive(ref SelectedList, false);
                        SetActive(ref AvoidUseList, true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only Shuffle and Hammer buttons are shown or hidden here. Other tool types, including
    /// ShuffleBoost, keep their active state.
    /// </summary>
    public void OnEnableTools(bool enableShuffle, bool enableHammer)
    {
        if (ToolType == GameToolType.Shuffle)
        {
            gameObject.SetActive(enableShuffle);
        }
        else if (ToolType == GameToolType.Hammer)
        {
            gameObject.SetActive(enableHammer);
        }
    }

    public void SetAvoidUse(bool avoidUseShuffle, bool avoidUseHammer)
    {
        // ShuffleBoost follows the shuffle flag.
        if (ToolType == GameToolType.Shuffle || ToolType == GameToolType.ShuffleBoost)
        {
            if (avoidUseShuffle)
            {
                Status = ToolStatus.AvoidUse;
            }
            else if (Status == ToolStatus.AvoidUse)
            {
                // Lifting the restriction recomputes the state from the tool count. No in-use tool
                // is passed, so the button comes back as unselected or empty, not selected.
                UpdateUI();
            }
        }
        else if (ToolType == GameToolType.Hammer)
        {
            if (avoidUseHammer)
            {
                Status = ToolStatus.AvoidUse;
            }
            else if (Status == ToolStatus.AvoidUse)
            {
                UpdateUI();
            }
        }
    }

    /// <summary>
    /// With 3 tools of this type and inUseTool equal to ToolType, the count shows "3" and the state
    /// becomes Selected. With 0 tools the state is Empty whatever tool is in use.
    /// </summary>
    private void UpdateUI(GameToolType inUseTool = GameToolType.None)
    {
        int num = GameTool.GetToolNumber(ToolType);
        UpdateNumUI(num);
        if (num > 0)
        {
            Status = (ToolType == inUseTool) ? ToolStatus.Selected : ToolStatus.Unselected;
        }
        else
        {
            Status = ToolStatus.Empty;
        }
    }

    public void OnGameToolChanged(GameTool gameTool)
    {
        // Buttons of type None never update. AvoidUse is kept until SetAvoidUse clears it.
        if (ToolType == GameToolType.None || Status == ToolStatus.AvoidUse)
        {
            return;
        }
        UpdateUI(gameTool.InUseTool);
    }

    private void UpdateNumUI(int num)
    {
        // Without a number text, neither the count nor either background is updated.
        if (NumText != null)
        {
            if (num <= 0)
            {
                NumText.text = string.Empty;
                NumText.gameObject.SetActive(false);
                if (NumZeroBg != null)
                {
                    // With the EnableWhite setting the zero background stays hidden, so an empty
                    // tool shows neither a number nor a background.
                    if (Base.Instance.Settings.EnableWhite)
                    {
                        NumZeroBg.SetActive(false);
                    }
                    else
                    {
                        NumZeroBg.SetActive(true);
                    }
                }
                if (NumBg != null)
                {
                    NumBg.SetActive(false);
                }
            }
            else
            {
                NumText.text = num.ToString();
                NumText.gameObject.SetActive(true);
                if (NumZeroBg != null)
                {
                    NumZeroBg.SetActive(false);
                }
                if (NumBg != null)
                {
                    NumBg.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Objects with a FadeInOutUI fade, and their raycast blocking follows the target state at
    /// once, so hidden items stop taking clicks before the fade ends. Other objects switch
    /// instantly. The lists are passed by ref but none is reassigned.
    /// </summary>
    private void SetActive(ref List<GameObject> list, bool active)
    {
        foreach (var item in list)
        {
            FadeInOutUI fadeIO = item.GetComponent<FadeInOutUI>();
            if (fadeIO != null)
            {
                fadeIO.BlocksRayCasts(active);
                fadeIO.Fade(active);
            }
            else
            {
                item.SetActive(active);
            }
        }
    }

    public enum ToolStatus
    {
        /// <summary>
        /// Null is only the initial value; the setter's switch has no case for it.
        /// </summary>
        Null = -2,
        Empty = -1,
        Unselected = 0,
        Selected = 1,
        AvoidUse = 2
    }
}
