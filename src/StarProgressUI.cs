/*
 * Drives a rotating progress bar toward three star thresholds. Initial turns the thresholds into
 * ratios of a full value and rotates the three star markers to matching angles. UpdateUI tweens
 * the current ratio toward a new score, rotating the bar and switching stars on as each ratio is
 * passed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StarProgressUI : MonoBehaviour {
	[Header("UI")]
	[SerializeField]
	private TextTweener scoreTextTweener;
	[SerializeField]
	private RectTransform progressBarCenter;
	[SerializeField]
	private RectTransform star1Rect, star2Rect, star3Rect;
	[SerializeField]
	private Toggle star1, star2, star3;

	[ReadOnly]
	[SerializeField]
	private float star1Ratio, star2Ratio, star3Ratio, currentRatio;
	private Tween currentTween = null;

	[Header("Parameters")]
	[SerializeField]
	private float fullRatio = 1.2f;
	[SerializeField]
	private float zeroAngle = -90;
	[SerializeField]
	private float fullAngle = 90;

	[ReadOnly]
	[Header("Read Only Values")]
	[SerializeField]
	private float fullValue = 1;

	public void Initial(int[] starLevels) {
		currentRatio = 0;
		// Index 4 sets the full value directly when present. Otherwise the full value is the third
		// threshold times fullRatio: 1000 * 1.2 = 1200, which puts star 3 at ratio 0.83. Index 0
		// is never read.
		if(starLevels.Length >= 5) {	// Test Mode
			fullValue = starLevels[4];
		} else {
			fullValue = starLevels[3] * fullRatio;
		}
		star1Ratio = starLevels[1] / fullValue;
		star2Ratio = starLevels[2] / fullValue;
		star3Ratio = starLevels[3] / fullValue;
		star1Rect.Rotate(Vector3.forward, GetRotateAngle(star1Ratio));
		star2Rect.Rotate(Vector3.forward, GetRotateAngle(star2Ratio));
		star3Rect.Rotate(Vector3.forward, GetRotateAngle(star3Ratio));
		progressBarCenter.eulerAngles = new Vector3(
			0, 0, GetRotateAngle(currentRatio));
	}

	private float GetRotateAngle(float ratio) {
		float angleDelta = fullAngle - zeroAngle;
		// Maps the ratio linearly from zeroAngle to fullAngle, then clamps it; with -90 and 90,
		// ratio 0.5 gives 0 and ratio 1.3 stays at 90.
		return Mathf.Clamp(zeroAngle + ratio * angleDelta, zeroAngle, fullAngle);
	}

	public void UpdateUI(int newvalue) {
		float newRatio = newvalue / fullValue;
		if(currentTween != null && !currentTween.IsComplete()) {
			// Killing an unfinished tween stops it from writing currentRatio while the new one
			// runs, and the new tween starts from wherever the old one stopped.
			currentTween.Kill(false);
		}
		float duration = Mathf.Abs(currentRatio - newRatio) / scoreTextTweener.Speed;
		duration = Mathf.Clamp(duration, 
			scoreTextTweener.MinDuration, scoreTextTweener.MaxDuration);
		currentTween = DOTween.To(()=> { return currentRatio; },
			(x) => {
				currentRatio = x;
				progressBarCenter.eulerAngles = new Vector3(
					0, 0, GetRotateAngle(currentRatio));
				UpdateStar();
			}
			, newRatio, duration);
	}

	public void UpdateStar() {
		if(currentRatio >= star3Ratio && !star3.isOn) {
			star3.isOn = true;
		}
		if(currentRatio >= star2Ratio && !star2.isOn) {
			star2.isOn = true;
		}
		if(currentRatio >= star1Ratio && !star1.isOn) {
			star1.isOn = true;
		}
	}
}
