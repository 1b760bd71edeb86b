/*
 * Runs a level whose board is the bottom window of a taller stack of prepared rows. The
 * constructor fills a buffer, moves its first Grid.Height rows into the grid and fills in the
 * Random cells. After each trigger that did something, buffered rows are fed in until a goal shows
 * in the middle row or the buffer runs out. currentRow is the next buffer row to enter the grid.
 */
using System;

public class Challenge : Game {
    private Cell[,] cells;
    private int currentRow;

    public Challenge(Func<int, int, Cell> toCell, Action<Grid> fulfillRandoms, int maxStep, int height, int[] starGoals) {
        Grid = new Grid(Core.GameWidth, Core.GameHeight);
        Score = new Score(starGoals);
        Step = 0;
        MaxStep = maxStep;

        // height is the full level height. The copy loop reads rows 0 to Grid.Height-1, so height
        // must be at least Grid.Height.
        cells = new Cell[Grid.Width, height];
        for (int x = 0; x < Grid.Width; x++) {
            for (int y = 0; y < height; y++) {
                cells[x, y] = toCell(x, y);
            }
        }

        for (int x = 0; x < Grid.Width; x++) {
            for (int y = 0; y < Grid.Height; y++) {
                Grid.Cells[x, y] = cells[x, y];
                cells[x, y] = null;
            }
        }
        fulfillRandoms(Grid);
        currentRow = Grid.Height;
    }

    public override TriggerResult Trigger(bool isBonus) {
        TriggerResult res = base.Trigger(isBonus);
        if (res.Kind != TriggerResult.Kinds.None) {
            // With the 8-row board this checks row 4. For example, a 12-row level starts with
            // currentRow at 8 and can fall at most four times.
            while (currentRow < cells.GetLength(1) && !HasGoalInRow(Core.GameHeight / 2)) {
                Fall();
            }
        }
        return res;
    }

    private bool HasGoalInRow(int row) {
        for (int x = 0; x < Grid.Width; x++) {
            var cell = Grid.Cells[x, row];
            if (cell != null && cell.IsGoal()) {
                return true;
            }
        }
        return false;
    }

    private void Fall() {
        // Row 0 drops off and each row y takes row y+1, which leaves the top row free for the next
        // buffered row.
        for (int y = 0; y < Grid.Height - 1; y++) {
            for (int x = 0; x < Grid.Width; x++) {
                Grid.Cells[x, y] = Grid.Cells[x, y + 1];
            }
        }
        int topRow = Grid.Height - 1;
        for (int x = 0; x < Grid.Width; x++) {
            Grid.Cells[x, topRow] = cells[x, currentRow];
            cells[x, currentRow] = null;
        }
        currentRow++;
    }
}
