using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Holds tunable positions and shifts for a boost strike; the accessor pairs below only read and
/// write transform.localPosition, so any tween driving them moves the object relative to its
/// parent.
/// </summary>
public class BoostStrikeEffect : MonoBehaviour
{
	public Vector3 EnterLocalPosition;
	public Vector3 ExitLocalPosition;
	public Vector3 SingleStrikeShift;
	public Vector3 HeavyStrikeShift;
	public Vector3 CannonShift;
	public float StrikeTime;
	public AudioClip FlySound;
	public AudioClip StrikeFlySound;

	/// <summary>
	/// Flies in from EnterLocalPosition to beside the target, strikes by SingleStrikeShift (one enemy) or
	/// HeavyStrikeShift (more) so that its cannon, CannonShift from it, ends on the target at StrikeTime, when the
	/// board shows the hits; then flies out to ExitLocalPosition and hides. Positions are in its parent's space, the
	/// board's.
	/// </summary>
	public void Strike (Vector3 target, List<Vector3> enemies)
	{
		Vector3 struck = target - CannonShift;
		Vector3 shift = enemies.Count > 1 ? HeavyStrikeShift : SingleStrikeShift;
		float leg = StrikeTime / 2f;
		transform.localPosition = EnterLocalPosition;
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, FlySound);
		DOTween.Sequence ()
			.AppendCallback (PlayStrikeFlySound1)
			.Append (DOTween.To (GetLocalPosition1, SetLocalPosition1, struck - shift, leg))
			.AppendCallback (PlayStrikeFlySound2)
			.Append (DOTween.To (GetLocalPosition2, SetLocalPosition2, struck, leg))
			.Append (DOTween.To (GetLocalPosition3, SetLocalPosition3, ExitLocalPosition, leg))
			.AppendCallback (() => gameObject.SetActive (false));
	}

	/// <summary>
	/// Both fly-sound methods play the same StrikeFlySound clip on the shared effect source.
	/// </summary>
	void PlayStrikeFlySound1 ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, StrikeFlySound);
	}
	Vector3 GetLocalPosition1 ()
    {
        return transform.localPosition;
    }

    void SetLocalPosition1 (Vector3 x)
    {
        transform.localPosition = x;
    }

	void PlayStrikeFlySound2 ()
	{
		Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, StrikeFlySound);
	}
	Vector3 GetLocalPosition2 ()
    {
        return transform.localPosition;
    }

    void SetLocalPosition2 (Vector3 x)
    {
        transform.localPosition = x;
    }

	Vector3 GetLocalPosition3 ()
    {
        return transform.localPosition;
    }

    void SetLocalPosition3 (Vector3 x)
    {
        transform.localPosition = x;
    }
}
