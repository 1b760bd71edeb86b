/*
 * Hides a tutorial hint once either of two watched grid cells becomes empty. It also hides
 * upToBeDisableThunder once the cell at the upThunder coordinates holds a cell tagged Cross. Both
 * checks run every frame against the grid of the GameView on TutorManager's GameBlocks.
 */
using UnityEngine;
using UnityEngine.UI;

public class a012hint : MonoBehaviour {
    #region Interface Methods
    void Start () {
	}

	void Update () {
        if(gameObject.activeSelf)
        {
            if (Cell.IsNullOrEmpty (TutorManager.Instance.GameBlocks.GetComponent<GameView> ().GetGame ().Grid.GetCell (watchX1, watchY1))
                || Cell.IsNullOrEmpty (TutorManager.Instance.GameBlocks.GetComponent<GameView> ().GetGame ().Grid.GetCell (watchX2, watchY2))) {
                gameObject.SetActive(false);
            }
        }

        // The null-or-empty check comes first, so Tag is read only from a real cell.
        // upToBeDisableThunder must be assigned, and once it is hidden this check stays false.
        if(upToBeDisableThunder.activeSelf && !Cell.IsNullOrEmpty (TutorManager.Instance.GameBlocks.GetComponent<GameView>().GetGame ().Grid.GetCell (upThunderX, upThunderY)) && TutorManager.Instance.GameBlocks.GetComponent<GameView>().GetGame ().Grid.GetCell (upThunderX, upThunderY).Tag == Cell.Tags.Cross) {
            upToBeDisableThunder.SetActive (false);
        }
	}
	#endregion

	#region Instance Variables
    public int watchX1;
    public int watchY1;
    public int watchX2;
    public int watchY2;
    public int upThunderX;
    public int upThunderY;
    public GameObject upToBeDisableThunder;
	#endregion
}
