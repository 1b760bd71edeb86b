/*
 * Holds the cell matrix and resolves matches on it in rounds. Compute builds a transient context:
 * halo cells adopt a neighbour's colour, ring cells and straight runs of three or more connectable
 * cells are merged into shared coordinate sets, touching groups are joined, and each qualifying
 * group gets a previewed power. Trigger then clears one group (the smallest first), or the final
 * group after a win, or else ignites one queued power, and then recomputes. When a round finds
 * nothing, the context is dropped and IsDone turns true. Hits on power cells queue Power objects
 * that later Trigger calls ignite in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Grid
{
    public Cell[,] Cells;

    /// <summary>
    /// Scratch state of the current resolution. It is not serialized, and it is null whenever
    /// nothing is pending, which is what IsDone reports.
    /// </summary>
    [NonSerialized]
    Context context;

    /// <summary>
    /// Incremented by each PlaceCell and stamped on both placed cells. GetCenter uses it to favour
    /// the most recently placed cell.
    /// </summary>
    private byte serial;

	/// <summary>
	/// Group sizes that earn a power. With the defaults, 5–6 cells make a bomb, 7–8 make a cross,
	/// and 9 or more make a nexus.
	/// </summary>
	int bombThreshold = 5;
	int crossThreshold = 7;
	int nexusThreshold = 9;

    /// <summary>
    /// Each non-null cell goes through Cell's copy constructor. Serial, thresholds and context are
    /// not carried over, so the copy has the default thresholds and no pending state until Compute
    /// runs.
    /// </summary>
    public Grid(Grid g)
    {
        Width = g.Width;
        Height = g.Height;
        Cells = new Cell[Width, Height];
        for (int i = 0; i < Width; i++)
        {
            for (int j = 0; j < Height; j++)
            {
                Cell cell = g.Cells[i, j];
                if (cell != null)
                {
					Cells[i, j] = new Cell(cell);
                }
            }
        }
    }

    public Grid(int width, int height)
    {
        Width = width;
        Height = height;
        Cells = new Cell[Width, Height];
        serial = 0;
    }

    public int Width
    {
        get; private set;
    }

    public int Height
    {
        get; private set;
    }

    public List<Power> ToBePowers
    {
        get
        {
            return context == null ? null : context.ToBePowers;
        }
    }

    public List<Power> Powers
    {
        get
        {
            return context == null ? null : context.Powers;
        }
    }

	public void SetPowerThresholds(int bomb, int cross, int nexus)
	{
		// Ignored unless the values are strictly increasing and bomb is above 4. For example, (5,
		// 7, 9) is accepted, while (4, 6, 8) or (6, 6, 9) keep the old values.
		if (nexus > cross && cross > bomb && bomb > 4)
		{
			bombThreshold = bomb;
			crossThreshold = cross;
			nexusThreshold = nexus;
		}
	}

    public bool IsCoordInRange(int x, int y)
    {
        return x >= 0 && x < Width && y >= 0 && y < Height;
    }

    public Cell GetCell(int x, int y)
    {
        // Out-of-range coordinates return null, the same as an unfilled slot.
        if (IsCoordInRange(x, y))
        {
            return Cells[x, y];
        }
        return null;
    }

	public void ForCell(Action<Cell, int, int> call, int width = 0, int height = 0, int left = 0, int top = 0)
    {
		// Null and empty cells are filtered out, so callbacks never see them. The bounds go to
		// ForEach.InGrid unchanged.
		ForEach.InGrid(Cells, (cell, x, y) =>
		{
			if (Cell.IsNullOrEmpty(cell))
			{
				return;
			}
			call(cell, x, y);
		}, width, height, left, top);
    }

	public void ForCellInCross(Action<Cell, int, int> call, int x, int y, int xSpan = 1, int ySpan = 1)
    {
		ForEach.InCross(Cells, (cell, i, j) =>
		{
			if (Cell.IsNullOrEmpty(cell))
			{
				return;
			}
			call(cell, i, j);
		}, x, y, xSpan, ySpan);
    }

    void UnionGroup(int sx, int sy, int tx, int ty)
    {
        // Merges only when both coordinates already have groups. Every coordinate of the target's
        // set is re-pointed to the source set, so all members share one instance, and a plain
        // adjacency never creates a group by itself.
        HashSet<Tuple<int, int>>[,] groups = context.Groups;

        HashSet<Tuple<int, int>> gp = groups[sx, sy];
		HashSet<Tuple<int, int>> gq = groups[tx, ty];

		if (gp != null && gq != null)
		{
			if (!object.ReferenceEquals(gp, gq))
			{
				gp.UnionWith(gq);
				foreach (Tuple<int, int> point in gq)
				{
					groups[point.Item1, point.Item2] = gp;
				}
			}
        }
    }

    void UnionGroupOrAdd(int sx, int sy, int tx, int ty)
    {
        HashSet<Tuple<int, int>>[,] groups = context.Groups;

        HashSet<Tuple<int, int>> gp = groups[sx, sy];
		HashSet<Tuple<int, int>> gq = groups[tx, ty];

		// Unlike UnionGroup, this starts a one-cell group at the source when it has none. A target
		// with no group is added straight into the source's set, so a match always produces a
		// group.
		if (gp == null)
		{
            gp = new HashSet<Tuple<int, int>>();
            gp.Add(new Tuple<int, int>(sx, sy));
            groups[sx, sy] = gp;
		}

		if (gq != null)
		{
            if (!object.ReferenceEquals(gp, gq))
            {
                gp.UnionWith(gq);
                foreach (Tuple<int, int> point in gq)
                {
                    groups[point.Item1, point.Item2] = gp;
                }
            }
        }
        else
		{
			gp.Add(new Tuple<int, int>(tx, ty));
            groups[tx, ty] = gp;
		}
	}

    public bool HitCell(int x, int y, bool isHarmony = false, Cell.Colors hitterColor = Cell.Colors.Random)
    {
        // Needs a live context (for the Hits list) and a non-null cell at x, y. A successful hit
        // on a cell that was not an obstacle also hits obstacle neighbours in the cross. If the
        // hit emptied a cell that held a power, a Power is built in the hitter's colour and queued
        // for later Trigger calls. A failed hit on a holy or shadow cell is recorded as resisted.
        Cell cell = Cells[x, y];
        if (cell.TakeHit(context.Hits, isHarmony))
        {
            if (!cell.IsObstacleBeforeClear())
            {
                ForCellInCross((neighbor, i, j) =>
                {
                    if (neighbor.IsObstacle())
                    {
                        neighbor.TakeHit(context.Hits, false);
                    }
                }, x, y);
            }
            if (cell.IsEmpty() && cell.IsPowerBeforeClear())
            {
                Power power = PowerFactory.New(this, x, y, hitterColor);
                context.Powers.Add(power);
            }
            return true;
        }
        else if (cell.IsHolyOrShadow())
        {
            context.ResistList.Add(new Tuple<int, int>(x, y));
        }

        return false;
    }

	Tuple<int, int> GetBombCenter(List<Tuple<int, int>> coords)
	{
		// Shapes of five or more cells that fit a 4 by 4 box are handed to ShapeIdentifier at the
		// box origin. If that finds nothing, it tries one row lower when the box is four tall,
		// then one column over when it is four wide. Smaller, wider or unmatched shapes fall back
		// to GetCenter.
		if (coords.Count < 5)
		{
			return GetCenter(coords);
		}

		int min_x = Width - 1;
		int max_x = 0;
		int min_y = Height - 1;
		int max_y = 0;

		foreach (Tuple<int, int> coord in coords)
		{
			int x = coord.Item1;
			int y = coord.Item2;

			if (x > max_x)
			{
				max_x = x;
			}
			if (x < min_x)
			{
				min_x = x;
			}

			if (y > max_y)
			{
				max_y = y;
			}
			if (y < min_y)
			{
				min_y = y;
			}
		}

		if (max_y - min_y > 3 || max_x - min_x > 3)
		{
			return GetCenter(coords);
		}

		Tuple<int, int> center = ShapeIdentifier.GetPointOfGrid(coords, min_x, min_y);

		if (center == null && max_y - min_y > 2)
		{
			center = ShapeIdentifier.GetPointOfGrid(coords, min_x, min_y + 1);
		}

		if (center == null && max_x - min_x > 2)
		{
			center = ShapeIdentifier.GetPointOfGrid(coords, min_x + 1, min_y);
		}

		if (center == null)
		{
			center = GetCenter(coords);
		}

		return center;
	}

	Tuple<int, int> GetCenter(List<Tuple<int, int>> coords)
	{
		// The reference cell is the one with the highest Serial; the first one wins if several
		// share it. It settles ties in the centroid search below, so the list must be non-empty
		// with non-null cells.
		Tuple<int, int> toBeCrushedCell = coords[0];
		int maxSerial = Cells[toBeCrushedCell.Item1, toBeCrushedCell.Item2].Serial;

		for (int i = 1; i < coords.Count; i++)
		{
			if (Cells[coords[i].Item1, coords[i].Item2].Serial > maxSerial)
			{
				toBeCrushedCell = coords[i];
				maxSerial = Cells[coords[i].Item1, coords[i].Item2].Serial;
			}
		}

		float centerX = 0;
		float centerY = 0;
		for (int i = 0; i < coords.Count; i++)
		{
			centerX += coords[i].Item1;
			centerY += coords[i].Item2;
		}

		Vector2 center = new Vector2(centerX / coords.Count, centerY / coords.Count);

		float closestDis = float.PositiveInfinity;
		Tuple<int, int> closestCoord = null;
		foreach (Tuple<int, int> coord in coords)
		{
			float dis = (center - new Vector2(coord.Item1, coord.Item2)).magnitude;
			// Tie on distance goes to the cell nearer the reference cell. Example:
			// (0,0),(1,0),(2,0),(3,0) have centroid (1.5,0), and (1,0) and (2,0) tie at 0.5. If
			// (2,0) was placed last, it wins.
			if (Mathf.Approximately(dis, closestDis))
			{
				if ((new Vector2(coord.Item1, coord.Item2) - new Vector2(toBeCrushedCell.Item1, toBeCrushedCell.Item2)).magnitude < (new Vector2(closestCoord.Item1, closestCoord.Item2) - new Vector2(toBeCrushedCell.Item1, toBeCrushedCell.Item2)).magnitude)
				{
					closestDis = dis;
					closestCoord = coord;
				}
			}
			else if (dis < closestDis)
			{
				closestDis = dis;
				closestCoord = coord;
			}
		}

		return closestCoord;
	}
	
	/// <summary>
	/// Returns true when the group is large enough for a power and this hit clears one of its
	/// cells. powerCoord is then chosen among cells this hit can clear, and clearCount is the
	/// number of hittable cells with one hit point.
	/// </summary>
	bool CalculatePowerCoord(
		HashSet<Tuple<int, int>> group,
		out Tuple<int, int> powerCoord, out int clearCount, out bool isHarmony)
	{
		// Harmony means the group holds at least one holy and one shadow cell. The scan stops as
		// soon as both have been seen.
		isHarmony = false;
		bool hasHoly = false;
		bool hasShadow = false;
		foreach (Tuple<int, int> coord in group)
		{
			Cell cell = Cells[coord.Item1, coord.Item2];
			if (cell == null)
			{
				continue;
			}

			if (!hasHoly && Cells[coord.Item1, coord.Item2].IsHoly())
			{
				hasHoly = true;
			}
			else if (!hasShadow && Cells[coord.Item1, coord.Item2].IsShadow())
			{
				hasShadow = true;
			}

			isHarmony = hasHoly && hasShadow;

			if (isHarmony)
			{
				break;
			}
		}

		// Hittable cells with one hit point. They are the fallback places where the power can
		// land.
		List<Tuple<int, int>> allOxygen = new List<Tuple<int, int>>();
		
		bool hasFixedPowerToClear = false;
		foreach (Tuple<int, int> coord in group)
		{
			Cell cell = Cells[coord.Item1, coord.Item2];
			if (cell == null)
			{
				continue;
			}

            if (cell.CanTakeHit(isHarmony))
			{
				// A hittable nexus or ring cell in the group blocks a new power, whatever the
				// group's size.
				if (cell.Color == Cell.Colors.Nexus || cell.Color == Cell.Colors.Ring)
				{
					hasFixedPowerToClear = true;
					break;
				}
				else if (cell.HitPoint == 1)
				{
					allOxygen.Add(coord);
				}
			}
		}

        // 符合得分的区域，会根据区域的大小分为三档，分别生成炸弹、十字、星星奖励
		if (!hasFixedPowerToClear && allOxygen.Count > 0 && group.Count >= bombThreshold)
		{
			if (group.Count < crossThreshold)
			{
                // 当可合成的区域少于crossThreshold(7)时，引爆值在允许的范围内应该是群体中心
				powerCoord = GetBombCenter(new List<Tuple<int, int>>(group));
				Cell center = Cells[powerCoord.Item1, powerCoord.Item2];
                
                // If the shape's centre cannot be hit or would survive the hit, the centre is
                // recomputed over the one-hit-point cells only, which are non-empty here.
                if (!center.CanTakeHit(isHarmony) || center.HitPoint > 1)
                {
					powerCoord = GetBombCenter(allOxygen);
                }
			}
			else
			{
				powerCoord = GetCenter(new List<Tuple<int, int>>(group));
				Cell center = Cells[powerCoord.Item1, powerCoord.Item2];
                if (!center.CanTakeHit(isHarmony) || center.HitPoint > 1)
				{
					powerCoord = GetCenter(allOxygen);
				}
			}

			clearCount = allOxygen.Count;
			return true;
		}

		powerCoord = null;
		clearCount = 0;
		return false;
	}


    bool ComputeHalo(Cell c, int x1, int y1, int x2, int y2, LinkedList<Tuple<int, int>> haloList, Cell.Colors limitColor)
    {
        // Succeeds when both cells are on the board, the first is non-null and matches limitColor
        // (Random matches any colour), and the two connect. The halo cell then takes the first
        // cell's colour, and both coordinates are queued.
        if (x1 > -1 && x1 < Width && x2 > -1 && x2 < Width && y1 > -1 && y1 < Height && y2 > -1 && y2 < Height)
        {
            Cell left = Cells[x1, y1];
            Cell right = Cells[x2, y2];

            if (left != null && (limitColor == Cell.Colors.Random || limitColor == left.Color) && left.IsNoneNexusConnectable(right))
            {
                c.Color = left.Color;
                haloList.AddLast(new Tuple<int, int>(x1, y1));
				haloList.AddLast(new Tuple<int, int>(x2, y2));
                return true;
            }
        }

        return false;
    }

    Cell.Colors ComputeHalo(Cell cell, int x, int y, LinkedList<Tuple<int, int>> haloList, Cell.Colors limitColor = Cell.Colors.Random)
    {
        if (cell.Color == Cell.Colors.Halo)
        {
			// Tries two cells toward lower x, two toward higher x, and one on each side, then the
			// same three patterns along y. It stops at the first that works. Once recoloured, the
			// cell is no longer Halo, so it resolves only once.
			if (ComputeHalo(cell, x - 1, y, x - 2, y, haloList, limitColor) ||
                ComputeHalo(cell, x + 1, y, x + 2, y, haloList, limitColor) ||
                ComputeHalo(cell, x - 1, y, x + 1, y, haloList, limitColor) ||
                ComputeHalo(cell, x, y - 1, x, y - 2, haloList, limitColor) ||
                ComputeHalo(cell, x, y - 1, x, y + 1, haloList, limitColor) ||
                ComputeHalo(cell, x, y + 1, x, y + 2, haloList, limitColor))
            {
				haloList.AddLast(new Tuple<int, int>(x, y));
				return cell.Color;
			}
        }

        return Cell.Colors.Random;
    }


    public void ResetAndCompute()
    {
        // Discards pending powers and groups, so the recompute starts from scratch.
        context = null;
        Compute();
    }

    public void FinalCompute()
    {
        // Replaces any context with one whose FinalGroup lists every power cell in random order.
        context = new Context(Width, Height);
		context.FinalGroup = new List<Tuple<int, int>>();
		List<Tuple<int, int>> group = context.FinalGroup;

        ForCell((cell, x, y) =>
        {
            if (cell.IsPower())
            {
                group.Add(new Tuple<int, int>(x, y));
            }
        });

        Core.RandomPermuteList(group);
    }

    public void Compute()
    {
        // An existing context is kept, so Powers queued by earlier hits survive. Its Groups
        // entries also persist, apart from those that Trigger cleared.
        if (context == null)
        {
            context = new Context(Width, Height);
        }

        LinkedList<Tuple<int, int>> haloList = new LinkedList<Tuple<int, int>>();
        ForCell((cell, x, y) =>
        {
            Cell.Colors limitColor = ComputeHalo(cell, x, y, haloList);
            // A resolved halo seeds a flood. Cells within two steps in the cross of each queued
            // coordinate may resolve too, but only to the seed's colour. Each success queues more
            // coordinates until the queue is empty.
            while (haloList.Count > 0)
            {
                Tuple<int, int> coord = haloList.First.Value;
                ForCellInCross((c, i, j) =>
                {
                    ComputeHalo(c, i, j, haloList, limitColor);
                }, coord.Item1, coord.Item2, 2, 2);
                haloList.RemoveFirst();
            }
        });

		ForCell((cell, x, y) =>
		{
			if (cell.Color != Cell.Colors.Ring)
			{
				return;
			}

			// Orthogonal neighbours, left null at the border. A connectable ring is unioned with
			// all four; those unions index the neighbours directly and rely on the inset bounds
			// passed to ForCell.
			Cell[] connected = new Cell[4];

            if (y > 0)
            {
                connected[0] = Cells[x, y - 1];
            }

            if (y < Height -1)
            {
				connected[1] = Cells[x, y + 1];
			}

            if (x > 0)
            {
				connected[2] = Cells[x - 1, y];
			}

            if (x < Width - 1)
            {
				connected[3] = Cells[x + 1, y];
			}

			if (cell.IsRingConnectable(connected))
			{
				UnionGroupOrAdd(x, y, x, y - 1);
				UnionGroupOrAdd(x, y, x, y + 1);
				UnionGroupOrAdd(x, y, x - 1, y);
				UnionGroupOrAdd(x, y, x + 1, y);
			}
		}, Width - 1, Height - 1, 1, 1);

		// Finds runs of three connectable cells along y and then along x, extending while each
		// next triple still connects. Example with Height 6 and cells 0–4 connecting: triple 0,1,2
		// is joined, then 3 and 4 are added, and triple 3,4,5 fails and ends the run.
		ForCell((cell, x, y) =>
		{
			if (y < Height - 2)
			{
                Cell left = cell;
                Cell mid = Cells[x, y + 1];
                Cell right = Cells[x, y + 2];
                if (left.IsConnectable(mid, right))
                {
                    UnionGroupOrAdd(x, y, x, y + 1);
                    UnionGroupOrAdd(x, y, x, y + 2);

                    for (int right_y = y + 1; right_y < Height - 2; right_y++)
                    {
                        left = Cells[x, right_y];
                        mid = Cells[x, right_y + 1];
                        right = Cells[x, right_y + 2];
                        if (left.IsConnectable(mid, right))
                        {
                            UnionGroupOrAdd(x, y, x, right_y + 2);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

			if (x < Width - 2)
            {
				Cell left = cell;
				Cell mid = Cells[x + 1, y];
				Cell right = Cells[x + 2, y];
				if (left.IsConnectable(mid, right))
				{
					UnionGroupOrAdd(x, y, x + 1, y);
					UnionGroupOrAdd(x, y, x + 2, y);

					for (int right_x = x + 1; right_x < Width - 2; right_x++)
					{
						left = Cells[right_x, y];
						mid = Cells[right_x + 1, y];
						right = Cells[right_x + 2, y];
						if (left.IsConnectable(mid, right))
						{
							UnionGroupOrAdd(x, y, right_x + 2, y);
						}
						else
						{
							break;
						}
					}
				}
			}
		}, Width, Height);

        // Joins touching groups. Adjacent connectable cells merge only if both are already
        // grouped. This pass indexes x + 1 and y + 1 directly.
        ForCell((cell, x, y) =>
        {
            Cell bx = Cells[x + 1, y];
            if (cell.IsNoneNexusConnectable(bx))
            {
                UnionGroup(x, y, x + 1, y);
            }

            Cell by = Cells[x, y + 1];
            if (cell.IsNoneNexusConnectable(by))
            {
                UnionGroup(x, y, x, y + 1);
            }
        }, Width - 1, Height - 1);

        // Each group set appears once per member in the array. Collecting them into a HashSet
        // keeps one of each, because HashSet compares sets by reference.
        HashSet<HashSet<Tuple<int, int>>> groups = new HashSet<HashSet<Tuple<int, int>>>();
        foreach (HashSet<Tuple<int, int>> coords in context.Groups)
        {
            if (coords != null)
            {
                groups.Add(coords);
            }
        }

        context.ToBePowers = null;

        if (groups.Count > 0)
        {
            // Preview only: one ToBePower per qualifying group, at the cell CalculatePowerCoord
            // picked, sized by the same thresholds Trigger uses.
            context.ToBePowers = new List<Power>();
            foreach (HashSet<Tuple<int, int>> coords in groups)
            {
                Tuple<int, int> toBeCrushedCellToTransferPower;
                int pointToClear;
                bool isHarmony = false;
                bool canPowerBeCreated = CalculatePowerCoord(coords, out toBeCrushedCellToTransferPower, out pointToClear, out isHarmony);
                if (canPowerBeCreated)
                {
					if (coords.Count < crossThreshold)
                    {
						context.ToBePowers.Add(new ToBePower(toBeCrushedCellToTransferPower.Item1, toBeCrushedCellToTransferPower.Item2, TriggerResult.Kinds.Bomb));
                    }
                    else if (coords.Count < nexusThreshold)
                    {
						context.ToBePowers.Add(new ToBePower(toBeCrushedCellToTransferPower.Item1, toBeCrushedCellToTransferPower.Item2, TriggerResult.Kinds.Cross));
                    }
                    else
                    {
						context.ToBePowers.Add(new ToBePower(toBeCrushedCellToTransferPower.Item1, toBeCrushedCellToTransferPower.Item2, TriggerResult.Kinds.Nexus));
                    }
				}
            }
        }

		// Pending powers keep the context alive even with no groups, so Trigger can still ignite
		// them.
		if (context.Powers != null && context.Powers.Count > 0)
        {
            return;
        }

        if (groups.Count == 0)
        {
			// Nothing is left to clear or ignite; a null context is what IsDone reports.
			context = null;
        }
    }

    HashSet<Cell.Colors> GetGroupColorsBeforeClear(HashSet<Tuple<int, int>> group)
    {
        HashSet<Cell.Colors> colors = new HashSet<Cell.Colors>();
        foreach (Tuple<int, int> coord in group)
        {
			Cell cell = Cells[coord.Item1, coord.Item2];
            if (cell.IsColorBeforeClear())
            {
                colors.Add(cell.Color);
            }
        }
        return colors;
    }

	HashSet<Cell.Colors> GetNeighborColorsBeforeClear(int x, int y)
    {
        HashSet<Cell.Colors> colors = new HashSet<Cell.Colors>();
        ForCellInCross((neighbor, i, j) =>
        {
            if (neighbor.IsColorBeforeClear())
            {
                colors.Add(neighbor.Color);
            }
        }, x, y);
        return colors;
    }

    public TriggerResult Trigger()
    {
        // One resolution step. A group clear, or the final group after FinalCompute, comes first;
        // the first queued power fires only if neither did. The result shares the Hits and
        // ResistList lists that HitCell fills, and the context drops its references afterwards.
        TriggerResult result = new TriggerResult();

        if (context == null)
        {
            return result;
        }

        HashSet<Tuple<int, int>>[,] groups = context.Groups;

        context.Hits = new List<Cell>();
        context.ResistList = new List<Tuple<int, int>>();
        result.Hits = context.Hits;
        result.ResistList = context.ResistList;

        if (context.FinalGroup == null)
		{
			HashSet<Tuple<int, int>> target = null;
            // The smallest non-empty group wins, with the first one found winning ties. The scan
            // stops early at size 3 or at a group covering the whole grid.
            int maxSize = Width * Height;
            int minSize = maxSize + 1;
			foreach (HashSet<Tuple<int, int>> group in groups)
			{
				if (group != null && group.Count > 0 && group.Count < minSize)
				{
					target = group;
					minSize = group.Count;

                    if (minSize == 3 || minSize == maxSize)
                    {
                        break;
                    }
				}
			}

			if (target != null && target.Count > 0)
			{
				Tuple<int, int> oxygen = null;
				int canClear = 0;
				bool isHarmony = false;
				// The power's location is decided before any cell is hit, from the cells' state
				// before this step.
				bool canPowerBeCreated = CalculatePowerCoord(target, out oxygen, out canClear, out isHarmony);
				foreach (Tuple<int, int> coord in target)
				{
					HitCell(coord.Item1, coord.Item2, isHarmony, Cell.Colors.Random);
				}

                List<Tuple<int, int>> coordList = new List<Tuple<int, int>>();
				foreach (Tuple<int, int> point in target)
				{
					// Nulling these entries removes the group, so the next selection skips it.
					groups[point.Item1, point.Item2] = null;
					coordList.Add(point);
				}

				if (canPowerBeCreated)
				{
					// The chosen cell gets one hit point and becomes the power: a bomb or cross
					// tag by group size, or nexus colour with no tag at the top tier.
					Cell center = Cells[oxygen.Item1, oxygen.Item2];
					center.HitPoint = 1;

					if (target.Count < crossThreshold)
					{
						center.Tag = Cell.Tags.Bomb;
					}
					else if (target.Count < nexusThreshold)
					{
						center.Tag = Cell.Tags.Cross;
					}
					else
					{
						center.Color = Cell.Colors.Nexus;
						center.Tag = Cell.Tags.None;
					}
				}

                result.Kind = TriggerResult.Kinds.Group;
                result.Center = GetCenter(coordList);

                context.Hits = null;
                context.ResistList = null;
            }
        }
        else if (context.FinalGroup.Count > 0)
        {
			List<Tuple<int, int>> finalGroup = new List<Tuple<int, int>>();
            foreach (Tuple<int, int> coord in context.FinalGroup)
            {
				HitCell(coord.Item1, coord.Item2);
				finalGroup.Add(coord);
            }
            // Cleared after one use. A non-null but empty FinalGroup skips straight to powers on
            // later calls.
            context.FinalGroup.Clear();

            result.Kind = TriggerResult.Kinds.Group;
			result.Center = GetCenter(finalGroup);

			context.Hits = null;
			context.ResistList = null;
		}

        if (result.Kind == TriggerResult.Kinds.None && context.Powers.Count > 0)
        {
            // Powers run first in, first out. The rest of the queue goes to Converge before
            // ignition, and the igniting cell is reset to an untagged red cell afterwards.
            Power power = context.Powers[0];
            context.Powers.RemoveAt(0);
			power.Converge(context.Powers);

            result.Kind = power.Ignite(this);
            result.Power = power;

            Cell igniter = Cells[power.X, power.Y];
            igniter.Tag = Cell.Tags.None;
            igniter.Color = Cell.Colors.Red;

            context.Hits = null;
            context.ResistList = null;
		}

        // Any activity triggers a recompute on the same context; a quiet step ends the resolution.
        if (result.Kind == TriggerResult.Kinds.None)
        {
            context = null;
        }
        else
        {
            Compute();
        }

        return result;
    }

    public void PlaceCell(int i, int j, Cell c1, int k, int l, Cell c2, bool compute = true)
    {
        // Both cells get the same new serial, so GetCenter favours them. Pass compute false to
        // place several pairs before a single Compute.
        serial++;
        c1.Serial = serial;
		c2.Serial = serial;

        Cells[i, j] = c1;
        Cells[k, l] = c2;

        if (compute)
        {
            Compute();
        }
    }

	public bool IsDone()
    {
        return context == null;
    }

    public bool IsInGroup(int i, int j)
    {
        // True only during a resolution, and only for coordinates in a non-empty group.
        return context != null && context.Groups[i, j] != null && context.Groups[i, j].Count > 0;
    }

	public bool IsInSameGroup(int x, int y, int i, int j)
    {
        // Same group means the same set instance, not sets with equal contents.
        return context != null && context.Groups[i, j] != null && context.Groups[x, y] != null && object.ReferenceEquals(context.Groups[i, j], context.Groups[x, y]);
    }

	//关卡相关
	public bool HasColorGoalBlock(Cell.Colors c)
	{
		for (int i = 0; i < Width; i++)
		{
			for (int j = 0; j < Height; j++)
			{
				if (Cells[i, j] != null && Cells[i, j].IsGoal() && Cells[i, j].Color == c)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Transient state for one resolution. Every member coordinate of a group points at one shared
	/// set in Groups. Hits and ResistList are non-null only inside Trigger, and FinalGroup only
	/// after FinalCompute.
	/// </summary>
	private class Context
	{
        public HashSet<Tuple<int, int>>[,] Groups;

        public List<Power> Powers;

        public List<Cell> Hits;

        public List<Tuple<int, int>> ResistList;

        public List<Power> ToBePowers;

		public List<Tuple<int, int>> FinalGroup;

		public Context(int width, int height)
		{
			Groups = new HashSet<Tuple<int, int>>[width, height];
            Powers = new List<Power>();
            Hits = null;
            ResistList = null;
			FinalGroup = null;
		}
	}
}
