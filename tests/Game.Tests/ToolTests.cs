/*
 * Tests the hammer and shuffle tools. A tool's count is its PlayerData value plus any free uses a
 * tutorial grants, and a tool is spent only when it takes effect. The hammer refuses some cells
 * and the last Sun or Moon. GameScene.Lay sets the board, then SetInUseTool and Tap drive the tool
 * as a player would.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class ToolTests : EngineTest
{
    [Fact]
    public void TheHammerHitsACellAndIsSpentButSparesTheLastSunOrMoon()
    {
        Base game = GameScene.Boot();
        game.PlayerData.SetInt("Hammer", 2);
        GameScene.Play("a002");
        GameView view = GameScene.View;
        Grid grid = view.GetGame().Grid;
        GameScene.Close(view.GoalDialog.Dialog);
        // A group, a frozen cell, the one Sun and the one Moon.
        GameScene.Lay("", "RRR.2h.s", "", "", "g");
        view.GameTool.SetInUseTool("Hammer");

        // None of these refused taps spends a hammer: one off the board, one on a cell the hammer
        // may not hit, and one on the last Sun or Moon, which keeps its 1 hit point.
        GameScene.Tap(-1, 1);
        GameScene.Tap(1, 1);
        Assert.Equal("hammer_not", view.HammerForbiddenTipText.LangKey);
        GameScene.Tap(5, 1);
        Assert.Equal("hammer_last_sun_moon", view.HammerForbiddenTipText.LangKey);
        Assert.Equal(1, grid.Cells[5, 1].HitPoint);
        Assert.Equal(2, GameTool.GetToolNumber(GameToolType.Hammer));

        // An allowed hit leaves the cell at 1 hit point and spends one hammer, both in the tool
        // count and in PlayerData.
        GameScene.Tap(4, 1);
        Assert.Equal(1, grid.Cells[4, 1].HitPoint);
        Assert.Equal(1, GameTool.GetToolNumber(GameToolType.Hammer));
        Assert.Equal(1, game.PlayerData.GetInt("Hammer"));
    }

    static bool DealsBombs()
    {
        // True if any dealt piece carries a bomb tag; a redeal replaces the bomb-tagged pieces
        // that the boost added.
        return GameScene.Sources.GetSources().Any(s => s.Cells.Any(c => c.Tag == Cell.Tags.Bomb));
    }

    [Fact]
    public void AShuffleDealsTheSlotsAnewAndIsSpent()
    {
        Base game = GameScene.Boot();
        game.PlayerData.SetInt("Shuffle", 1);
        GameScene.Play("a002");
        GameView view = GameScene.View;
        // A bomb on every piece, as the Bomb boost gives; a002 deals none of its own.
        view.SourceSetup.OnTagBoost(Cell.Tags.Bomb);
        // Selecting the shuffle redeals the pieces without bombs, spends the only shuffle and
        // clears the tool in use.
        view.GameTool.SetInUseTool("Shuffle");
        Assert.False(DealsBombs());
        Assert.Equal(0, game.PlayerData.GetInt("Shuffle"));
        Assert.Equal(GameToolType.None, view.GameTool.InUseTool);

        // None left: the tool is not taken up.
        view.SourceSetup.OnTagBoost(Cell.Tags.Bomb);
        view.GameTool.SetInUseTool("Shuffle");
        Assert.True(DealsBombs());

        // The shuffle boost gives one shuffle of its own.
        view.BoostShuffle();
        // BoostShuffle supplies a single ShuffleBoost use, and the redeal spends it.
        view.GameTool.SetInUseTool("ShuffleBoost");
        Assert.False(DealsBombs());
        Assert.Equal(0, GameTool.GetToolNumber(GameToolType.ShuffleBoost));
    }

    [Fact]
    public void ToolCountsAddTheTutorialsFreeUsesWhichTheFirstUseSpends()
    {
        Base game = GameScene.Boot();
        game.PlayerData.SetInt("Hammer", 2);
        // The a002 tutorial grants 3 free uses of each tool, so the hammer shows 2 + 3 = 5 and the
        // shuffle shows 0 + 3 = 3.
        SceneManager.SetContent("Scenes/Tutorials/a002", () => GameScene.Child(null, "TutorManager").AddComponent<TutorManager>().ToolCount = 3);
        GameScene.Play("a002");
        GameView view = GameScene.View;
        Assert.Equal(5, GameTool.GetToolNumber(GameToolType.Hammer));
        Assert.Equal(3, GameTool.GetToolNumber(GameToolType.Shuffle));

        GameScene.Close(view.GoalDialog.Dialog);
        GameScene.Lay("", ".R", "", "", "g");
        view.GameTool.SetInUseTool("Hammer");
        GameScene.Tap(1, 1);
        // The first hammer use removes every free use of both tools: the hammer drops from 5 to
        // its own 2 and the shuffle from 3 to 0.
        Assert.Equal(2, GameTool.GetToolNumber(GameToolType.Hammer));
        Assert.Equal(0, GameTool.GetToolNumber(GameToolType.Shuffle));
    }
}
