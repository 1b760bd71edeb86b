/*
 * Spreads links from one centre to a list of hits: a centre burst, a point burst on each hit and a
 * link from the centre to each hit, scaled and turned as in HolyShadowLink. Everything is
 * destroyed after the link prefab's duration; with an empty list only the centre shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class NexusEffect : Effect
{
	Transform parent;
	Vector3 localPosition;
	List<Vector3> hits;
	float duration;

	public NexusEffect (Transform par, Vector3 local, List<Vector3> h)
	{
		parent = par;
		localPosition = local;
		// The list is kept by reference, so changes made to it before Run show up in the effect.
		hits = h;
		duration = EffectHub.Instance.NexusLinkParticleSystem.GetComponent<ParticleSystem> ().duration;
	}

	public override void Run ()
	{
		var hub = EffectHub.Instance;

		var c = Object.Instantiate (hub.NexusCenterParticleSystem);
		c.transform.SetParent (parent, false);
		c.transform.localPosition = localPosition;
		Object.Destroy (c, GetDuration ());

		foreach (var h in hits) {
			var p = Object.Instantiate (hub.NexusPointParticleSystem);
			p.transform.SetParent (parent, false);
			p.transform.localPosition = h;
			Object.Destroy (p, GetDuration ());
		}

		foreach (var h in hits) {
			var l = Object.Instantiate (hub.NexusLinkParticleSystem);
			l.transform.SetParent (parent, false);
			l.transform.localPosition = localPosition;
			l.GetComponent<NexusLinkScaler> ().SetScale (Vector3.Distance (h, localPosition) / hub.LinkLength);
			float ang = Mathf.Atan2 (h.y - localPosition.y, h.x - localPosition.x) * Mathf.Rad2Deg;
			l.transform.localEulerAngles = new Vector3 (0, 0, ang);
			Object.Destroy (l, GetDuration ());
		}
	}
	
	public override float GetDuration ()
	{
		return duration;
	}
}
