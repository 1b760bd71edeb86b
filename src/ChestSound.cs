/*
 * Plays the chest's open and heart clips as one-shots on the shared effect source whenever a
 * caller invokes them.
 */
using UnityEngine;

public class ChestSound : MonoBehaviour
{

	public AudioClip Open;
	public AudioClip Heart;

		public void PlayOpen ()
		{
				Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, Open);
		}

		public void PlayHeart ()
		{
				Base.Instance.SoundControl.PlayOneShot (Base.Instance.SoundControl.EffectSource, Heart);
		}
}
