/*
 * Draws one link between two board points: a point burst at each end and a link stretched from
 * localPosition toward hit. All three are removed after the link prefab's particle duration, which
 * is read when the effect is built.
 */
using UnityEngine;

public class HolyShadowLink : Effect
{
	Transform parent;
	Vector3 localPosition;
	Vector3 hit;
	GameObject linkPrefab;
	GameObject pointPrefab;
	float duration;

	public HolyShadowLink (GameObject link, GameObject point, Transform par, Vector3 local, Vector3 h)
	{
		linkPrefab = link;
		pointPrefab = point;
		parent = par;
		localPosition = local;
		hit = h;
		duration = linkPrefab.GetComponent<ParticleSystem> ().duration;
	}

	public override void Run ()
	{
		var po = Object.Instantiate (pointPrefab);
		po.transform.SetParent (parent, false);
		po.transform.localPosition = hit;
		Object.Destroy (po, GetDuration ());

		var po2 = Object.Instantiate (pointPrefab);
		po2.transform.SetParent (parent, false);
		po2.transform.localPosition = localPosition;
		Object.Destroy (po2, GetDuration ());
		
		var l = Object.Instantiate (linkPrefab);
		l.transform.SetParent (parent, false);
		l.transform.localPosition = localPosition;
		l.GetComponent<NexusLinkScaler> ().SetScale (Vector3.Distance (hit, localPosition) / EffectHub.Instance.LinkLength);
		// Atan2 of the offset gives the link's z angle in degrees: from (0,0) to (0,3) the angle
		// is 90, and the scale is 3 / LinkLength.
		float ang = Mathf.Atan2 (hit.y - localPosition.y, hit.x - localPosition.x) * Mathf.Rad2Deg;
		l.transform.localEulerAngles = new Vector3 (0, 0, ang);
		Object.Destroy (l, GetDuration ());
	}
	
	public override float GetDuration ()
	{
		return duration;
	}
}
