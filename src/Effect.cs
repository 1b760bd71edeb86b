/*
 * These effects are fired by a DOTween sequence at a chosen moment: Queue appends an effect's Run
 * as a callback, and Run spawns copies of particle or animator prefabs under a parent, most of
 * them destroyed once their particle duration has passed. GetDuration reports that length, but it
 * is not added to the sequence, so callers must leave room for it themselves.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AnimationEffect : Effect
{
	RuntimeAnimatorController controller;
	float duration;
	GameObject target;

	public AnimationEffect (RuntimeAnimatorController c, float d, GameObject source, GameObject parent, Vector3 localPosition)
	{
		controller = c;
		duration = d;
		// The copy is made and placed in the constructor rather than in Run, so it exists from the
		// moment the effect is built; without a parent it stays at the scene root, and
		// localPosition is then a world position.
		target = Object.Instantiate (source);
		if (parent) {
			target.transform.SetParent (parent.transform, false);
		}
		target.transform.localPosition = localPosition;
	}

	public override void Run ()
	{
		// Adding the Animator is what starts the copy animating; a state carrying
		// AutoDestroyAnimatorState removes the copy as soon as it is entered.
		Animator a = target.AddComponent<Animator> ();
		a.runtimeAnimatorController = controller;
	}

	public override float GetDuration ()
	{
		return duration;
	}
}

public class AutoDestroyAnimatorState : StateMachineBehaviour
{

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Destroy (animator.gameObject);
	}
}

public class ClearParticleEffect : Effect
{
	Transform parent;
	Vector3 localPosition;
	
	public ClearParticleEffect (Transform par, Vector3 local)
	{
		parent = par;
		localPosition = local;
	}
	
	public override void Run ()
	{
		var clearBlockRoot = Object.Instantiate (EffectHub.Instance.ClearParticleSystem);
		clearBlockRoot.transform.SetParent (parent, false);
		clearBlockRoot.transform.localPosition = localPosition;
		// The lifetime comes from the prefab's ParticleSystem, not from the copy's.
		Object.Destroy (clearBlockRoot, GetDuration ());
	}
	
	public override float GetDuration ()
	{
		var ps = EffectHub.Instance.ClearParticleSystem.GetComponent<ParticleSystem> ();
		return ps.duration;
	}
}

public class CrossEffect : Effect
{
	GameObject prefab;
	Transform parent;
	Vector3 localPosition;
	Vector3 anchor;
	
	public CrossEffect (GameObject pre, Transform par, Vector3 local, Vector3 a)
	{
		prefab = pre;
		parent = par;
		localPosition = local;
		anchor = a;
	}
	
	public override void Run ()
	{
		GameObject horizontal, vertical;
		

		// Horizontal

		{
			horizontal = Object.Instantiate (prefab);
			horizontal.transform.SetParent (parent, false);
			// The two copies take one coordinate each from anchor and the other from
			// localPosition, so their lines cross at localPosition.
			horizontal.transform.localPosition = new Vector3 (anchor.x, localPosition.y, localPosition.z);
			Object.Destroy (horizontal, horizontal.GetComponent<ParticleSystem> ().duration);
		}

		// Vertical
		{
			vertical = Object.Instantiate (prefab);
			vertical.transform.SetParent (parent, false);
			vertical.transform.localPosition = new Vector3 (localPosition.x, anchor.y, localPosition.z);
			vertical.transform.localEulerAngles = new Vector3 (0, 0, 90);
			// startRotation is in radians, so π/2 turns the particles of the root and of its first
			// three children to match the 90-degree transform; the prefab therefore needs at least
			// three children that carry a ParticleSystem.
			vertical.GetComponent<ParticleSystem> ().startRotation = Mathf.PI / 2;
			vertical.transform.GetChild (0).gameObject.GetComponent<ParticleSystem> ().startRotation = Mathf.PI / 2;
			vertical.transform.GetChild (1).gameObject.GetComponent<ParticleSystem> ().startRotation = Mathf.PI / 2;
			vertical.transform.GetChild (2).gameObject.GetComponent<ParticleSystem> ().startRotation = Mathf.PI / 2;
			Object.Destroy (vertical, vertical.GetComponent<ParticleSystem> ().duration);
		}
	}
	
	public override float GetDuration ()
	{
		var ps = prefab.GetComponent<ParticleSystem> ();
		return ps.duration;
	}
}

public abstract class Effect : IEffect
{
	public abstract void Run ();
	public abstract float GetDuration ();

	public void Queue (Sequence seq)
	{
		seq.AppendCallback (Run);
	}
}
