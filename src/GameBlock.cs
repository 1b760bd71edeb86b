/*
 * Shows one board cell as a sprite with an optional decal, and turns changes to its own Cell copy
 * into timed visuals. GameView calls Initialize once, then UpdateOnPlacing, UpdateOnClear,
 * UpdateHolyShadow or UpdateWithoutEffect with the grid's new cell. Each of these stores the new
 * cell at once but schedules the sprite refresh as a callback inside a DOTween sequence, so the
 * picture changes when the animation reaches that point. Group membership is kept in isInGroup and
 * shown by tweening the shader _Multiplier of both materials, then turning on a mask and an
 * animated overlay kept in step with the shared MasterGroupEffectAnimator, which must be set
 * before any group activates.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class GameBlock : MonoBehaviour
{
    /// <summary>
    /// Grid indices, kept in line with the transform by SetIndex.
    /// </summary>
    public int Column, Row;
    Cell cell;
    /// <summary>
    /// Tag of the cell removed by the last UpdateOnClear; UpdateHolyShadow plays the goal effect
    /// for it.
    /// </summary>
    Cell.Tags clearedTag;
    /// <summary>
    /// Shown group state. UpdateByGroup acts only when a request differs from it.
    /// </summary>
    bool isInGroup;
    [SerializeField] SpriteRenderer sprite, decal, groupMask, groupEffect;
    public static Animator MasterGroupEffectAnimator = null;

    public static Vector3 ComputeLocalPosition(int i, int j)
    {
        // Cells sit 1.38 apart with centers offset by 0.74, so (2, 3) maps to (3.5, 4.88).
        // GameView divides by the same 1.38 to turn a local point back into indices.
        var x = 0.74f+ i * 1.38f;
        var y = 0.74f + j * 1.38f;
        return new Vector3(x, y, 0f);
    }

    public static void PlayParticleSystem(Sequence s, GameObject prefab, Transform transform)
    {
        // The particles are parented to the block's parent, not the block, so they stay at the
        // spot while the block itself shrinks.
        ParticleEffect effect = new ParticleEffect(prefab, transform.parent, transform.localPosition);
        effect.Queue(s);
    }

    public static void PlayClearParticleSystem(Sequence s, Transform transform)
    {
        ClearParticleEffect effect = new ClearParticleEffect(transform.parent, transform.localPosition);
        effect.Queue(s);
    }

    private void PlayGoalEffect(Sequence s, Cell.Tags tag)
    {       
        GoalEffect effect = new GoalEffect(transform.position, tag);
        effect.Queue(s);
    }

    public static Sequence PlayClearAnimation(Sequence s, Transform transform)
    {
        // The shrink runs in its own sequence, which is queued into s and also returned, so the
        // caller can append steps that must wait until the block has shrunk.
        Sequence seq = DOTween.Sequence();

        seq.Append(DOTween
            .To(() => transform.localScale, (x) => transform.localScale = x, Vector3.zero, EffectHub.Instance.BlockShrinkTime));

        TweenEffect effect = new TweenEffect(seq);
        effect.Queue(s);

        return seq;
    }

    public void SetIndex(int i, int j)
    {
        Column = i; Row = j;
        transform.localPosition = ComputeLocalPosition(Column, Row);
    }

    public SpriteRenderer GetSpriteRenderer(){
        return sprite;
    }

    public SpriteRenderer GetDecalRenderer(){
        return decal;
    }

    public void Darken()
    {
        // Only the sprite is darkened here; ResetMultiplier restores both the sprite and the
        // decal.
        sprite.material.SetVector("_Multiplier", EffectHub.Instance.GroupDarkMultiplier);
    }

    public void ResetMultiplier()
    {
        sprite.material.SetVector("_Multiplier", Vector4.one);
        decal.material.SetVector("_Multiplier", Vector4.one);
    }

    private void PowerGrow(Sequence seq, float delay = 0)
    {
        // The sound plays when the delayed growth actually starts, not when it is queued.
        var tween = Grow(transform).SetDelay(delay).OnStart(EffectHub.Instance.PlayPowerGrowSound);

        TweenEffect effect = new TweenEffect(tween);
        effect.Queue(seq);
    }

    public static Tween Grow(Transform transform)
    {
        // From() swaps the ends, so the block grows from zero up to the scale it had when the
        // tween was made.
        return DOTween.To(() => transform.localScale, (x) => transform.localScale = x, Vector3.zero, EffectHub.Instance.BlockGrowTime)
            .From();
    }

    public static Tween GrowDirectly(Transform transform)
    {
        // Unlike Grow, this scales from the current size toward one.
        return DOTween.To(() => transform.localScale, (x) => transform.localScale = x, Vector3.one, EffectHub.Instance.BlockGrowTime);
    }

    public void Shake(Sequence seq){
        EffectHub hubInstance = EffectHub.Instance;
        // The shake is appended straight to seq and not wrapped in an effect, so seq's later steps
        // wait for it.
        seq.Append (DOTween.Shake (() => transform.localPosition, (x) => transform.localPosition = x, 
            hubInstance.BlockShakeTime, hubInstance.BlockShakeStrength, hubInstance.BlockShakeVibrato, hubInstance.BlockShakeRandomness));
    }

        


    void ActivateGroupEffect()
    {
        // The mask's alpha reuses the x part of the darkening multiplier, so the mask darkens by
        // the same amount.
        groupMask.color = new Color(1f, 1f, 1f, EffectHub.Instance.GroupDarkMultiplier.x);
        groupMask.gameObject.SetActive(true);
        groupEffect.gameObject.SetActive(true);
        // Copying the master animator's time makes a newly shown overlay play in phase with the
        // overlays already running.
        groupEffect.GetComponent<Animator>().SetTime(MasterGroupEffectAnimator.GetTime());
    }

    void ResetGroupEffect()
    {
        groupMask.gameObject.SetActive(false);
        groupEffect.gameObject.SetActive(false);
    }

    void ResetGroup()
    {
        isInGroup = false;
        ResetMultiplier();
        ResetGroupEffect();
    }

    /// <summary>
    /// Runs when the darkening tween completes. If the block is still grouped, the mask and overlay
    /// take over and the material multiplier goes back to one; if it left the group in the
    /// meantime, everything is reset.
    /// </summary>
    void ActivateGroup(){
        if (isInGroup)
        {
            ActivateGroupEffect();
            ResetMultiplier();
        }
        else
        {
            ResetGroup();
        }
    }

    Tween TurnTween()
    {
        // The tween starts from the sprite's current multiplier and writes each value to both
        // materials, so the sprite and the decal brighten together toward BlockLightMultiplier.
        var s = sprite.material;
        var ds = decal.material;
        return DOTween.To(
            () => s.GetVector("_Multiplier"),
            (x) =>
            {
                s.SetVector("_Multiplier", x);
                ds.SetVector("_Multiplier", x);
            },
            EffectHub.Instance.BlockLightMultiplier, EffectHub.Instance.BlockLightTime);
    }

    void Turn()
    {
        // Turn is used as a sequence callback, so the light-up tween is created at the moment that
        // callback fires.
        TurnTween();
    }

    void TurnAndResetGroup()
    {
        // ResetGroup, which also puts the multiplier back to one, waits for the light-up to
        // finish.
        TurnTween().OnComplete(ResetGroup);
    }

    bool CellHasDecal(Cell c){
        // Obstacles never get a decal; other cells show one while their HitPoint is above 1, for
        // example 2.
        return c.Color != Cell.Colors.Obstacle && c.HitPoint > 1;
    }

    void UpdateSprite(){
        // Sprite and decal come from the stored cell at the moment this runs, which is why callers
        // set cell first and schedule this as a callback.
        Sprite s = BlockSprites.Instance.GetSprite(cell);
        sprite.sprite = s; 

        bool cellHasDecal = CellHasDecal(cell);
        decal.gameObject.SetActive(cellHasDecal);
        if (cellHasDecal) {
            decal.sprite = BlockSprites.Instance.GetDecal(cell);
        }
    }

    public void Initialize(Cell target)
    {	
        isInGroup = false;
        // The block keeps its own Cell built from target, and later updates compare it against the
        // grid's new cell to choose an animation.
        cell = new Cell(target);
        UpdateSprite();
    }

    public void UpdateByGroup(bool inGroup = false, Sequence seq = null, float d = 0)
    {
        // Requests that would not change the group state are ignored, so repeated calls do not
        // restart tweens.
        if (isInGroup != inGroup)
        {
            isInGroup = inGroup;
            if (isInGroup)
            {
                EffectHub hubInstance = EffectHub.Instance;
                var s = sprite.material;
                var ds = decal.material;
                // Darkening eases with InBack and the hub's overshoot, and ActivateGroup runs when
                // it ends to hand over to the mask.
                var tween =
                    DOTween.To(
                    () => s.GetVector("_Multiplier"),
                    (x) => 
                    { 
                        s.SetVector("_Multiplier", x);
                        ds.SetVector("_Multiplier", x);
                    },
                    hubInstance.GroupDarkMultiplier, hubInstance.GroupDarkTime)
                        .SetEase(Ease.InBack, hubInstance.GroupDarkOvershoot)
                        .OnComplete(ActivateGroup);
                // With a sequence, the tween is delayed by d and queued; without one, d is ignored
                // and the tween is not put into any sequence.
                if (seq != null)
                {
                    tween.SetDelay(d);
                    TweenEffect effect = new TweenEffect(tween);
                    effect.Queue(seq);
                }                
            }
            else
            {
                // Leaving a group takes no tween: the reset happens now, or at the current end of
                // seq.
                if(seq != null)
                {
                    seq.AppendCallback(ResetGroup);
                }
                else
                {
                    ResetGroup();
                }
            }
        }
    }

    public void UpdateWithoutEffect(Cell target, bool inGroup = false)
    {
        // The sprite is refreshed only when the cell changed, while the group state is updated in
        // either case.
        if (!cell.Equals(target))
        {
            cell = new Cell(target);
            UpdateSprite();
        }

        UpdateByGroup(inGroup);
    }

    public Sequence UpdateOnPlacing(Cell target, Sequence seq, Vector2 place)
    {
        // Returns the sequence that this block's later steps belong to: seq itself, unless the
        // halo path builds its own. GameView uses the returned sequence's length to time the group
        // update.
        Sequence mainSeq = seq, subSeq = seq;

        // When the cell did not change, nothing is appended and seq is returned.
        if (!cell.Equals(target))
        {
            var tmp = cell;
            cell = new Cell(target);
            EffectHub hubInstance = EffectHub.Instance;

            // A halo that has now become a color plays a delayed reveal, later the farther the
            // block is from the placement point. With HaloDelayDistanceRatio 0.1, a placement at
            // (3.5, 2) and this block at (5, 2), the extra delay is 0.15.
            if (!tmp.IsEmpty() && tmp.Color == Cell.Colors.Halo && cell.IsColor())
            {
                var delay = hubInstance.HaloDelayDistanceRatio * Vector2.Distance(place, new Vector2(Column, Row));
                mainSeq = DOTween.Sequence();
                subSeq = DOTween.Sequence();
                // The block lights up, then after BlockLightToSpriteTime the sprite swaps, so the
                // new color appears while the block is bright.
                subSeq
                    .AppendInterval(delay + hubInstance.HaloTurnDelay)
                    .AppendCallback(Turn)
                    .AppendInterval(EffectHub.Instance.BlockLightToSpriteTime)
                    .AppendCallback(UpdateSprite)
                    .AppendInterval(hubInstance.HaloGroupDelay);		

                TweenEffect tEffect = new TweenEffect(subSeq);
                tEffect.Queue(mainSeq);

                // The sound and the particles run in the outer sequence on their own timing,
                // alongside the nested reveal.
                mainSeq
                    .AppendInterval(delay + hubInstance.HaloDelay)
                    .AppendCallback(hubInstance.PlayHaloSound);

                // HaloParticleSystems is indexed by the new cell's color value.
                PlayParticleSystem(mainSeq, hubInstance.HaloParticleSystems[(int)cell.Color], transform);

                TweenEffect mEffect = new TweenEffect(mainSeq);
                mEffect.Queue(seq);
            }
            else
            {
                // Plain changes just swap the sprite at the current end of seq.
                subSeq.AppendCallback(UpdateSprite);
            }
        }

        return subSeq;
    }

    /// <summary>
    /// Clear animation for holy and shadow blocks. It runs after UpdateOnClear has stored the new
    /// cell and clearedTag.
    /// </summary>
    public void UpdateHolyShadow(Sequence seq, GameObject prefab)
    {
        Sequence mainSeq = seq;
        Sequence subSeq = seq;

        PlayParticleSystem(mainSeq, prefab, transform);
        PlayGoalEffect(mainSeq, clearedTag);
        subSeq = PlayClearAnimation(mainSeq, transform);
        // The scale is put back to one after the shrink so the block shows again once UpdateSprite
        // has set the new cell.
        subSeq.AppendCallback(()=>transform.localScale = Vector3.one).AppendCallback(UpdateSprite);
		
    }

    /// <summary>
    /// Compares the stored cell with the grid's new one and queues the matching clear, hit or
    /// change animation. A positive delay staggers this block. Holy or shadow blocks are only
    /// collected into the lists, and the caller animates them afterward.
    /// </summary>
    public void UpdateOnClear(Cell target, Sequence seq, bool inGroup, float delay, List<GameBlock> holyList, List<GameBlock> shadowList)
    {
        Sequence mainSeq = seq;
        Sequence subSeq = seq;
        bool isSpecial = false;

        if (!cell.Equals(target))
        {
            var tmp = cell;
            cell = new Cell(target);
            EffectHub hubInstance = EffectHub.Instance;

            // A positive delay moves all of this block's visuals into a private sequence that
            // starts with the wait and is queued into seq at the end.
            if (delay > 0)
            {
                mainSeq = DOTween.Sequence();
                mainSeq.AppendInterval(delay);
                subSeq = mainSeq;
            }

            // Saved for UpdateHolyShadow, which plays the goal effect for the tag that was
            // removed.
            clearedTag = tmp.Tag;
            // Holy and shadow are checked first, so they are collected even when the new cell is
            // empty.
            if (tmp.IsHoly())
            {
                holyList.Add(this);
            }
            else if (tmp.IsShadow())
            {
                shadowList.Add(this);
            }
            else if (cell.Color == Cell.Colors.Obstacle)
            {
                // A delayed sequence made above is kept and not replaced.
                if(mainSeq == seq)
                    mainSeq = DOTween.Sequence();
                subSeq = DOTween.Sequence();
                subSeq
                    .AppendInterval(hubInstance.ObstacleTurnDelay)
                    .AppendCallback(TurnAndResetGroup)
                    .AppendInterval(EffectHub.Instance.BlockLightToSpriteTime);

                TweenEffect tEffect  = new TweenEffect(subSeq);
                tEffect.Queue(mainSeq);


                mainSeq.AppendInterval(hubInstance.ObstacleDelay);
                PlayParticleSystem(mainSeq, hubInstance.ObstacleParticleSystem , transform);

                subSeq.AppendCallback(UpdateSprite);
                isSpecial = true;
            }
            else if (cell.IsEmpty())
            {        
                // Emptied cells shrink away. subSeq becomes the shrink sequence, so the group
                // update lands after the shrink.
                PlayClearParticleSystem(mainSeq, transform);
                if (tmp.IsGoal()){
                    PlayGoalEffect(mainSeq, tmp.Tag);
                }

                subSeq = PlayClearAnimation(mainSeq, transform);
                subSeq.AppendCallback(()=>transform.localScale = Vector3.one).AppendCallback(UpdateSprite);
            }
            else if (tmp.HitPoint > cell.HitPoint)
            {
                // A cell that lost hit points but is not empty gets the frozen hit treatment, laid
                // out like the obstacle path.
                PlayParticleSystem(mainSeq, hubInstance.HitParticleSystem, transform);
                subSeq = DOTween.Sequence();
                subSeq
                    .AppendInterval(hubInstance.FrozenTurnDelay)
                    .AppendCallback(TurnAndResetGroup)
                    .AppendInterval(EffectHub.Instance.BlockLightToSpriteTime);

                TweenEffect tEffect  = new TweenEffect(subSeq);
                tEffect.Queue(mainSeq);
                subSeq.AppendCallback(UpdateSprite);
                isSpecial = true;
            }
            else if (!tmp.IsEmpty())
            {
                // Any other change from a non-empty cell clears the old one with particles and
                // grows the block back after PowerGrowDelay.
                if (tmp.IsGoal()){
                    PlayGoalEffect(mainSeq, tmp.Tag);
                }
                PlayClearParticleSystem(mainSeq, transform);
                PowerGrow(mainSeq, hubInstance.PowerGrowDelay);
                subSeq.AppendCallback(UpdateSprite);
            }

            // Only a private sequence needs queuing; when mainSeq is seq, everything was already
            // appended to it.
            if(mainSeq != seq)
            {
                TweenEffect tEffect = new TweenEffect(mainSeq);
                tEffect.Queue(seq);
            }
        }

        if (!isSpecial)
        {
            UpdateByGroup(inGroup, subSeq);
        }

    }

    public bool IsEmpty()
    {
        // Emptiness is judged by whether a sprite is assigned, not by the stored cell.
        return sprite.sprite == null;
    }
}
