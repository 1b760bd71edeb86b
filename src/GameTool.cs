/*
 * Holds which game tool the player has selected and how many of each they own. Counts live in
 * PlayerData under the enum name. During a tutorial, TutorManager's ToolCount is added on top for
 * every tool except ShuffleBoost, which is stored as a 0 or 1 flag. Every count change saves
 * PlayerData and runs UpdateGameTool, which drops a selection that has run out, raises OnChanged
 * and stops the tool loop sound when nothing is selected.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[Serializable]
public class OnGameToolEvent : UnityEvent<GameTool>
{
}

[Serializable]
public class OnGameToolEnableTools : UnityEvent<bool, bool>
{
}

[Serializable]
public class OnGameToolAvoidUse : UnityEvent<bool, bool> 
{
}

public class GameTool : MonoBehaviour {
    public OnGameToolEvent OnChanged = new OnGameToolEvent();
    public OnGameToolEnableTools OnEnableTools;
    public OnGameToolAvoidUse OnAvoidUse;
	[ReadOnly][SerializeField] GameToolType inUseTool;
	public GameToolType InUseTool{
		get{
			return inUseTool;
		}
		set{
			// Only a real change refreshes the listeners.
			if(inUseTool != value){
				inUseTool = value;
				UpdateGameTool();
			}
		}
	}

    public void EnableTools(bool enableShuffle, bool enableHammer){
        OnEnableTools.Invoke(enableShuffle, enableHammer);
    }

    public void AvoidUse(bool avoidUseShuffle, bool avoidUseHammer = false)
    {
        OnAvoidUse.Invoke(avoidUseShuffle, avoidUseHammer);
    }

    public void SetInUseTool(string toolType) {
        // An empty name clears the selection. Other names are parsed ignoring case, and an unknown
        // name makes Enum.Parse throw.
        if (toolType.Length == 0) InUseTool = GameToolType.None;
        else InUseTool = (GameToolType)Enum.Parse(typeof(GameToolType), toolType, true);
    }

    public void UpdateGameTool(){
        // The selection falls back to None when the tool has run out.
        if(inUseTool != GameToolType.None && GetToolNumber(inUseTool) <= 0){
            inUseTool = GameToolType.None;
        }

        OnChanged.Invoke(this);

        if(inUseTool == GameToolType.None && Base.Instance.SoundControl.ToolLoopSource.isPlaying){
            Base.Instance.SoundControl.ToolLoopSource.Stop();
        }
    }

    public static int GetToolNumber(GameToolType toolType){
        if (toolType == GameToolType.None) return 0;
        // A stored 2 with a tutorial ToolCount of 1 reports 3.
        int i = Base.Instance.PlayerData.GetInt(toolType.ToString(), 0);
        if (TutorManager.Instance != null && toolType != GameToolType.ShuffleBoost)
        {
            i += TutorManager.Instance.ToolCount;
        }
        return i;
    }
    

    public void AddToolNumber(GameToolType toolType, int num){
        if (toolType == GameToolType.None || num == 0) return;
        
        if (toolType == GameToolType.ShuffleBoost)
        {
            // ShuffleBoost is a flag: any gain sets it to 1 and any loss sets it to 0.
            Base.Instance.PlayerData.SetInt(toolType.ToString(), num > 0 ? 1 : 0);         
        }
        else
        {
            // Spending one while the tutorial grants tools uses up the tutorial allowance and
            // leaves the stored count unchanged.
            if (TutorManager.Instance != null && num == -1 && TutorManager.Instance.ToolCount > 0)
            {
                num = 0;
                TutorManager.Instance.ToolCount = 0;
            }
            Base.Instance.PlayerData.SetInt(toolType.ToString(), num + Base.Instance.PlayerData.GetInt(toolType.ToString(), 0));
        }

        Base.Instance.PlayerData.Save();
        UpdateGameTool();
    }

    public void UseTool(){
        // With no tool selected this does nothing, since AddToolNumber ignores None.
        AddToolNumber(inUseTool, -1);
    }
}
