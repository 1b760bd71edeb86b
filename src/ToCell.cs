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
