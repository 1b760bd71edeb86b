/*
 * Fades the tool's canvas group to full opacity over a quarter second and plays the fly sound on
 * the shared effect source.
 */
using DG.Tweening;
using UnityEngine;

public class BoostShuffleEffect : MonoBehaviour {
    public CanvasGroup Tool;
    public AudioClip FlySound;

    public void BringToolOn() {
        DOTween.To(() => Tool.alpha, (x) => Tool.alpha = x, 1f, 0.25f);
    }

	public void PlayFlySound() {
		Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, FlySound);
	}
}
