/*
 * Opens a stage preview dialog with the stage number, the player's score and stars, and friend
 * medals. It shows only the target-block objects whose names match the stage's target cells.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StagePanel : MonoBehaviour {
	[SerializeField]
	private DialogController dialog;
	[SerializeField]
	private Text stageNumberText;
	public GameObject[] Stars;
	[SerializeField]
	private Text userScoreText;
	[SerializeField]
	private List<GameObject> allTargetBlocks = new List<GameObject>();
	[SerializeField]
	private MedalUI medalUI;

	public void Open(int stageNumber, StageScore score, 
		HashSet<Cell> targetCells, List<ScoreData> scoreDataList) {

		// Set Texts
		stageNumberText.text = stageNumber.ToString();
		userScoreText.text = score.Score.ToString();
		
		// Set Stars
		for(int starIndex = 0; starIndex < score.Star; ++starIndex) {
			Stars[starIndex].SetActive(true);
		}
		// Stars from index score.Star up are hidden; with 1 star and 3 objects, index 0 shows and
		// indexes 1 and 2 hide.
		for(int starIndex = score.Star; starIndex < Stars.Length; ++starIndex) {
			Stars[starIndex].SetActive(false);
		}
		
		// Set TargetBlocks
		HashSet<string> activeBlockNames = new HashSet<string>();
		foreach(var cell in targetCells) {
			// The name is the color, or "Random" for random-colored cells, followed by the tag. It
			// must exactly equal a block object's name for that block to show.
			string blockName = (cell.Color == Cell.Colors.Random 
								? "Random": cell.Color.ToString()) 
								+ cell.Tag.ToString();
			activeBlockNames.Add(blockName);
		}
		foreach(var block in allTargetBlocks) {
			block.SetActive(activeBlockNames.Contains(block.name));
		}

		// Set Medal
		medalUI.Set(scoreDataList);

		// Open Dialog
		dialog.Open();
	}

	public void Close() {
		dialog.Close();
	}
}
