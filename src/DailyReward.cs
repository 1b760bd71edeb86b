/*
 * Runs a pick-one reward screen. The player taps one face-down icon, a reward is drawn at random
 * from a fixed table and granted at once, then the chosen icon and afterwards all the other icons
 * turn over in timed steps. Awake builds the table and Start scales its counts. OnClickIcon
 * shuffles the table and grants entry 0, and the Show coroutine reveals the entries. Close raises
 * OnClose and destroys the whole object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using UnityEngine.Events;
using System.Collections.Generic;

internal class DailyReward : MonoBehaviour {
	/// <summary>
	/// One reward entry: the type string passed to StoreControl.AddStuff and used in the name key,
	/// the amount to give, and the sprite for the revealed icon.
	/// </summary>
	struct RewardOption
	{
		public string Type;
		public int Count;
		public Sprite Sprite;
	}
	public Sprite HeartSprite;
	public Sprite ShuffleSprite;
	public Sprite HammerSprite;
	public Sprite BoostSprite;
	public GameObject TurnEffectPrefab;
	public LangTextCtrl Title;
	public Button[] Icons;
	public LangTextCtrl RewardName;
	public LangTextCtrl Description;
	public Button OkButton;
	public float FinalDelay;
	public AudioClip BurstSound;
	public AudioClip BurstAllSound;
	public float TurnDelay= 1.5f;
	public float UnselectedDelay = 1.0f;

    RewardOption[] options;
    /// <summary>
    /// Set by the first tap so later taps on any icon are ignored. It is never cleared, so each
    /// instance grants one reward.
    /// </summary>
    bool hasChosen;

	public UnityEvent OnClose = new UnityEvent();
	public bool ShowPromotion;


    void Awake()
    {
        // Nine fixed entries. Hearts appear four times, so a heart reward is drawn more often than
        // any other type. The sprite fields are read here, so they must be assigned before Awake
        // runs.
        options = new RewardOption[9];
        options[0].Type = "heart";
        options[0].Count = 2;
        options[0].Sprite = HeartSprite;
        options[1].Type = "heart";
        options[1].Count = 2;
        options[1].Sprite = HeartSprite;
        options[2].Type = "heart";
        options[2].Count = 3;
        options[2].Sprite = HeartSprite;
        options[3].Type = "heart";
        options[3].Count = 5;
        options[3].Sprite = HeartSprite;
        options[4].Type = "shuffle";
        options[4].Count = 1;
        options[4].Sprite = ShuffleSprite;
        options[5].Type = "shuffle";
        options[5].Count = 2;
        options[5].Sprite = ShuffleSprite;
        options[6].Type = "hammer";
        options[6].Count = 1;
        options[6].Sprite = HammerSprite;
        options[7].Type = "boost";
        options[7].Count = 1;
        options[7].Sprite = BoostSprite;
        options[8].Type = "boost";
        options[8].Count = 2;
        options[8].Sprite = BoostSprite;
    }

    void Start()
    {
        if(Base.Instance.AlvaRaCrossReady && ShowPromotion)
        {
            AlvaraPromoManager.Show();
        }
		// Each of the two checks doubles every count. With both true, mul is 4 and the 5-heart
		// entry becomes 20. Awake has already built the table when this runs.
		int mul = 1;
		if(StaticMethods.IsDec2016())
		{
			mul *= 2;
		}
		if(Base.Instance.Settings.EnableWhite)
		{
			mul *= 2;
		}
		if(mul>1)
		{
			for(int i=0; i<options.Length; i++)
			{
				options[i].Count *= mul;
			}
		}
    }

    void OnEnable()
    {
        GetComponent<CanvasGroup>().DOFade(0, 0.25f).From();
    }

    public void OnClickIcon(Button icon)
    {
        if (hasChosen) return;
        hasChosen = true;
        // Shuffles the table in place so options[0] becomes the random pick. The reward is granted
        // before any animation, so closing early still keeps it.
        Core.RandomPermuteList(options);
        RewardOption option = options[0];
        StoreControl.AddStuff(option.Type, option.Count);
        StartCoroutine(Show(icon));
    }

    IEnumerator Show(Button icon)
    {
        {
            RewardOption option = options[0];
            // Each icon must have its children in this order: 0 symbol image, 1 panel image, 2
            // count text, 3 question-mark image.
            Image symbol = icon.transform.GetChild(0).GetComponent<Image>();
            Image panel = icon.transform.GetChild(1).GetComponent<Image>();
            Text count = icon.transform.GetChild(2).GetComponent<Text>();
            Image question = icon.transform.GetChild(3).GetComponent<Image>();
            {
                GameObject turn = Instantiate(TurnEffectPrefab);
                turn.transform.SetParent(question.transform.parent, false);
                turn.transform.localPosition = question.transform.localPosition;
            }
            Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, BurstSound);
            yield return new WaitForSeconds(TurnDelay);
            question.gameObject.SetActive(false);
            panel.gameObject.SetActive(true);
            symbol.gameObject.SetActive(true);
            symbol.sprite = option.Sprite;
            count.gameObject.SetActive(true);
            count.text = option.Count.ToString();
            RewardName.gameObject.SetActive(true);
            RewardName.GetComponent<Text>().DOFade(0, 0.3f).From();
            // Builds the key from the type. For example, a heart entry with count 3 gives the key
            // "[heart] + {0}" with the parameter "3".
            RewardName.SetKey("[" + option.Type + "] + {0}", option.Count.ToString());
        }
        Description.SetKey(string.Empty);
        // After UnselectedDelay, every other icon plays the turn effect at once, with a single
        // burst sound.
        yield return new WaitForSeconds(UnselectedDelay);
        Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, BurstAllSound);
        foreach (Button other in Icons)
        {
            if (icon!=other)
            {
                Image question = other.transform.GetChild(3).GetComponent<Image>();
                GameObject turn = Instantiate(TurnEffectPrefab);
                turn.transform.SetParent(question.transform.parent, false);
                turn.transform.localPosition = question.transform.localPosition;
            }
        }
        yield return new WaitForSeconds(TurnDelay);
        // The other icons take entries 1, 2, ... in Icons order, skipping the tapped one, so Icons
        // may hold at most as many buttons as the table has entries. They are shown without the
        // panel, which only the chosen icon gets.
        int optionIndex = 1;
        foreach (Button other in Icons)
        {
            if (icon != other)
            {
                RewardOption option = options[optionIndex++];
                Image symbol = other.transform.GetChild(0).GetComponent<Image>();
                Image panel = other.transform.GetChild(1).GetComponent<Image>();
                Text count = other.transform.GetChild(2).GetComponent<Text>();
                Image question = other.transform.GetChild(3).GetComponent<Image>();
                question.gameObject.SetActive(false);
                panel.gameObject.SetActive(false);
                symbol.gameObject.SetActive(true);
                symbol.sprite = option.Sprite;
                count.gameObject.SetActive(true);
                count.text = option.Count.ToString();
            }
        }
        // After FinalDelay, the description switches to the next-day key and the OK button fades
        // in.
        yield return new WaitForSeconds(FinalDelay);
        Description.GetComponent<Text>().DOFade(0, 0.3f).From();
        Description.SetKey("daily_tomorrow");
        OkButton.targetGraphic.DOFade(0, 0.3f).From();
        
        OkButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Listeners run before the object is destroyed. Main also calls this to discard the screen
    /// when no reward is due.
    /// </summary>
    public void Close()
    {
        OnClose.Invoke();
        Destroy(this.gameObject);
    }
}
