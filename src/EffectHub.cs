/*
 * Holds the inspector-set timings, prefabs and clips for board effects behind a static Instance,
 * and plays their sounds through Base.Instance.SoundControl. Group, placement and shake sounds
 * pick a random clip other than the one played last. Group and power-clear sounds first set the
 * pitch of their own source from pitchTable. Frozen, obstacle, power-clear and shuffle sounds can
 * be delayed by coroutines run on this component.
 */
using UnityEngine;
using System.Collections;

public class EffectHub : MonoBehaviour
{

	/// <summary>
	/// Set in Awake, so it is null until this component has woken; with more than one hub, the last
	/// one to wake wins.
	/// </summary>
	public static EffectHub Instance;

	/**
	 * Merge
	 **/
	[Header("Block")]
	public float BlockLightTime;
	public Vector4 BlockLightMultiplier;
	public float BlockLightToSpriteTime;
	public float BlockGrowTime;
	public float BlockShrinkTime;
	public float BlockShakeTime;
	public float BlockShakeStrength;
	public int BlockShakeVibrato;
	public float BlockShakeRandomness;
	public AudioClip[] ShakeAudioClips;
	/// <summary>
	/// Index of the shake clip played last, which the next pick skips; it starts at 0, so the first
	/// pick also skips clip 0.
	/// </summary>
	private int lastShakeClipPlayed;

	/**
	 * Placement
	 **/
	[Header("Placement")]
	public float PlaceCellTime;
	public float PowerIndicatorDelay;
	public GameObject[] PowerIndicatorParticleSystems;
	public AudioClip[] PlacementAudioClips;
	/// <summary>
	/// Same skip rule for placement clips, also starting at 0.
	/// </summary>
	private int lastPlacementClipPlayed;

	/**
	 * Frozen
	 **/
	[Header("Frozen")]
	public GameObject HitParticleSystem;
	public float FrozenTurnDelay;
	/// <summary>
	/// Extra wait that PlayDelayedFrozenSound adds to the caller's delay.
	/// </summary>
	public float FrozenSoundDelay = 0.2f;
	public AudioClip[] FrozenAudioClips;

	/**
	 * Obstacle
	 **/
	[Header("Obstacle")]
	public GameObject ObstacleParticleSystem;
	public float ObstacleDelay;
	public float ObstacleTurnDelay;
	/// <summary>
	/// Extra wait that PlayDelayedObstacleSound adds to the caller's delay.
	/// </summary>
	public float ObstacleSoundDelay = 0.2f;
	public AudioClip[] ObstacleAudioClips;

	/**
	 * Halo
	 **/
	[Header("Halo")]
	public GameObject[] HaloParticleSystems;
	public float HaloDelayDistanceRatio;
	public float HaloDelay;
	public float HaloTurnDelay;
	public float HaloGroupDelay;
	public AudioClip[] HaloAudioClips;

	/**
	 * Grouping
	 **/
	[Header("Grouping")]
	public float GroupDarkTime;
	public float GroupDarkOvershoot;
	public Vector4 GroupDarkMultiplier;
	public AudioClip[] GroupAudioClips;
	/// <summary>
	/// Same skip rule for group clips, also starting at 0.
	/// </summary>
	private int lastGroupClipPlayed;

	/**
	 * Trigger
	 **/
	[Header("Trigger")]
	public GameObject ClearParticleSystem;
	public float TriggerFirstDelay;
	public float GroupTriggerTime;
	public float PowerGrowDelay;
	public AudioClip[] PowerIndicatorAudioClips;
	public AudioClip[] PowerGrowAudioClips;
	public AudioClip PowerClearAudioClip;
	public int PowerClearSoundCap;
	public float PowerClearSoundGap;
	public GameObject StarGoalSymbol;
	public GameObject SunGoalSymbol;
	public GameObject MoonGoalSymbol;
	public GameObject GoalParticleSystem;
	public float GoalDelay;
	public float GoalInterval;
	public float GoalTriggerTime;
	public float GoalStayTime;
	public float GoalSpeed;
	public Vector3 StarGoalAnchor;
	public Vector3 SunGoalAnchor;
	public Vector3 MoonGoalAnchor;
	public GoalView StarGoalView;
	public GoalView SunGoalView;
	public GoalView MoonGoalView;

	/**
	 * Bomb
	 **/
	[Header("Bomb")]
	public GameObject BombParticleSystem;
	public float BombToClearTime;
	public AudioClip BombAudioClip;
	public float BombTriggerTime;

	/**
	 * Cross
	 **/
	[Header("Cross")]
	public GameObject CrossParticleSystem;
	public float CrossToClearTime;
	public float CrossClearDelay;
	public AudioClip CrossAudioClip;
	public float CrossTriggerTime;

	/**
	 * Nexus
	 **/
	[Header("Nexus")]
	public GameObject NexusParticleSystem;
	public GameObject NexusCenterParticleSystem;
	public GameObject NexusLinkParticleSystem;
	public GameObject NexusPointParticleSystem;
	/// <summary>
	/// Link length drawn at scale 1: NexusEffect and HolyShadowLink pass distance / LinkLength to
	/// SetScale, so a hit twice this far away gives scale 2.
	/// </summary>
	public float LinkLength = (4.878788f);
	public float NexusToLinkTime;
	public float LinkToClearTime;
	public AudioClip NexusAudioClip;
	public AudioClip NexusLinkAudioClip;
	public float NexusTriggerTime;

	/**
	 * Super Nexus
	 **/
	public GameObject SuperNexusParticleSystem;
	public float SuperNexusTriggerTime;
	public float SuperNexusParticleSystemDelay;
	public float SuperNexusConvergeTime;
	public float SuperNexusDuration;
	public float SuperNexusToLinkTime;
	public float SuperNexusLinkToClearTime;
	public float SuperNexusLinkInterval;

	/**
	 * HolyShadow
	 **/
	[Header("HolyShadow")]
	public GameObject HolyLinkParticleSystem;
	public GameObject HolyPointParticleSystem;
	public GameObject HolyNexusParticleSystem;
	public GameObject ShadowLinkParticleSystem;
	public GameObject ShadowPointParticleSystem;
	public GameObject ShadowNexusParticleSystem;
	public float HolyShadowFirstClearDelay;
	public float HolyShadowFirstLinkDelay;
	public float HolyShadowClearDelay;
	public float HolyShadowLinkDelay;
	public float HolyShadowNexusDelay;

	/**
	 * Pop
	 **/
	[Header("Pop")]
	public GameObject PopCombo;
	public GameObject PopScore;
	public float PopDelay;
	public float PopShift;
	public float PopMoveDistance;
	public float PopMoveTime;
	public float ComboShowTime;
	public float ComboStayTime;
	public float ComboFadeTime;
	public float ScoreShift;
	public float ScoreDelay;
	public float ScoreShowTime;
	public float ScoreStayTime;
	public float ScoreFadeTime;

	/**
	 * Boost
	 **/
	[Header("Boost")]
	public float BoostTime;
	public float BoostLongTime;
	public float BoostLongerTime;

	/**
	 * Source
	 **/
	[Header("Source")]
	public float ShuffleGrowDelay;

	/**
	 * Tool
	 **/
	[Header("Tool")]
	public AudioClip HammerAudioClip;
	public AudioClip HammerLoopAudioClip;
	public AudioClip ShuffleAudioClip;
	public AudioClip ShuffleLoopAudioClip;

	/**
	 * Result
	 **/
	[Header("Result")]
	public AudioClip[] WinAudioClips;
	public AudioClip[] LoseAudioClips;

	/// <summary>
	/// PlayGroupSound steps through these multipliers by combo number, and PlayPowerClearSound
	/// picks one at random; there are nine entries, so every combo above 9 plays at the last one.
	/// </summary>
	float[] pitchTable = new float[] { 1.0f, 1.05946f, 1.12246f, 1.18921f, 1.33484f, 1.49831f, 1.5874f, 1.7818f, 2.0f };

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
	}

	/// <summary>
	/// Time of a combo pop from its delay through show, stay and fade; the score timings are not
	/// counted.
	/// </summary>
	public float GetPopTotalTime ()
	{
		return PopDelay + ComboShowTime + ComboStayTime + ComboFadeTime;
	}

	public void PlayGroupSound (int comboNo)
	{
		// Clamps to the table length of 9 so that the index comboNo - 1 stays inside: combo 12
		// plays at 2.0, combo 3 at 1.12246.
		if (comboNo > pitchTable.Length) {
			comboNo = pitchTable.Length;
		}
		// The int overload of Random.Range excludes its maximum, so this draws 0 to Length - 2,
		// and the bump below skips the last clip: with 4 clips and last 2, a draw of 0, 1 or 2
		// becomes 0, 1 or 3.
		int rand = Random.Range (0, GroupAudioClips.Length - 1);
		if (rand >= lastGroupClipPlayed) {
			rand++;
		}
		var clip = GroupAudioClips [rand];
		// The pitch is set before the clip is handed to the source, and it stays on that source
		// for later sounds until changed.
		Base.Instance.SoundControl.GroupExplosionSource.pitch = pitchTable [comboNo - 1];
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.GroupExplosionSource, clip);
		// Remembered so that the next call cannot pick the same clip.
		lastGroupClipPlayed = rand;
	}

	public void PlayPlacementSound ()
	{
		// Same no-repeat pick as PlayGroupSound, with its own last index.
		int rand = Random.Range (0, PlacementAudioClips.Length - 1);
		if (rand >= lastPlacementClipPlayed) {
			rand++;
		}
		var clip = PlacementAudioClips [rand];
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, clip);
		lastPlacementClipPlayed = rand;
	}

	public void PlayShakeSound ()
	{
		int rand = Random.Range (0, ShakeAudioClips.Length - 1);
		if (rand >= lastShakeClipPlayed) {
			rand++;
		}
		var clip = ShakeAudioClips [rand];
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, clip);
		lastShakeClipPlayed = rand;
	}

	public void PlayBombSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, BombAudioClip);
	}

	public void PlayCrossSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, CrossAudioClip);
	}

	public void PlayNexusSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, NexusAudioClip);
	}

	public void PlayNexusLinkSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, NexusLinkAudioClip);
	}

	public void PlayPowerClearSound ()
	{
		// Here the exclusive maximum covers the whole table, so any of the nine pitches can come
		// up.
		Base.Instance.SoundControl.PowerClearSource.pitch = pitchTable [Random.Range (0, pitchTable.Length)];
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.PowerClearSource, PowerClearAudioClip);
	}

	public void PlayDelayedPowerClearSound (float d)
	{
		// The coroutine runs on this component, so it stops if the hub's GameObject is deactivated
		// or the component is destroyed before d seconds pass.
		StartCoroutine (PowerClearSoundCoroutine (d));
	}

	IEnumerator PowerClearSoundCoroutine (float d)
	{
		yield return new WaitForSeconds (d);
		PlayPowerClearSound ();
	}

	public void PlayHammerSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, HammerAudioClip);
	}

	public void PlayPowerIndicatorSound ()
	{
		// Unlike the group, placement and shake sounds, this pick is uniform and may repeat the
		// last clip.
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, PowerIndicatorAudioClips [Random.Range (0, PowerIndicatorAudioClips.Length)]);
	}

	public void PlayPowerGrowSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, PowerGrowAudioClips [Random.Range (0, PowerGrowAudioClips.Length)]);
	}

	public void PlayWinSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.WinningSource, WinAudioClips [Random.Range (0, WinAudioClips.Length)]);
	}

	public void PlayLoseSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.WinningSource, LoseAudioClips [Random.Range (0, LoseAudioClips.Length)]);
	}

	public void PlayFrozenSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, FrozenAudioClips [Random.Range (0, FrozenAudioClips.Length)]);
	}

	public void PlayDelayedFrozenSound (float d)
	{
		// Waits d plus FrozenSoundDelay: with the default 0.2 and d = 0.3, the clip plays after
		// 0.5 seconds.
		StartCoroutine (FrozenSoundCoroutine (d + FrozenSoundDelay));
	}

	IEnumerator FrozenSoundCoroutine (float d)
	{
		yield return new WaitForSeconds (d);
		PlayFrozenSound ();
	}

	public void PlayObstacleSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, ObstacleAudioClips [Random.Range (0, ObstacleAudioClips.Length)]);
	}

	public void PlayDelayedObstacleSound (float d)
	{
		// Adds ObstacleSoundDelay to d in the same way.
		StartCoroutine (ObstacleSoundCoroutine (d + ObstacleSoundDelay));
	}

	IEnumerator ObstacleSoundCoroutine (float d)
	{
		yield return new WaitForSeconds (d);
		PlayObstacleSound ();
	}

	public void PlayShuffleSound ()
	{
		// A fixed half-second wait, not set from the inspector.
		StartCoroutine (DelayedPlayShuffleSound (0.5f));
	}

	IEnumerator DelayedPlayShuffleSound (float d)
	{
		yield return new WaitForSeconds (d);
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, ShuffleAudioClip);
	}

	public void PlayHaloSound ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, HaloAudioClips [Random.Range (0, HaloAudioClips.Length)]);
	}
}
