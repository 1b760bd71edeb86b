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
