/*
 * Shows the applied boost's sprite and its title, keyed "boost_" plus the kind's number. On
 * fade-out it reveals an extra object for Extend or Shuffle, and PlaySound uses the shared effect
 * source.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostPanelResult : MonoBehaviour
{
	public Image Symbol;
	public LangTextCtrl Title;
	public AudioClip Sound;
	public GameObject Extend;
	public GameObject Shuffle;

	Boost.Kinds kind;

	public void SetKind(Boost.Kinds k, Sprite[] sprites) {
		kind = k;
		var i = (int)kind;
		Symbol.sprite = sprites[i];
		Title.SetKey("boost_" + i);
	}

	public void OnBeginFadeOut() {
		if(kind == Boost.Kinds.Extend) {
			Extend.SetActive(true);
		} else if(kind == Boost.Kinds.Shuffle) {
			Shuffle.SetActive(true);
		}
	}

	public void PlaySound() {
		Base.Instance.SoundControl.PlayOneShot(Base.Instance.SoundControl.EffectSource, Sound);
	}
}
