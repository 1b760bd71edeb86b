/*
 * Effect subclasses that each spawn or play one visual piece and report how long it lasts.
 * ObjectEffect and ParticleEffect instantiate a prefab under a parent at a local pose and destroy
 * it once their duration has passed. TweenEffect holds a paused DOTween tween until Run plays it.
 * SuperNexusEffect draws a center, a marker per hit and links from the center to the hits that are
 * not already covered by a longer link. Callers put these into a sequence through Queue, inherited
 * from Effect, and NexusLinkScaler on the link prefab stretches each link to the length it needs.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Stretches a link along its local x axis while keeping its particle children in place and its
/// flare density in proportion to its length.
/// </summary>
public class NexusLinkScaler: MonoBehaviour{
	public ParticleSystem[] Links;
	public ParticleSystem[] Flares;
	public void SetScale(float scale){
		transform.localScale = new Vector3(scale, 1f, 1f);

		foreach(ParticleSystem ps in Links){
			var pos = ps.transform.localPosition;
			// Children inherit the parent's x scale, so dividing their local x by it keeps the
			// same parent-space offset: with scale 2, a local x of 1 becomes 0.5 and still renders
			// 1 unit out. The division uses the current value, so it is applied once per fresh
			// instance, which is how SuperNexusEffect uses it.
			ps.transform.localPosition = new Vector3(pos.x / scale, pos.y, pos.z);

			var renderer = ps.GetComponent<Renderer>();
			// Reading renderer.material gives this renderer its own material instance, so the
			// change does not reach other links. Only the z component is replaced, with 1 - scale;
			// a scale of 0.25 gives 0.75.
			var bounds = renderer.material.GetVector("_Bounds");
			bounds.Set(bounds.x, bounds.y, 1f - scale, bounds.w);
			renderer.material.SetVector("_Bounds", bounds);
		}
		
		foreach(ParticleSystem ps in Flares){
			var emission = ps.emission;
			// The rate is multiplied by the scale, so a link twice as long emits twice as many
			// flares per second.
			emission.rate = new ParticleSystem.MinMaxCurve(emission.rate.constantMax * scale);
		}
	}
}

public class ObjectEffect: Effect{

	GameObject prefab;
	Transform parent;
	Vector3 localPosition;
	Vector3 localEulerAngles;
	float duration;

	public ObjectEffect(GameObject pre, float d, Transform par, Vector3 local, Vector3 localEuler){
		prefab = pre; parent = par; localPosition = local; localEulerAngles = localEuler; duration = d;
	}

	public override void Run (){
		// Parenting with worldPositionStays false makes the stored local position and rotation
		// count relative to the parent.
		GameObject instance = GameObject.Instantiate (prefab);

		instance.transform.SetParent (parent, false);
		instance.transform.localPosition = localPosition;
		instance.transform.localEulerAngles = localEulerAngles;
		GameObject.Destroy (instance, GetDuration ());
	}

	public override float GetDuration(){
		return duration;
	}
}

public class ParticleEffect: Effect{
	GameObject prefab;
	Transform parent;
	Vector3 localPosition;

	public ParticleEffect(GameObject pre, Transform par, Vector3 local){
		prefab = pre; parent = par; localPosition = local;
	}

	public override void Run (){		
		GameObject instance = GameObject.Instantiate (prefab);

		instance.transform.SetParent (parent, false);
		instance.transform.localPosition = localPosition;
		GameObject.Destroy (instance, GetDuration ());
	}

	public override float GetDuration(){
		// The lifetime is the duration of the ParticleSystem on the prefab's root, so the prefab
		// must carry one there.
		var ps = prefab.GetComponent<ParticleSystem> ();
		return ps.duration;
	}
}


public class SuperNexusEffect: Effect{
	Transform parent;
	Vector3 localPosition;
	List<Vector3> hits;
	GameObject centerPrefab, linkPrefab, pointPrefab;
	float duration;

	public SuperNexusEffect(GameObject center, GameObject link, GameObject point, Transform par, Vector3 local, List<Vector3> h){
		centerPrefab = center;
		linkPrefab = link;
		pointPrefab = point;

		parent = par;
		localPosition = local;
		// The hits are copied so the sort here and the pruning in Run leave the caller's list
		// unchanged.
		hits = new List<Vector3> (h);
		// Farthest hits come first; equal distances have no stable order.
		hits.Sort ((x, y) => {
			// Squared distances sort in the same order as distances and avoid a square root.
			var xMag = (x - localPosition).sqrMagnitude;
			var yMag = (y - localPosition).sqrMagnitude;
			return yMag.CompareTo (xMag);
		});

		// Every part of the effect lives as long as one play of the link prefab's particle system.
		duration = linkPrefab.GetComponent<ParticleSystem> ().duration;
	}

	/// <summary>
	/// Gives the perpendicular distance from v to the line a x + b y + c = 0 using only x and y. d
	/// must be the length of the line's normal, and Run passes the center-to-hit distance for it.
	/// </summary>
	float GetDistanceToLine(Vector3 v, float a, float b, float c, float d){
		return System.Math.Abs(a * v.x + b * v.y + c) / d;
	}

	public override void Run (){		
		GameObject center = GameObject.Instantiate (centerPrefab);
		center.transform.SetParent (parent, false);
		center.transform.localPosition = localPosition;
		GameObject.Destroy (center, GetDuration());

		// A marker is spawned for every hit before any pruning, so hits whose link is dropped
		// below still get one.
		foreach(var hit in hits){
			GameObject target = GameObject.Instantiate (pointPrefab);
			target.transform.SetParent (parent, false);
			target.transform.localPosition = hit;
			GameObject.Destroy (target, GetDuration());
		}

		//计算无关连线
		for(int i = 0; i < hits.Count - 1; i++){
			// Hits are sorted farthest first, so each hit i defines a line from the center. Any
			// later, closer hit within 0.64 of that line and on the same side is removed, because
			// the longer link already passes through it. Example: center (0,0), hit i (4,0), hit j
			// (2,0.3) give a=0, b=-4, c=0 and dis=4, a distance of 1.2/4 = 0.3 and a dot product
			// of 8, so j is dropped.
			Vector3 maxp = hits [i];
			float a = maxp.y - localPosition.y;
			float b = localPosition.x - maxp.x;
			float c = maxp.x * localPosition.y - maxp.y * localPosition.x;
			float dis = Vector2.Distance (maxp, localPosition);

			for(int j = i + 1; j < hits.Count; j++){
				if(GetDistanceToLine(hits[j], a, b, c, dis) < 0.64 && Vector3.Dot(hits[j] - localPosition, maxp - localPosition) > 0){
					hits.RemoveAt(j);
					// Stepping j back after RemoveAt makes sure the element that moved into slot j
					// is not skipped.
					j--;
				}
			}
		}

		foreach(var hit in hits){
			GameObject link = GameObject.Instantiate (linkPrefab);
			link.transform.SetParent (parent, false);
			link.transform.localPosition = localPosition;
			// The scale is the wanted length over the hub's LinkLength, so a hit 3 units away with
			// a LinkLength of 1.5 doubles the link. The atan2 angle then turns the link's local x
			// axis toward the hit.
			link.GetComponent<NexusLinkScaler> ().SetScale (Vector3.Distance (hit, localPosition) / EffectHub.Instance.LinkLength);
			float rotation = Mathf.Atan2 (hit.y - localPosition.y, hit.x - localPosition.x) * Mathf.Rad2Deg;
			link.transform.localEulerAngles = new Vector3(0f, 0f, rotation);
			GameObject.Destroy (link, GetDuration());
		}




	}

	public override float GetDuration(){
		return duration;
	}
}

public class TweenEffect: Effect{
	Tween tween;

	public TweenEffect(Tween t){
		// Pausing right away keeps the tween from starting on its own before Run is called.
		tween = t; tween.Pause();
	}

	public override void Run (){
		tween.Play ();
	}

	public override float GetDuration(){
		// Duration(false) counts a single loop and leaves out repeats.
		return tween.Duration (false);
	}
} 
