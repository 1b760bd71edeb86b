/*
 * Holds a boost kind, and Apply triggers its effect on the game view's source setup or on the view
 * itself, returning how long the effect takes. Bomb, Cross and Nexus keep the default BoostTime,
 * and the other kinds pick a longer time from EffectHub.
 */
using System;
using UnityEngine;

[Serializable]
public class Boost {
	public enum Kinds {
		Bomb,
		Cross,
		Nexus,
		Ray,
		Deflection,
		Scatter,
		Vanish,
		Extend,
		Shuffle,
		/// <summary>
		/// Count serves as the "no kind" sentinel, and its value equals the number of kinds before
		/// it; Apply does nothing for it and returns BoostTime.
		/// </summary>
		Count
	}

	public Kinds Kind;

	public Boost(Kinds k) {
		Kind = k;
	}

	public float Apply(GameView view) {
		var time = EffectHub.Instance.BoostTime;

		if(Kind == Kinds.Bomb) {
			view.SourceSetup.OnTagBoost(Cell.Tags.Bomb);
		} else if(Kind == Kinds.Cross) {
			view.SourceSetup.OnTagBoost(Cell.Tags.Cross);
		} else if(Kind == Kinds.Nexus) {
			view.SourceSetup.OnNexusBoost(Cell.Colors.Nexus);
		} else if(Kind == Kinds.Ray) {
			view.SourceSetup.BoostRay();
			time = EffectHub.Instance.BoostLongTime;
		} else if(Kind == Kinds.Deflection) {
			view.SourceSetup.BoostDeflection();
			time = EffectHub.Instance.BoostLongTime;
		} else if(Kind == Kinds.Scatter) {
			view.BoostScatter();
			time = EffectHub.Instance.BoostLongerTime;
        } else if(Kind == Kinds.Vanish) {
            view.BoostVanish();
			time = EffectHub.Instance.BoostLongerTime;
        } else if(Kind == Kinds.Extend) {
            view.BoostExtend();
			time = EffectHub.Instance.BoostLongTime;
        } else if(Kind == Kinds.Shuffle) {
            view.BoostShuffle();
			time = EffectHub.Instance.BoostLongTime;
        }

        return time;
    }
}
