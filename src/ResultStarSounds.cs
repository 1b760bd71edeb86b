/*
 * Each PlaySound call moves to the next star in order and, if that star is active, plays its clip
 * after Delay seconds.
 */
using System.Collections;
using UnityEngine;

public class ResultStarSounds : MonoBehaviour {

	public AudioClip[] Clips;
	public GameObject[] Stars;
	public float Delay = 0.2f;
	/// <summary>
	/// Index of the star that the next PlaySound call checks; it only increases.
	/// </summary>
	private int current;
	public void PlaySound() {
		if(Stars[current].activeInHierarchy) {
			StartCoroutine(PlaySoundCoroutine(current));
		}
		current++;
	}

	private IEnumerator PlaySoundCoroutine(int i) {
		yield return new WaitForSeconds(Delay);
		Base.Instance.SoundControl.PlayOneShot(
			Base.Instance.SoundControl.WinningSource, Clips[i]);
	}
}
