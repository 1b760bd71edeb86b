/*
 * Resolves which colours a nexus clears and then hits them. The constructor fixes the colour set
 * from the hitter's plain colour, from matching lines through the nexus, or from a random board
 * colour. Colors is null for a super nexus, which is one of three nexus cells in a line. For a
 * super nexus, Converge must run before Ignite: it pulls the other super nexuses out of the shared
 * power list, and Ignite then hits every cell once per merged nexus.
 */
using System.Collections.Generic;

public class NexusPower : Power
{
    /// <summary>
    /// Colours hit by Ignite. Null means a super nexus; an empty set after construction means the
    /// board had no plain untagged colour.
    /// </summary>
    public HashSet<Cell.Colors> Colors;
    public List<Tuple<int, int>> Hits;
    /// <summary>
    /// Positions of other super nexuses absorbed by Converge. It is set only when Colors is null,
    /// and Ignite reads its Count in that case.
    /// </summary>
    public List<Tuple<int, int>> OtherSuperNexus;

	public NexusPower(Grid grid, int x, int y, Cell.Colors hitterColor) : base(x, y)
	{
        bool isTripleNexus = false;

        // Only a hitter above the plain colours (a group clear passes Random) leaves the colour open;
        // a plain colour from a bomb or cross hit fixes it directly in the else branch.
        if (hitterColor >= Cell.Colors.NormalCount)
        {
            Colors = new HashSet<Cell.Colors>();

            // A coloured neighbour in the nexus's group adds its colour when the line continues.
            // That happens if the opposite neighbour matches, or if the cell two steps out matches
            // or is a nexus. For example, with the nexus at (3,3) and red at (4,3), red is added
            // if (2,3) is red, or if (5,3) is red or a nexus.
            ForEach.InCross(grid.Cells, (neighbor, i, j) =>
            {
                if (neighbor == null)
                    return;

                if (neighbor.IsColorBeforeClear() && grid.IsInSameGroup(x, y, i, j))
                {
                    Cell.Colors neighborColor = neighbor.Color;

                    int dx = i - x;
                    int dy = j - y;

                    int xBefore = x - dx;
                    int yBefore = y - dy;
                    if (xBefore >= 0 && xBefore < grid.Width && yBefore >= 0 && yBefore < grid.Width && grid.IsInSameGroup(x, y, xBefore, yBefore) && grid.Cells[xBefore, yBefore].Color == neighborColor)
                    {
                        Colors.Add(neighborColor);
                        return;
                    }

                    int xAfter = x + dx * 2;
                    int yAfter = y + dy * 2;
                    if (xAfter >= 0 && xAfter < grid.Width && yAfter >= 0 && yAfter < grid.Width)
                    {
                        var c = grid.Cells[xAfter, yAfter];
                        if (grid.IsInSameGroup(x, y, xAfter, yAfter) && (c.Color == neighborColor || c.Color == Cell.Colors.Nexus))
                        {
                            Colors.Add(neighborColor);
                            return;
                        }
                    }
                }
                else if (neighbor.IsNexusBeforeClear())
                {
                    // A neighbouring nexus with another nexus directly beyond it, or directly
                    // opposite across this one, makes a line of three, so this becomes a super
                    // nexus.
                    int xx = 0, yy = 0;
                    Cell c = null;
                    // 나한테 따로 넥서스가 붙어 있는 경우에는 색을 정하지 않는다
                    xx = i + (i - x);
                    yy = j + (j - y);
                    c = grid.GetCell(xx, yy);
                    if (c != null && c.IsNexusBeforeClear())
                    {
                        // Tripple Nexus
                        isTripleNexus = true;
                        return;
                    }

                    xx = x + (x - i);
                    yy = y + (y - j);
                    c = grid.GetCell(xx, yy);
                    if (c != null && c.IsNexusBeforeClear())
                    {
                        // Tripple Nexus
                        isTripleNexus = true;
                        return;
                    }
                }

            }, x, y);

            if (isTripleNexus)
            {
                Colors = null;
            }
        }
        else // 타일에 히트에 의해서 일반넥서스가 발동했다면, 매플레이 색으로 확정되어 있는 게 당연하지.
        {
            Colors = new HashSet<Cell.Colors>();
            Colors.Add(hitterColor);
        }

        // When no colour is fixed yet, one is drawn at random from plain untagged cells. Only the
        // first four distinct colours met in grid order are eligible.
        if (Colors != null && Colors.Count == 0)
        {
            var colorset = new HashSet<Cell.Colors>();

            foreach (Cell cell in grid.Cells)
            {
                if (cell != null && cell.IsColor() && cell.Tag == Cell.Tags.None)
                {
                    colorset.Add(cell.Color);

                    if (colorset.Count == 4)
                    {
                        break;
                    }
                }
            }

            if (colorset.Count > 0)
            {
                Colors.Add(new List<Cell.Colors>(colorset)[UnityEngine.Random.Range(0, colorset.Count)]);
            }
        }

        Hits = null;
        Kind = TriggerResult.Kinds.Nexus;
    }

    public override TriggerResult.Kinds Ignite(Grid grid)
    {
        Hits = new List<Tuple<int, int>>();

        if (Colors == null)
        {
            // Each cell is hit once per nexus in the merged group, so two absorbed nexuses give
            // three hits per cell. Each successful hit is recorded, so a cell can appear several
            // times.
            int SuperCount = OtherSuperNexus.Count + 1;
            grid.ForCell((c, i, j) =>
            {
                for (int k = 0; k < SuperCount; k++)
                {
                    if (grid.HitCell(i, j, false, Cell.Colors.Random))
                    {
                        Hits.Add(new Tuple<int, int>(i, j));
                    }
                }
            }, 0, 0, 0, 0);
        }
        else
        {
            grid.ForCell((c, i, j) =>
            {
                // Coloured cells in the set are recorded whether or not HitCell reports success.
                if (c.IsColor() && Colors.Contains(c.Color))
                {
                    grid.HitCell(i, j, false, Cell.Colors.Random);
                    Hits.Add(new Tuple<int, int>(i, j));
                }
            }, 0, 0, 0, 0);
        }

        return Kind;
    }

    public override void Converge(List<Power> powers)
    {
        if (Colors == null)
        {
            OtherSuperNexus = new List<Tuple<int, int>>();

            // The index moves only when nothing is removed, because RemoveAt shifts the next entry
            // into slot i.
            for (int i = 0; i < powers.Count; )
            {
                Power power = powers[i];

                if (power.Kind == TriggerResult.Kinds.Nexus)
                {

                    NexusPower nexus = power as NexusPower;
                    if (nexus.Colors == null)
                    {
                        powers.RemoveAt(i);
                        OtherSuperNexus.Add(new Tuple<int, int>(nexus.X, nexus.Y));
                        continue;
                    }
                }

                i++;
            }
        }
    }
}
