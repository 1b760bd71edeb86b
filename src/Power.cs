/*
 * Each power records a board position and kind, applies its effect to a Grid through Ignite, and
 * receives the rest of the firing queue through Converge just before that. Grid queues these when
 * power cells are cleared and fires one per Trigger. ToBePower only marks where a power would
 * appear.
 */
using System;
using System.Collections.Generic;

public abstract class Power
{
    public int X;

    public int Y;

    public TriggerResult.Kinds Kind;

    public Power(int x, int y)
    {
        X = x;
        Y = y;
    }

    public abstract TriggerResult.Kinds Ignite(Grid grid);

    public abstract void Converge(List<Power> powers);
}

public class ToBePower : Power
{
    public ToBePower(int x, int y, TriggerResult.Kinds k) : base(x, y)
    {
        Kind = k;
	}

    public override TriggerResult.Kinds Ignite(Grid grid)
    {
        // Has no effect on the grid; a preview never fires.
        return TriggerResult.Kinds.None;
    }

	public override void Converge(List<Power> powers)
	{
	}
}

public class BombPower : Power
{
    Cell.Colors color;

    public BombPower(Grid grid, int x, int y, Cell.Colors c) : base(x, y)
    {
        color = c;
        Kind = TriggerResult.Kinds.Bomb;
    }

    public override TriggerResult.Kinds Ignite(Grid grid)
    {
        // Hits the 3 by 3 block centred on X, Y in the stored colour. A power at (4,4) covers x
        // 3–5 and y 3–5, and ForCell skips null and empty cells in it.
        grid.ForCell((neighbor, i, j) =>
        {
            grid.HitCell(i, j, false, color);
        }, 3, 3, X - 1, Y - 1);

        return Kind;
    }

	public override void Converge(List<Power> powers)
	{
	}
}


public class CrossPower : Power
{
    Cell.Colors color;

    public List<Tuple<int, int>> Hits;

	public CrossPower(Grid grid, int x, int y, Cell.Colors c) : base(x, y)
    {
        color = c;
        Hits = null;
        Kind = TriggerResult.Kinds.Cross;
	}

    public override TriggerResult.Kinds Ignite(Grid grid)
    {
        // Hits its own cell first, then each non-empty cell that ForCellInCross yields with spans
        // 0, 0. Hits records cells whose hit succeeded and left them at zero hit points. That
        // check runs after the hit because && evaluates left to right.
        Hits = new List<Tuple<int, int>>();

		grid.HitCell(X, Y, false, color);

        grid.ForCellInCross((neighbor, i, j) =>
        {
            if (grid.HitCell(i, j, false, color) && neighbor.HitPoint == 0)
            {
                Hits.Add(new Tuple<int, int>(i, j));
            }
        }, X, Y, 0, 0);

        return Kind;
    }

	public override void Converge(List<Power> powers)
    {
    }
}
