using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// GameView's part for the powers a trigger sets off: the blocks of the powers waiting to fire, and the effect each
/// power plays when it fires.
/// </summary>
public partial class GameView
{
    /// <summary>
    /// Keeps powerBlocks to the grid's queue of powers waiting to fire, in the order it fires them, so that
    /// RemoveFirstPower gives the block of the next power that fires (a super nexus that merged others takes them off
    /// the queue).
    /// </summary>
    private void UpdatePowers(Sequence seq, TriggerResult result, float[,] delays)
    {
        powerBlocks.Clear();
        if (game.Grid.Powers != null)
            foreach (Power power in game.Grid.Powers)
                powerBlocks.Add(array[power.X, power.Y]);
    }

    /// <summary>
    /// Plays the fired power's effect up to the moment its cells clear: a bomb's blast, a cross's two lines, a nexus's
    /// links to the cells of its colours, or a super nexus's waves of links over the board, one for itself and one for
    /// each it merged. The cells it hit then sound, up to PowerClearSoundCap of them. Returns how long the clear takes.
    /// </summary>
    private float PlayPowerEffect(TriggerResult result, GameBlock powerBlock, Sequence seq, float[,] delays)
    {
        EffectHub hub = EffectHub.Instance;
        Vector3 at = powerBlock.transform.localPosition;
        float triggerTime;
        if (result.Kind == TriggerResult.Kinds.Bomb)
        {
            new ParticleEffect(hub.BombParticleSystem, transform, at).Queue(seq);
            seq.AppendCallback(hub.PlayBombSound);
            seq.AppendInterval(hub.BombToClearTime);
            triggerTime = hub.BombTriggerTime;
        }
        else if (result.Kind == TriggerResult.Kinds.Cross)
        {
            new CrossEffect(hub.CrossParticleSystem, transform, at, CrossAnchor.localPosition).Queue(seq);
            seq.AppendCallback(hub.PlayCrossSound);
            seq.AppendInterval(hub.CrossToClearTime);
            triggerTime = hub.CrossTriggerTime;
        }
        else
        {
            NexusPower nexus = (NexusPower)result.Power;
            List<Vector3> hits = new List<Vector3>();
            foreach (Tuple<int, int> hit in new HashSet<Tuple<int, int>>(nexus.Hits))
                hits.Add(GameBlock.ComputeLocalPosition(hit.Item1, hit.Item2));
            new ParticleEffect(hub.NexusParticleSystem, transform, at).Queue(seq);
            seq.AppendCallback(hub.PlayNexusSound);
            if (nexus.Colors != null)
            {
                seq.AppendInterval(hub.NexusToLinkTime);
                new NexusEffect(transform, at, hits).Queue(seq);
                seq.AppendCallback(hub.PlayNexusLinkSound);
                seq.AppendInterval(hub.LinkToClearTime);
                triggerTime = hub.NexusTriggerTime;
            }
            else
            {
                foreach (Tuple<int, int> other in nexus.OtherSuperNexus)
                    new ParticleEffect(hub.NexusParticleSystem, transform, GameBlock.ComputeLocalPosition(other.Item1, other.Item2)).Queue(seq);
                if (nexus.OtherSuperNexus.Count > 0)
                    seq.AppendInterval(hub.SuperNexusConvergeTime);
                seq.AppendInterval(hub.SuperNexusParticleSystemDelay);
                new ObjectEffect(hub.SuperNexusParticleSystem, hub.SuperNexusDuration, transform, at, Vector3.zero).Queue(seq);
                seq.AppendInterval(hub.SuperNexusToLinkTime);
                for (int wave = 0; wave <= nexus.OtherSuperNexus.Count; wave++)
                {
                    if (wave > 0)
                        seq.AppendInterval(hub.SuperNexusLinkInterval);
                    new SuperNexusEffect(hub.NexusCenterParticleSystem, hub.NexusLinkParticleSystem, hub.NexusPointParticleSystem,
                        transform, at, hits).Queue(seq);
                    seq.AppendCallback(hub.PlayNexusLinkSound);
                }
                seq.AppendInterval(hub.SuperNexusLinkToClearTime);
                triggerTime = hub.SuperNexusTriggerTime;
            }
        }

        int sounds = System.Math.Min(result.Hits.Count, hub.PowerClearSoundCap);
        seq.AppendCallback(() =>
        {
            for (int i = 0; i < sounds; i++)
                hub.PlayDelayedPowerClearSound(i * hub.PowerClearSoundGap);
        });
        return triggerTime;
    }
}
