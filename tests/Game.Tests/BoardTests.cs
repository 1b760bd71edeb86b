/*
 * Tests the board rules of Game without any engine objects. Each test draws a board as rows of
 * characters, builds it with NewGame, and lets it run through Trigger, often until it settles. It
 * then checks cleared cells, hit points, the powers that large groups leave, and score, stars, win
 * and loss. Grouping must exist before a trigger: Settle and most tests call Grid.Compute first,
 * while the first test relies on PlaceCell having grouped the cells.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class BoardTests
{
    // One character a cell, rows[y][x]: '.' empty, R B G Y plain, H halo, O ring, N nexus, 'b'/'c' a red bomb/cross,
    // 'g' a red goal, 'h' holy, 's' shadow, digits a red cell with that many hit points, ' ' off the board.
    internal static Cell ToCell(char c)
    {
        switch (c)
        {
            case ' ': return null;
            // An empty square is a red cell with 0 hit points, which is why the first test can
            // check IsEmpty on a square that held a cleared cell.
            case '.': return new Cell(Cell.Colors.Red, Cell.Tags.None, 0);
            case 'R': return new Cell(Cell.Colors.Red, Cell.Tags.None, 1);
            case 'B': return new Cell(Cell.Colors.Blue, Cell.Tags.None, 1);
            case 'G': return new Cell(Cell.Colors.Green, Cell.Tags.None, 1);
            case 'Y': return new Cell(Cell.Colors.Yellow, Cell.Tags.None, 1);
            case 'H': return new Cell(Cell.Colors.Halo, Cell.Tags.None, 1);
            case 'O': return new Cell(Cell.Colors.Ring, Cell.Tags.None, 1);
            case 'N': return new Cell(Cell.Colors.Nexus, Cell.Tags.None, 1);
            case 'b': return new Cell(Cell.Colors.Red, Cell.Tags.Bomb, 1);
            case 'c': return new Cell(Cell.Colors.Red, Cell.Tags.Cross, 1);
            case 'g': return new Cell(Cell.Colors.Red, Cell.Tags.Goal, 1);
            case 'h': return new Cell(Cell.Colors.Blue, Cell.Tags.Holy, 1);
            case 's': return new Cell(Cell.Colors.Blue, Cell.Tags.Shadow, 1);
            // A digit gives a red cell with that many hit points, e.g. '3' gives 3.
            default: return new Cell(Cell.Colors.Red, Cell.Tags.None, (byte)(c - '0'));
        }
    }

    internal static Game NewGame(int maxStep, params string[] rows)
    {
        // Squares past the given rows, or past the end of a row, read as '.', so "" is an empty
        // row and the board size is Game's own. The step limit is maxStep. The goals {0, 3, 8,
        // 100} make stars count the goals after 0 that the total reaches: 3 gives 1 star, 8 gives
        // 2 and 108 gives 3.
        return new Game((x, y) => ToCell(y < rows.Length && x < rows[y].Length ? rows[y][x] : '.'), g => { }, maxStep, new[] { 0, 3, 8, 100 });
    }

    static TriggerResult[] Settle(Game game)
    {
        List<TriggerResult> results = new List<TriggerResult>();
        game.Grid.Compute();
        // Triggers until a step gives Kind None, keeping each step. So results[0] is the first
        // group cleared, and later entries are the powers and groups it sets off, in order.
        for (TriggerResult r = game.Trigger(false); r.Kind != TriggerResult.Kinds.None; r = game.Trigger(false))
            results.Add(r);
        return results.ToArray();
    }

    static int Hp(Game game, int x, int y)
    {
        // Cells is indexed [x, y], the same way round as rows[y][x].
        return game.Grid.Cells[x, y].HitPoint;
    }

    [Fact]
    public void PlacedPairMakingARunOfThreeIsClearedAndScored()
    {
        Game game = NewGame(10, "..R");
        // The pair at (0,0) and (1,0) meets the R at (2,0), making three reds in a row. The next
        // assert passes with no Compute call, so PlaceCell already groups the cells.
        game.Grid.PlaceCell(0, 0, ToCell('R'), 1, 0, ToCell('R'));
        Assert.True(game.Grid.IsInSameGroup(0, 0, 2, 0));

        TriggerResult result = game.Trigger(false);

        Assert.Equal(TriggerResult.Kinds.Group, result.Kind);
        Assert.Equal(3, result.Hits.Count);
        Assert.Equal(3, game.Score.Total);
        Assert.Equal(1, game.Score.Star);
        Assert.True(game.Grid.Cells[1, 0].IsEmpty());
        // A trigger that finds nothing to clear also resets the combo to 0.
        Assert.Equal(TriggerResult.Kinds.None, game.Trigger(false).Kind);
        Assert.Equal(0, game.Score.Combo);
    }

    [Fact]
    public void GroupSizesLeaveBombCrossAndNexus()
    {
        // The five-red row leaves its bomb on the middle cell, (2,0).
        Game bomb = NewGame(10, "RRRRR");
        Settle(bomb);
        Assert.Equal(Cell.Tags.Bomb, bomb.Grid.Cells[2, 0].Tag);

        Game cross = NewGame(10, "RRRRRRR");
        cross.Grid.Compute();
        cross.Trigger(false);
        Assert.Equal(1, cross.GetTagCount(Cell.Tags.Cross));

        // Eight reds plus three more below give one group of 11, which leaves a single nexus cell.
        Game nexus = NewGame(10, "RRRRRRRR", "RRR");
        nexus.Grid.Compute();
        nexus.Trigger(false);
        Assert.Single(nexus.Grid.Cells.Cast<Cell>(), c => c.IsNexus());

        Game raised = NewGame(10, "RRRRR");
        // With the first threshold raised to 6, the same group of 5 no longer leaves a bomb.
        raised.Grid.SetPowerThresholds(6, 8, 10);
        raised.Grid.Compute();
        raised.Trigger(false);
        Assert.Equal(0, raised.GetTagCount(Cell.Tags.Bomb));
    }

    [Fact]
    public void BombHitsItsSquare()
    {
        // The bomb at (1,0) reaches the three cells under it, x 0 to 2. The yellow at (3,1) is two
        // columns away and keeps its 1 hit point.
        Game game = NewGame(10, "RbR", "GBGY");
        TriggerResult[] results = Settle(game);
        Assert.Equal(TriggerResult.Kinds.Bomb, results[1].Kind);
        Assert.Equal(0, Hp(game, 0, 1) + Hp(game, 1, 1) + Hp(game, 2, 1));
        Assert.Equal(1, Hp(game, 3, 1));
    }

    [Fact]
    public void CrossHitsItsRowAndColumn()
    {
        // The cross at (1,0) clears (5,0) in its row and (1,5) in its column. The yellow at (5,7)
        // shares neither, so it stays.
        Game game = NewGame(10, "RcR..G", "", "", "", "", ".B", "", ".....Y");
        TriggerResult[] results = Settle(game);
        Assert.Equal(TriggerResult.Kinds.Cross, results[1].Kind);
        Assert.Equal(0, Hp(game, 5, 0) + Hp(game, 1, 5));
        Assert.Equal(1, Hp(game, 5, 7));
    }

    [Fact]
    public void NexusHitsTheColourItLinesUpWith()
    {
        // The nexus in the red row fires with Red only. It clears the red at (5,4) and leaves the
        // blue at (6,5).
        Game game = NewGame(10, "RNR", "", "", "", ".....R", "......B");
        TriggerResult[] results = Settle(game);
        Assert.Equal(TriggerResult.Kinds.Nexus, results[1].Kind);
        Assert.Equal(new[] { Cell.Colors.Red }, ((NexusPower)results[1].Power).Colors);
        Assert.Equal(0, Hp(game, 5, 4));
        Assert.Equal(1, Hp(game, 6, 5));
    }

    [Fact]
    public void NexusSetOffByABombTakesTheBombsColour()
    {
        // The steps run group, bomb, then nexus. The bomb hits the nexus under it at (1,1), which
        // fires with the bomb's red and spares the green at (3,5).
        Game game = NewGame(10, "RbR", ".N", "", "", "", "...GBY");
        TriggerResult[] results = Settle(game);
        Assert.Equal(TriggerResult.Kinds.Nexus, results[2].Kind);
        Assert.Equal(new[] { Cell.Colors.Red }, ((NexusPower)results[2].Power).Colors);
        Assert.Equal(1, Hp(game, 3, 5));
    }

    [Fact]
    public void SuperNexusHitsTheWholeBoardOncePerMergedNexus()
    {
        // Three touching nexus cells merge into one power with null Colors. There are only two
        // steps, yet the 3-point cell at (2,7) ends at 0, so it took one hit for each merged
        // nexus.
        Game game = NewGame(10, "NNN", "", "", "", "", "", "", "..3..B");
        TriggerResult[] results = Settle(game);
        Assert.Null(((NexusPower)results[1].Power).Colors);
        Assert.Equal(2, results.Length);
        Assert.Equal(0, Hp(game, 2, 7));
        Assert.Equal(0, Hp(game, 5, 7));
    }

    [Fact]
    public void ComboRaisesEachStepAndStarsFollowTheGoals()
    {
        Game game = NewGame(10, "RRR", "", "BBBB");
        TriggerResult[] results = Settle(game);
        Assert.Equal(3, results[0].Score);
        Assert.Equal(2, results[1].ComboNo);
        // 4 cells give 4 x 1.1, the second step of the combo x 1.2, truncated: 5.
        Assert.Equal(5, results[1].Score);
        // 3 from the reds plus 5 from the blues gives 8, which reaches the goal 8: 2 stars.
        Assert.Equal(8, game.Score.Total);
        Assert.Equal(2, game.Score.Star);

        game.Score.Finalize(game.Grid.Cells, 4);
        // Finalize adds 100 here, which passes the last goal of 100 and gives the third star.
        Assert.Equal(108, game.Score.Total);
        Assert.Equal(3, game.Score.Star);
    }

    [Fact]
    public void AGroupOfFiveNoCellOfWhichTheHitClearsLeavesNoPower()
    {
        // Each cell has 2 hit points, so the group of five hits all five once and clears none. A
        // group that clears nothing leaves no bomb, and the middle cell keeps 1 point.
        Game game = NewGame(10, "22222");
        game.Grid.Compute();
        Assert.Equal(5, game.Trigger(false).Hits.Count);
        Assert.Equal(0, game.GetTagCount(Cell.Tags.Bomb));
        Assert.Equal(1, Hp(game, 2, 0));
    }

    [Fact]
    public void HaloTakesThePairsColourAndRingJoinsFourColours()
    {
        Game halo = NewGame(10, "RRH");
        halo.Grid.Compute();
        Assert.Equal(Cell.Colors.Red, halo.Grid.Cells[2, 0].Color);
        Assert.True(halo.Grid.IsInSameGroup(0, 0, 2, 0));

        // The ring at (1,2) groups with the red above, the blue left, the green right and the
        // yellow below. That makes 5 hits, but a group joined across colours this way leaves no
        // bomb.
        Game ring = NewGame(10, "", ".R", "BOG", ".Y");
        ring.Grid.Compute();
        Assert.True(ring.Grid.IsInSameGroup(1, 2, 1, 1));
        Assert.True(ring.Grid.IsInSameGroup(1, 2, 2, 2));
        Assert.Equal(5, ring.Trigger(false).Hits.Count);
        Assert.Equal(0, ring.GetTagCount(Cell.Tags.Bomb));
    }

    [Fact]
    public void WonWhenNoGoalIsLeft()
    {
        // The goal cell sits in a red run, so clearing the run removes the last goal.
        Game game = NewGame(10, "RgR");
        Assert.False(game.CheckWin());
        Settle(game);
        Assert.True(game.CheckWin());
    }

    [Fact]
    public void LostWhenJammedUnbalancedOrOutOfSteps()
    {
        bool jammed, unbalanced;
        // An 8x8 checkerboard with one empty corner has no run to make and counts as lost.
        Game full = NewGame(10, "RGRGRGRG", "GRGRGRGR", "RGRGRGRG", "GRGRGRGR", "RGRGRGRG", "GRGRGRGR", "RGRGRGRG", "GRGRGRG.");
        Assert.True(full.CheckLoss(true, true, out jammed, out unbalanced));

        Game open = NewGame(10, "RG");
        Assert.False(open.CheckLoss(true, true, out jammed, out unbalanced));
        // The same open board counts as lost when both flags are false.
        Assert.True(open.CheckLoss(false, false, out jammed, out unbalanced));

        Game holyOnly = NewGame(10, "h");
        // A lone holy cell counts as lost; adding a shadow cell next to it does not.
        Assert.True(holyOnly.CheckLoss(true, true, out jammed, out unbalanced));
        Assert.False(NewGame(10, "hs").CheckLoss(true, true, out jammed, out unbalanced));

        // Reaching maxStep, 10, counts as lost even on the open board.
        open.Step = 10;
        Assert.True(open.CheckLoss(true, true, out jammed, out unbalanced));
    }

    [Fact]
    public void PreCheckLossLeavesTheLiveGridAsItWas()
    {
        Game game = NewGame(10, "RRR");
        game.Grid.Compute();
        // The loss check here works on a copy, so the live run of three is neither hit nor
        // ungrouped.
        Assert.False(game.PreCheckLoss(true, true));
        Assert.Equal(1, Hp(game, 1, 0));
        Assert.True(game.Grid.IsInGroup(1, 0));
    }
}
