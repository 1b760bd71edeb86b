/*
 * Checks that a game paused mid-stage is saved and then restored by the next launch. It also
 * checks that a free stage, a game that is left or resumed, and an unreadable snapshot file leave
 * no record behind. Each test boots the scene, plays stages through the GameScene helpers and
 * advances frames with PlayerLoop.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResumeTests : EngineTest
{
    static string Snapshot
    {
        get { return Path.Combine(Application.persistentDataPath, "game.snapshot"); }
    }

    /// <summary>
    /// Joins every grid cell in order, as "-" when empty or as colour, tag and hit points, so that
    /// two boards compare as a single string.
    /// </summary>
    static string Cells(GameView view)
    {
        return string.Join(" ", view.GetGame().Grid.Cells.Cast<Cell>().Select(c => c == null ? "-" : c.Color + "" + c.Tag + c.HitPoint));
    }

    static void CloseGoalDialog()
    {
        GameScene.View.GoalDialog.Dialog.Close();
        GameScene.View.GoalDialog.Dialog.OnDialogCloseComplete();
    }

    /// <summary>The app is closed in the background and launched again; the game scene opens as the installer opens it.</summary>
    static void Relaunch()
    {
        PlayerLoop.Reset();
        GameScene.Boot();
        GameScene.Play("a001", () => GameScene.View.GetGame() != null);
    }

    [Fact]
    public void AGameSavedOnPauseIsRestoredByTheNextGameViewAndThenDeleted()
    {
        GameScene.Boot();
        GameScene.Play("a002");
        CloseGoalDialog();
        // Onto cells (1, 0) and (1, 1).
        GameScene.Drag(GameScene.Sources.Pieces[0], new Vector3(2.12f, 1.43f, 0f));
        Assert.Equal(1, GameScene.View.GetGame().Step);
        PlayerLoop.Run(60);
        string cells = Cells(GameScene.View);
        string dealt = string.Join(" ", GameScene.Sources.GetSources().Select(s => s.Vertical + ":" + s.Cells[0].Color + s.Cells[1].Color));

        // Pausing writes the record, and HasRecord confirms it exists before the restart.
        PlayerLoop.Pause(true);
        Assert.True(GameKeeper.HasRecord());
        Relaunch();

        GameView view = GameScene.View;
        Assert.True(view.IsResumed);
        // Relaunch asked for a001, so the saved stage a002 is used instead of the requested one.
        Assert.Equal("a002", view.GetStageName());
        // Resuming uses up the snapshot: the record is gone once the view has loaded it.
        Assert.False(GameKeeper.HasRecord());
        // Blocks come back over several frames, so this waits up to 300 frames for the cell that
        // was dropped on.
        Assert.True(PlayerLoop.RunUntil(() => view.GameBlocks[1, 1].gameObject.activeSelf, 300));
        Assert.Equal(1, view.GetGame().Step);
        Assert.Equal("19", view.StepText.text);
        Assert.Equal(cells, Cells(view));
        Assert.Equal(dealt, string.Join(" ", GameScene.Sources.GetSources().Select(s => s.Vertical + ":" + s.Cells[0].Color + s.Cells[1].Color)));
        // A resumed game does not open the goal dialog again.
        Assert.False(view.GoalDialog.Dialog.ScreenBeh.IsLaunch);
    }

    [Fact]
    public void AFreeStageIsNotSavedAGameComeBackToOrLeftDropsItsSnapshotAndACorruptOneIsIgnored()
    {
        GameScene.Boot();
        GameScene.Play("a001");
        PlayerLoop.Pause(true);
        Assert.False(GameKeeper.HasRecord());

        GameScene.Play("a002");
        PlayerLoop.Pause(true);
        // Unpausing drops the snapshot that the pause had just written.
        PlayerLoop.Pause(false);
        Assert.False(GameKeeper.HasRecord());
        PlayerLoop.Pause(true);
        // Playing another stage while paused also drops it, and the new stage starts fresh.
        GameScene.Play("a003");
        Assert.False(GameScene.View.IsResumed);
        Assert.False(GameKeeper.HasRecord());

        // These bytes overwrite the snapshot file, and the relaunch has to ignore them.
        File.WriteAllBytes(Snapshot, new byte[] { 0, 1, 0, 0, 0, 255, 255, 255, 255, 1, 0, 0, 0, 7 });
        Relaunch();
        Assert.True(PlayerLoop.RunUntil(() => GameScene.View.GoalDialog.Dialog.ScreenBeh.IsLaunch, 300));
        Assert.False(GameScene.View.IsResumed);
        Assert.False(GameKeeper.HasRecord());
    }
}
