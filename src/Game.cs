/*
 * Holds one level's board, score and move budget, and decides win and loss. The constructor fills
 * every coordinate from a caller-supplied factory and then lets a second callback fill in random
 * cells. Trigger advances the grid by one resolution step and feeds the outcome to Score, so
 * callers repeat it until it returns None. A win means no goal cell is left; a loss means the
 * board is jammed, holy and shadow cells are unbalanced, or the steps are used up.
 */
using System;
using UnityEngine;

[Serializable]
public class Game
{
    public Grid Grid;

    public Score Score;

    public int MaxStep;

	public int Step;

	public Game()
	{
	}

    public Game(Game g)
    {
        // Builds a new Grid and Score from the source through their copy constructors, so the copy
        // and the original do not share those references.
        Grid = new Grid(g.Grid);
        Score = new Score(g.Score);
        MaxStep = g.MaxStep;
        Step = g.Step;
    }

	public Game(Func<int, int, Cell> toCell, Action<Grid> fulfillRandoms, int maxStep, int[] starGoals)
    {
        Grid = new Grid(Core.GameWidth, Core.GameHeight);
		Score = new Score(starGoals);

        Step = 0;
        MaxStep = maxStep;

        for (int i = 0; i < Grid.Width; i++)
        {
            for (int j = 0; j < Grid.Height; j++)
            {
                Grid.Cells[i, j] = toCell(i, j);
            }
        }

        // Runs after every coordinate has been filled, so the callback sees the complete layout.
        fulfillRandoms(Grid);
    }

    public virtual TriggerResult Trigger(bool isBonus)
    {
        TriggerResult result = Grid.Trigger();
        // None means nothing resolved this step, which breaks the combo. Any other kind is scored,
        // with isBonus passed through.
        if (result.Kind == TriggerResult.Kinds.None)
        {
            Score.ClearCombo();
        }
        else
        {
            Score.KeepResult(result, isBonus);
        }
        return result;
    }

	public int GetGoalCount()
	{
		int count = 0;

        foreach (Cell cell in Grid.Cells)
        {
			if (cell != null && cell.IsGoal())
			{
				count++;
			}
        }

		return count;
	}

	public int GetTagCount(Cell.Tags tag)
	{
		int count = 0;

		foreach (Cell cell in Grid.Cells)
		{
			if (cell != null && cell.Tag == tag)
			{
				count++;
			}
		}

		return count;
	}

    /// <summary>
    /// A grid with no non-null goal cell counts as won, including one whose cells are all null.
    /// </summary>
    bool CheckWin(Grid grid)
    {
        foreach (Cell cell in grid.Cells)
        {
            if (cell != null)
            {
                if (cell.IsGoal())
                {
                    return false;
                }
            }
        }
        return true;
    }

    public bool CheckWin()
    {
        bool won = CheckWin(Grid);
        if (won)
        {
            // Queues every power cell for one shuffled clearing pass, which the next Trigger
            // performs.
            Grid.FinalCompute();
        }
        return won;
    }

    bool CheckLoss(bool hasVerticalSource, bool hasHorizontalSource, Grid grid, out bool outIsJammed, out bool unbalanced)
	{
        bool isJammed = true;
        unbalanced = false;

		//isJammed 当前情况下动弹不得；
		//hasHoly 是否有罩子；
		//hasShadow 是否有影子；
		//unbalanced 当当前情况下，只剩下异色的罩子和影子，或者罩子和影子数量不相等，此时无法通过交换得到光环，也是无法继续操作的状态；

		bool hasHoly = false;
		bool hasShadow = false;

        ForEach.InGrid(grid.Cells, (cell, i, j) =>
		{
            if (cell == null)
            {
                return;
            }
            if (!cell.IsEmpty())
            {
				hasHoly = hasHoly || cell.Tag == Cell.Tags.Holy;
				hasShadow = hasShadow || cell.Tag == Cell.Tags.Shadow;
                return;
            }
            if (!isJammed)
            {
                return;
            }
            //如果当前单元是空位，且还未确定无法动弹，则构成动弹得条件有两种：
            //一、上下存在空位，且上下存在源；
            //二、左右存在空位，且左右存在源；
            ForEach.InCross(grid.Cells, (neighbor, x, y) =>
            {
				if (!isJammed)
				{
					return;
				}
				if (neighbor == null)
				{
					return;
				}
				if (!neighbor.IsEmpty())
				{
					return;
				}
				// A neighbour in a different row counts as vertical. Example: empty (2,3) beside
				// empty (2,4) clears the jam only if hasVerticalSource is true. One such pair is
				// enough for the whole grid.
				bool vertical = (y - j != 0);
				if (vertical && hasVerticalSource || !vertical && hasHorizontalSource)
				{
					isJammed = false;
				}
            }, i, j, 1, 1);
        });

		// True only when one tag is present without the other. Both present, or both absent,
		// leaves it false.
		if (hasShadow != hasHoly)
		{
			unbalanced = true;
		}

		outIsJammed = isJammed;

		return isJammed || unbalanced;
    }

    public bool PreCheckLoss(bool hasVerticalSource, bool hasHorizontalSource)
    {
        // The copy starts with no context, so Compute is needed before Trigger does anything. The
        // loop settles the copy until nothing resolves, and the live grid is never touched.
        Grid grid = new Grid(Grid);
        grid.Compute();

        TriggerResult result = grid.Trigger();
        while (result.Kind != TriggerResult.Kinds.None)
        {
            result = grid.Trigger();
        };

        bool isJammed;
        bool unbalanced;
        return CheckLoss(hasVerticalSource, hasHorizontalSource, grid, out isJammed, out unbalanced);
    }

	public bool CheckLoss(bool hasVerticalSource, bool hasHorizontalSource, out bool isJammed, out bool isUnbalanced)
    {
		isJammed = false;
		isUnbalanced = false;
        // The grid check runs first and always, so both out values are set. The step limit then
        // adds a loss on its own: Step 20 with MaxStep 20 loses even on a movable board.
        return CheckLoss(hasVerticalSource, hasHorizontalSource, Grid, out isJammed, out isUnbalanced) || Step >= MaxStep;
    }
}
