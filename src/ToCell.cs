using System.Collections.Generic;

/// <summary>
/// Turns a board layout code into a cell. 0 is off the board; any other code is
/// (colour + 1) * 100 + tag * 10 + hit points, with Cell.Colors and Cell.Tags numbered as declared:
/// 100 is an empty cell, 101 a red one, 1001 a random plain colour, 1011 a random goal, 902 an obstacle
/// with two hit points.
/// </summary>
public class ToCell
{
	public static Cell From(int code)
	{
		if (code == 0)
			return null;
		return new Cell((Cell.Colors)(code / 100 - 1), (Cell.Tags)(code / 10 % 10), (byte)(code % 10));
	}

	/// <summary>
	/// Gives the layout's Random cells colours the sources deal: for each, one that makes no run of three with the
	/// cells already coloured when there is such a colour.
	/// </summary>
	public static void FulfillRandoms(Grid grid, SourceSetup setup)
	{
		List<Cell.Colors> dealt = setup.GetColors();
		grid.ForCell((cell, x, y) =>
		{
			if (cell.Color != Cell.Colors.Random)
				return;
			List<Cell.Colors> free = new List<Cell.Colors>();
			foreach (Cell.Colors color in dealt)
			{
				cell.Color = color;
				if (!MakesRun(grid, x, y))
					free.Add(color);
			}
			List<Cell.Colors> from = free.Count > 0 ? free : dealt;
			cell.Color = from[UnityEngine.Random.Range(0, from.Count)];
		});
	}

	static bool MakesRun(Grid grid, int x, int y)
	{
		for (int k = -2; k <= 0; k++)
		{
			Cell row = grid.GetCell(x + k, y);
			Cell column = grid.GetCell(x, y + k);
			if ((row != null && row.IsConnectable(grid.GetCell(x + k + 1, y), grid.GetCell(x + k + 2, y)))
				|| (column != null && column.IsConnectable(grid.GetCell(x, y + k + 1), grid.GetCell(x, y + k + 2))))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The goal cells of a stage's board, as its layout gives them.
	/// </summary>
	public static HashSet<Cell> GetStageGoals(string stage)
	{
		HashSet<Cell> goals = new HashSet<Cell>();
		Board board = Boards.Dict[Stages.Dict[stage]["board"]];
		foreach (int code in board.Layout)
		{
			Cell cell = From(code);
			if (cell != null && cell.IsGoal())
				goals.Add(cell);
		}
		return goals;
	}
}
