/*
 * Tests a tutorial stage. TutorManager steps allow only the drop or tap they name and show each
 * step's hint in turn, and the win message holds back the win until it is hidden. The tutorial
 * content is registered with SceneManager.SetContent before Play so that the stage picks it up.
 * The test also checks that a012hint, watching a marker outside the grid, raises no exception.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : EngineTest
{
    [Fact]
    public void DropsAndTapsTheTutorialDoesNotAllowAreRefusedAndItsMessageHoldsTheWin()
    {
        TutorManager tutor = null;
        GameObject dropHint = null, tapHint = null, message = null;
        GameScene.Boot();
        // As "Scenes/Tutorials/a001" holds it: drop a piece on (0, 0) and (0, 1), then tap (3, 3).
        SceneManager.SetContent("Scenes/Tutorials/a001", () =>
        {
            GameObject canvas = new GameObject("TutorCanvas");
            GameObject go = GameScene.Child(canvas, "TutorManager", false);
            tutor = go.AddComponent<TutorManager>();
            dropHint = GameScene.Child(go, "DropHint", false);
            tapHint = GameScene.Child(go, "TapHint", false);
            message = GameScene.Child(go, "WinMessage", false);
            tutor.Steps.Add(new TutorManager.Step { X = 0, Y = 1, X2 = 0, Y2 = 0, Hint = dropHint });
            tutor.Steps.Add(new TutorManager.Step { Tap = true, X = 3, Y = 3, Hint = tapHint });
            tutor.WinMessage = message;
            go.SetActive(true);
        });
        GameScene.Play("a001");
        GameView view = GameScene.View;
        Game game = view.GetGame();
        view.GoalDialog.Dialog.Close();
        // Closing the goal dialog takes both calls, the close and the close-complete callback,
        // before any input counts.
        view.GoalDialog.Dialog.OnDialogCloseComplete();
        Assert.True(dropHint.activeSelf);

        // A thunder marker just past the board's edge, where the grid has no cell, stays up while the hint's cells hold blocks.
        StringWriter log = new StringWriter();
        // Console output is captured so the assertion below can check that no exception text was
        // written.
        Console.SetOut(log);
        a012hint hint = GameScene.Child(null, "a012hint", false).AddComponent<a012hint>();
        hint.watchX1 = hint.watchX2 = hint.watchY1 = hint.watchY2 = 3;
        hint.upThunderX = 8;
        hint.upThunderY = 7;
        hint.upToBeDisableThunder = GameScene.Child(hint.gameObject, "Thunder");
        hint.gameObject.SetActive(true);
        PlayerLoop.Run(2);
        Assert.True(hint.upToBeDisableThunder.activeSelf);
        Assert.DoesNotContain("Exception", log.ToString());

        // A tap before the drop, and a drop on (1, 0) and (1, 1).
        GameScene.Tap(3, 3);
        DragControl piece = GameScene.Sources.Pieces[0];
        GameScene.Drag(piece, new Vector3(2.12f, 1.43f, 0f));
        PlayerLoop.Run(60);
        // Both moves were refused: no step was counted, nothing scored, the target cells are still
        // empty and the piece is back at its slot origin.
        Assert.Equal(0, game.Step);
        Assert.Equal(0, game.Score.Total);
        Assert.True(game.Grid.Cells[1, 0].IsEmpty() && game.Grid.Cells[1, 1].IsEmpty());
        Assert.Equal(Vector3.zero, piece.transform.localPosition);

        GameScene.Drag(piece, new Vector3(0.74f, 1.43f, 0f));
        // The allowed drop counts one step and moves the tutorial on to the tap step's hint.
        Assert.Equal(1, game.Step);
        Assert.False(dropHint.activeSelf);
        Assert.True(tapHint.activeSelf);
        PlayerLoop.Run(5);

        // A tap on a cell other than the named one scores nothing.
        GameScene.Tap(2, 2);
        PlayerLoop.Run(60);
        Assert.Equal(0, game.Score.Total);
        GameScene.Tap(3, 3);
        // The allowed tap scores, hides the tap hint and shows the win message within 600 frames.
        Assert.True(PlayerLoop.RunUntil(() => message.activeSelf, 600));
        Assert.False(tapHint.activeSelf);
        Assert.True(game.Score.Total > 0);
        PlayerLoop.Run(60);
        // While the message is up, the win stays pending even after 60 frames; hiding the message
        // lets HasWon become true.
        Assert.False(view.HasWon);
        message.SetActive(false);
        Assert.True(PlayerLoop.RunUntil(() => view.HasWon, 300));
    }
}
