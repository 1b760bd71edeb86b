/*
 * Keeps count hidden, inactive copies of a prefab in a ring. Take hands them out in order without
 * activating them, and Put, run as a coroutine, deactivates and unparents the oldest one after a
 * delay, so releases must follow the order of takes.
 */
using UnityEngine;
using System.Collections;

public class ParticleSystemCache
{
	int count;
	GameObject[] array;
	int head;
	int tail;

	public ParticleSystemCache (GameObject prefab, int c)
	{
		count = c;
		array = new GameObject[count];
		for (int i = 0; i < count; i++) {
			array [i] = Object.Instantiate (prefab);
			array [i].hideFlags = HideFlags.HideInHierarchy;
			array [i].SetActive (false);
		}
	}

	public GameObject Take ()
	{
		var o = array [tail];
		tail++;
		if (tail >= count) {
			tail = 0;
		}
		return o;
	}

	public IEnumerator Put (float delay)
	{
		yield return new WaitForSeconds (delay);
		array [head].transform.parent = null;
		array [head].SetActive (false);
		head++;
		if (head >= count) {
			head = 0;
		}
	}
}
