using UnityEngine;

/// <summary>
/// The dialog that opens a stage: its number and goals. The goal views it is given show once it has closed.
/// </summary>
public class GoalDialog : MonoBehaviour
{
    public DialogController Dialog;
    public LangTextCtrl Title;
    GameObject[] goalViews = new GameObject[0];

    public void SetParams(int stageNumber, GameObject star, GameObject sun, GameObject moon)
    {
        Title.SetParams(stageNumber.ToString());
        goalViews = new[] { star, sun, moon };
        Dialog.OnDialogEnd.AddListener(ShowGoalViews);
    }

    void ShowGoalViews()
    {
        Dialog.OnDialogEnd.RemoveListener(ShowGoalViews);
        foreach (GameObject view in goalViews)
            view.SetActive(true);
    }
}
