/// <summary>
/// Builds the power for cell (x, y), checking the bomb tag, then the cross tag, then the nexus
/// colour. It returns null for an empty or plain cell.
/// </summary>
public class PowerFactory
{
	public static Power New(Grid grid, int x, int y, Cell.Colors hitterColor)
	{
		Cell c = grid.Cells[x, y];
		
		if (c != null)
		{
			if (c.Tag == Cell.Tags.Bomb) return new BombPower(grid, x, y, c.Color);
			if (c.Tag == Cell.Tags.Cross) return new CrossPower(grid, x, y, c.Color);
			if (c.Color == Cell.Colors.Nexus) return new NexusPower(grid, x, y, hitterColor);
		}

		return null;
	}
}
