/*
 * Runs the pre-level boost dialog, which shows the stored boost count and lets the player spend a
 * boost or watch a video for one. It rolls up to three distinct kinds weighted by the stage's
 * rates and applies the chosen kind to the game view before starting its initial display. Opening
 * the dialog subscribes to the ad manager's video-finished event, and closing it unsubscribes. A
 * free-video cooldown is kept in player data as a timestamp string and counted down on screen.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class BoostPanel : MonoBehaviour
{
	public static readonly string NextFreeBoostTimeKey = "BOOST.nextTime";

	[SerializeField] GameView gameView;
	[SerializeField] DialogController dialogController;

	public AudioClip DialogSound = null;
	public AudioClip SelectBoostSound = null;
	public AudioClip[] PopBoostSound;

	public DialogController SelectController = null;
	public Sprite[] BoostSprites = null;
	public Sprite[] SelectedBoostSprites = null;
	public Image[] BoostIcons = null;
	public GameObject[] BoostIconEffects = null;
	public Image[] SelectedBoostIcons = null;

	public Toggle[] BoostToggles = null;
	public LangTextCtrl BoostTitle = null, SelectBoostText = null;
	public Button BoostSelectPlayButton = null;

	[SerializeField] Text boostNumText = null;
	[SerializeField] GameObject useBoostButton = null;
	[SerializeField] GameObject noBoostButton = null;
	[SerializeField] GameObject buyBoostButton = null;
	[SerializeField] GameObject freeVideoButton = null;

	[SerializeField]BoostPanelResult boostResult;

	private AdManager adMgr;

	public float TimeBeforeCloseWithBoost = 1.5f;
	public float BoostPopupTime = 0.5f;
	public float BoostApplianceDelay = 1.5f;
	private float FreeBoostCoolDown = PublisherValues.FreeBoostCoolDown;

	public LangTextCtrl FreeBoostText;
	/// <summary>
	/// Stays 0 unless a boost is used, so a game started without one gets no appliance delay.
	/// </summary>
	float actualBoostApplianceDelay;

	void Awake() {
		boostKinds = new[] {Boost.Kinds.Count, Boost.Kinds.Count, Boost.Kinds.Count};

		adMgr = Base.Instance.GetComponent<AdManager>();
	}

	string GetBoostRate() {
		var stageName = gameView.GetStageName();
		var stageInfo = Stages.Dict[stageName];
		// Returns the stage's slash-separated weights, one per Boost.Kinds index, such as
		// "2/1/0/1"; the value "0" alone disables the dialog.
		return stageInfo["boost_rate"].Trim();
	}

	public void PlayWithoutBoost() {
		dialogController.Close();
	}

	bool showGoalDialog = true;
	public void OnGameViewInitialize() {
		// A boost that is already set or applied skips both this dialog and the goal dialog, while
		// a rate of "0" skips only this dialog. Both non-boost branches reset the stored
		// ShuffleBoost count to 0.
		if(gameView.BoostHasApplied || gameView.GetBoost() != null) {
			showGoalDialog = false;
			OnDialogEnd();
		} else if(GetBoostRate() == "0") {
			Base.Instance.PlayerData.SetInt(GameToolType.ShuffleBoost.ToString(), 0);
			OnDialogEnd();
		} else {
			Base.Instance.PlayerData.SetInt(GameToolType.ShuffleBoost.ToString(), 0);
			dialogController.Open();
		}
	}

	public void OnDialogStart() {
		if (adMgr == null) {
			adMgr = Base.Instance.GetComponent<AdManager>();
		}

		adMgr.VideoFinishedEvent.AddListener(OnVideoFinish);
		
		UpdateUI();
		Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, DialogSound);
	}

	public void OnDialogEnd() {
		ScreenStackManager.Instance.PopScreen(dialogController.GetComponent<ScreenBehaviour>());
		adMgr.VideoFinishedEvent.RemoveListener(OnVideoFinish);

        // When boosts were rolled, the UseBoost coroutine starts the display instead, so this
        // branch must not run it a second time.
        if(boostKinds[0] == Boost.Kinds.Count) {
            gameView.InitialDisplay(actualBoostApplianceDelay, showGoalDialog);
            Destroy(gameObject, 120f);
        }
	}

	public void OnVideoFinish() {
		// Grants one boost that UseBoost later deducts, unless a pending tutorial boost is
		// consumed instead.
		Base.Instance.PlayerData.SetInt("Boost", Base.Instance.PlayerData.GetInt("Boost", 0)+1);
		UseRandomBoost();
	}

    Boost.Kinds[] boostKinds;
	/// <summary>
	/// Builds a list that holds each kind index as many times as its weight, skips kinds already in
	/// slots 0 and 1, and picks uniformly from it. With "2/1/0/1", Bomb appears twice and Cross and
	/// Ray once each, so Bomb is chosen with probability 2/4. The result is Count when every
	/// weighted kind is excluded.
	/// </summary>
	Boost.Kinds GenerateRandomBoost(int[] rates) {
		var chosen = Boost.Kinds.Count;
		var list = new System.Collections.Generic.List<Boost.Kinds>();

		for(int i=0;i < rates.Length;++i) {
			if(i != (int) boostKinds[0] && i != (int) boostKinds[1]) {
				var r = rates[i];
				for(int j=0;j < r;++j)
					list.Add((Boost.Kinds) i);
			}
		}

		if(list.Count > 0) {
            chosen = list[UnityEngine.Random.Range(0, list.Count)];
		}
		return chosen;
	}

	public void UseRandomBoost() {
		dialogController.ScreenBeh.AllowEscapeKey = false;

		string boostRate = GetBoostRate();
		string[] splitted = boostRate.Split('/');
		int[] boostRates = new int[splitted.Length];
		for (int i = 0; i < splitted.Length; i++) {
			boostRates[i] = Convert.ToInt32(splitted[i]);
		}

        // Slots fill in order so that each call excludes the kinds already placed: slot 1 avoids
        // slot 0's kind, and slot 2 avoids both.
        boostKinds[0] = GenerateRandomBoost(boostRates);
        boostKinds[1] = GenerateRandomBoost(boostRates);
        boostKinds[2] = GenerateRandomBoost(boostRates);

		dialogController.Close();
		SelectController.Open();

        StartCoroutine(ShowBoostIcons());
	}

    IEnumerator ShowBoostIcons() {
		yield return new WaitForSeconds(BoostPopupTime);

		for (int i = 0; i < boostKinds.Length; i++) {
			// With fewer rated kinds than slots, a slot left at Count shows no icon.
			if (boostKinds[i] == Boost.Kinds.Count) {
				continue;
			}
            BoostIconEffects[i].SetActive(true);
			Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, PopBoostSound[i]);
			yield return new WaitForSeconds(BoostPopupTime);
            BoostIcons[i].sprite = BoostSprites[(int)boostKinds[i]];
            SelectedBoostIcons[i].sprite = SelectedBoostSprites[(int)boostKinds[i]];
		}

		for (int i = 0; i < BoostToggles.Length; i++) {
			BoostToggles[i].interactable = boostKinds[i] != Boost.Kinds.Count;
		}
    }

	public void UseBoost() {
		// Turns off input on the whole panel so that a second tap cannot start another UseBoost
		// coroutine.
		GetComponent<CanvasGroup>().interactable = false;
		GetComponent<CanvasGroup>().blocksRaycasts = false;

		for (int i = 0; i < BoostToggles.Length; i++) {
			if (BoostToggles[i].isOn) {
                StartCoroutine(UseBoost(boostKinds[i]));
				break;
			}
		}
	}

	public void OnBoostToggle(int index) {
		if (BoostToggles[index].isOn) {
			// Title keys use the kind's number, such as "boost_3" for Ray, which is the same key
			// BoostPanelResult shows.
			BoostTitle.SetKey("boost_" + (int)boostKinds[index]);
			Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, SelectBoostSound);
			if (!BoostTitle.gameObject.activeSelf) {
				BoostTitle.gameObject.SetActive(true);
				BoostTitle.GetComponent<Text>().DOFade(0, 0.3f).From();
				SelectBoostText.gameObject.SetActive(false);
				BoostSelectPlayButton.interactable = true;
			}
			return;
		}
	}

	IEnumerator UseBoost(Boost.Kinds boostKind) {
		// A pending tutorial boost is used up instead of a stored one, matching the extra boost
		// that UpdateUI counts.
		if (TutorManager.Instance != null && TutorManager.Instance.BoostCount > 0) {
			TutorManager.Instance.BoostCount = 0;
		}
		else {
			Base.Instance.PlayerData.SetInt("Boost", Base.Instance.PlayerData.GetInt("Boost", 0) - 1);
			Base.Instance.PlayerData.Save();
		}

		var boost = new Boost(boostKind);
		gameView.SetBoost(boost);

		boostResult.SetKind(boostKind, BoostSprites);
		boostResult.gameObject.SetActive(true);

		actualBoostApplianceDelay = BoostApplianceDelay;

		yield return new WaitForSeconds(TimeBeforeCloseWithBoost);
		SelectController.Close();
		gameView.InitialDisplay(actualBoostApplianceDelay, showGoalDialog);
		Destroy(gameObject, 10f);
	}

	public void UpdateUI() {
		int boostNum = Base.Instance.PlayerData.GetInt("Boost", 0);
		
		//tutor
		if (TutorManager.Instance != null && TutorManager.Instance.BoostCount > 0) {
			boostNum++;
		}

		boostNumText.text = boostNum.ToString();
		if(boostNum > 0) {
			useBoostButton.SetActive(true);
			// With EnableWhite, the no-boost button stands in for the buy button; only the button
			// for the current mode is toggled.
			if(Base.Instance.Settings.EnableWhite) {
				noBoostButton.SetActive(false);
			} else {
				buyBoostButton.SetActive(false);
			}
		} else {
			useBoostButton.SetActive(false);
			if(Base.Instance.Settings.EnableWhite) {
				noBoostButton.SetActive(true);
			} else {
				buyBoostButton.SetActive(true);
			}
		}

		UpdateFreeBoostUI();
	}

	void EnableFreeBoost() {
		// With EnableWhite, the video step is skipped, so the button shows even when the ad
		// manager has no video.
		var hasVideo = Base.Instance.Settings.EnableWhite || adMgr.HasVideo();
		FreeBoostText.SetKey("freeboost");
		freeVideoButton.GetComponent<Button>().interactable = hasVideo;
		freeVideoButton.SetActive(hasVideo);
		// Clearing the timestamp marks the free boost as available for the next UpdateFreeBoostUI.
		Base.Instance.PlayerData.SetString(NextFreeBoostTimeKey, string.Empty);
	}

	void UpdateFreeBoostUI() {
		if (freeBoostCoroutine != null) {
			StopCoroutine(freeBoostCoroutine);
		}

		var nextTime = Base.Instance.PlayerData.GetString(NextFreeBoostTimeKey, string.Empty);
		if(nextTime.Length > 0) {
			var leftTimeFloat = HeartManager.LeftSecFromTimestamp(nextTime);
			if(leftTimeFloat > 0f) { //not allowed yet
				FreeBoostText.SetKey("[nextfreeboost]{0}");
				freeVideoButton.GetComponent<Button>().interactable = false;
				freeVideoButton.SetActive(true);

				freeBoostCoroutine = FreeBoostCoroutine(leftTimeFloat);
				StartCoroutine(freeBoostCoroutine);
				return;
			}
		}

		EnableFreeBoost();
	}

	IEnumerator freeBoostCoroutine;
	IEnumerator FreeBoostCoroutine(float leftTime) {
		while(true) {
			// Formats the remaining seconds as mm:ss, so 125.7 floors to 125 and gives "02:05".
			var sec = Mathf.FloorToInt(leftTime);
			var min = sec / 60;
			sec= sec % 60;
			FreeBoostText.SetParams(min.ToString("D2") + ":" + sec.ToString("D2"));

			// Subtracts the wall-clock time that actually passed instead of assuming one second,
			// because WaitForSeconds follows scaled game time.
			var timeBefore = DateTime.UtcNow;
			yield return new WaitForSeconds(1f);
			leftTime -= (float)(DateTime.UtcNow - timeBefore).TotalSeconds;
			if(leftTime <= 0f) {
				EnableFreeBoost();
				freeBoostCoroutine = null;
				break;
			}
		}
	}

	public void ShowVideo() {
		// The cooldown starts when the video is requested, before it finishes. In EnableWhite mode
		// the reward is granted at once.
		Base.Instance.PlayerData.SetString(NextFreeBoostTimeKey, HeartManager.LeftSecTimestamp(FreeBoostCoolDown));
		if (Base.Instance.Settings.EnableWhite) {
			OnVideoFinish();
		} else {
			adMgr.ShowVideo();
		}
	}
}
