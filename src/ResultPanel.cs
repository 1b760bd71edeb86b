/*
 * Shows one dialog in either a win or a lose layout. OpenWin plays the win audio, lights one star
 * object per earned star, and fills the title, score and friend medals. OpenLose hides the win
 * parts, picks a lose message, and counts losses to show an ad page. OnClose fires when the panel
 * object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour {
	[SerializeField]
	private DialogController dialog;
	[SerializeField]
	private GameObject winPanel;
	[SerializeField]
	private GameObject losePanel;
	[SerializeField]
	private GameObject winEffect;
	[SerializeField]
	private List<GameObject> starObjList = new List<GameObject>();
	[SerializeField]
	private MedalUI medalUI;
	[SerializeField]
	private LangTextCtrl winTitleText;
	[SerializeField]
	private Text winScoreText;
	[SerializeField]
	private string winQuitTextKey = "ok_for_continue";
	[SerializeField]
	private string loseQuitTextKey = "quit";
	[SerializeField]
	private LangTextCtrl quitTextCtrl;
	public LangTextCtrl LoseText;
	public AudioClip WinAudioClip;

	public UnityEngine.Events.UnityEvent OnClose;

	/// <summary>
	/// Being static, the count carries across panel instances.
	/// </summary>
	private static int loseCount = 0;
	public void OpenLose(bool isUnbalanced) {
		winPanel.SetActive(false);
		winEffect.SetActive(false);
		medalUI.SetOff();

		losePanel.SetActive(true);
		EffectHub.Instance.PlayLoseSound();


		quitTextCtrl.SetKey(loseQuitTextKey);
		if(isUnbalanced) {
			LoseText.SetKey("stage_lose_holyshadow");
		} else {
			LoseText.SetKey("stage_lose_cannotmove");
		}

		dialog.Open();

		loseCount++;
		// Resetting on reaching 3 means the ad shows on losses 3, 6, 9 and so on.
		if(loseCount >= 3) {
			loseCount = 0;
			Base.Instance.GetComponent<AdManager>().ShowPage();
		}
	}

	public void OpenWin(string stageName, int stageNumber, int score, int star) {
		Base.Instance.SoundControl.PlayOneShot(
			Base.Instance.SoundControl.WinningSource, WinAudioClip);

		winPanel.SetActive(true);
		winEffect.SetActive(true);
		EffectHub.Instance.PlayWinSound();

		losePanel.SetActive(false);

		quitTextCtrl.SetKey(winQuitTextKey);

		for(int cellIndex = 0; cellIndex < starObjList.Count; ++cellIndex) {
			// With star = 2 and four objects, indexes 0 and 1 are shown and 2 and 3 are hidden.
			starObjList[cellIndex].SetActive(cellIndex < star);
		}
		winTitleText.SetParams(stageNumber.ToString());
		winScoreText.text = score.ToString();
		medalUI.Set(Base.Instance.FriendsData.GetScoreData(stageName));

		dialog.Open();
	}

	void OnDestroy() {
		OnClose.Invoke();
	}

}
