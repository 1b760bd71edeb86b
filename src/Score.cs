/*
 * Accumulates a level's score from each cleared trigger result. Each result earns a base per hit,
 * per-cell extras for special tags and colours, a kind-specific bonus and multiplier, and then a
 * growing combo multiplier. Combo rises with every KeepResult until ClearCombo resets it, and
 * Finalize adds a bonus for each unused step. Star holds the highest StarGoals index reached and
 * only moves up.
 */
using UnityEngine;
using System;

[Serializable]
public class Score
{
    readonly public float BASE_SCORE = 1;
    readonly public float BOMB_ADD = 1.5f;
    readonly public float CROSS_ADD = 5.5f;
    readonly public float NEXUS_ADD = 11.5f;
    readonly public float GOAL_ADD = 1.5f;
    readonly public float RING_ADD = 1.75f;
    readonly public float VOID_ADD = 2.5f;
    readonly public float HOLY_ADD = 4;
    readonly public float SHADOW_ADD = 4;

    readonly public float BOMB_MULTI = 1.2f;
    readonly public float CROSS_MULTI = 1.5f;
    readonly public float[] NEXUS_MULTI = new[] { 1f, 1.5f, 1.75f, 2f, 2.5f };
    readonly public float PER_COMBO_MULTI = 0.2f;
    readonly public float COMBO_BLOCK_FROM_4_MULTI = 0.1f;
    readonly public float BONUS_ADD = 5;

    readonly public int STEP_LEFT_BONUS_ADD = 25;

    public int Total { get; private set; }
    public int Combo { get; private set; }

    public int Star { get; private set; }
    public int[] StarGoals { get; private set; }

    public Score(int[] starGoals)
    {
        Total = 0;
        Combo = 0;
        Star = 0;
        StarGoals = starGoals;
    }

    /// <summary>
    /// StarGoals is cloned, so changing either copy's array leaves the other untouched; it stays
    /// null when the source's array is null.
    /// </summary>
    public Score(Score s)
    {
        Total = s.Total;
        Combo = s.Combo;
        Star = s.Star;
        if (s.StarGoals != null)
        {
            StarGoals = (int[])s.StarGoals.Clone();
        }
    }

    /// <summary>
    /// Sums the extras for the cell's tag and its colour independently. A plain untagged cell gives
    /// 0, while a bomb-tagged Ring cell would give 1.5 + 1.75 = 3.25.
    /// </summary>
    public float GetCellScore(Cell cell)
    {
        float multi = 0;
        if (cell.Tag == Cell.Tags.Goal)
        {
            multi += GOAL_ADD;
        }
        if (cell.Tag == Cell.Tags.Bomb)
        {
            multi += BOMB_ADD;
        }
        if (cell.Tag == Cell.Tags.Cross)
        {
            multi += CROSS_ADD;
        }
        if (cell.Tag == Cell.Tags.Holy)
        {
            multi += HOLY_ADD;
        }
        if (cell.Tag == Cell.Tags.Shadow)
        {
            multi += SHADOW_ADD;
        }
        if (cell.Color == Cell.Colors.Nexus)
        {
            multi += NEXUS_ADD;
        }
        if (cell.Color == Cell.Colors.Ring)
        {
            multi += RING_ADD;
        }
        if (cell.Color == Cell.Colors.Void)
        {
            multi += VOID_ADD;
        }
        return multi;
    }

    public void KeepResult(TriggerResult result, bool isBonus)
    {
        float add = 0;
        add += result.Hits.Count * BASE_SCORE;
        add += (isBonus ? BONUS_ADD : 0);
        foreach (Cell cell in result.Hits)
        {
            add += GetCellScore(cell);
        }

        if (result.Kind == TriggerResult.Kinds.Group)
        {
            // Groups of four or more gain 10% for each cell beyond three; for example, 6 plain
            // cells give 6 × 1.3 = 7.8.
            if (result.Hits.Count >= 4)
            {
                add *= (1 + (COMBO_BLOCK_FROM_4_MULTI * (result.Hits.Count - 3)));
            }
        }
        else if (result.Kind == TriggerResult.Kinds.Bomb)
        {
            // For bombs, crosses and nexuses, the per-cell extras are added a second time before
            // the kind bonus and multiplier. For example, 9 plain bomb hits give (9 + 1.5) × 1.2 =
            // 12.6.
            foreach (Cell cell in result.Hits)
            {
                add += GetCellScore(cell);
            }
            add += BOMB_ADD;
            add *= BOMB_MULTI;
        }
        else if (result.Kind == TriggerResult.Kinds.Cross)
        {
            foreach (Cell cell in result.Hits)
            {
                add += GetCellScore(cell);
            }
            add += CROSS_ADD;
            add *= CROSS_MULTI;
        }
        else if (result.Kind == TriggerResult.Kinds.Nexus)
        {
            foreach (Cell cell in result.Hits)
            {
                add += GetCellScore(cell);
            }

            NexusPower nexus = result.Power as NexusPower;
            if (nexus.Colors == null) //슈퍼 넥서스
            {
                add += NEXUS_ADD;
                add *= NEXUS_MULTI[0];
            }
            else
            {
                add += NEXUS_ADD;
                // The multiplier is indexed by the number of colours cleared, so Colors.Count has
                // to stay between 0 and 4.
                add *= NEXUS_MULTI[nexus.Colors.Count];
            }
        }

        Combo++;
        result.ComboNo = Combo;
        if (Combo >= 2)
        {
            // From the second result on, each combo step adds 20%, so combo 3 multiplies by 1.4.
            // The fraction is cut off when the result is cast to int.
            add *= (1 + (PER_COMBO_MULTI * (Combo - 1)));
        }
        Total += (int)add;
        result.Score = (int)add;

        UpdateStar();
    }
    public void KeepFinalResult(TriggerResult result)
    {

    }

    public void Finalize(Cell[,] cells, int stepLeft)
    {
        ForEach.InGrid(cells, (cell, i, j) =>
        {
            if (cell != null && !cell.IsEmpty())
            {
            }
        });

        Total += (STEP_LEFT_BONUS_ADD * stepLeft);

        UpdateStar();
    }

    public void ClearCombo()
    {
        Combo = 0;
    }

    private void UpdateStar()
    {
        // Goals above the current star are checked in order and the loop stops at the first unmet
        // one, so StarGoals needs ascending values. This loop never assigns index 0.
        for (int i = Star + 1; i < StarGoals.Length; i++)
        {
            if (Total >= StarGoals[i])
            {
                Star = i;
            }
            else
            {
                break;
            }
        }
    }
}
