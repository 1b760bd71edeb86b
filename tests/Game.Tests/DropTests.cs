using UnityEngine;
using Xunit;

public class DropTests : EngineTest
{
    [Fact]
    public void ADropOnFilledCellsOrOffTheBoardIsRefusedAndThePieceGoesBack()
    {
        GameScene.Boot();
        GameScene.Play("a001");
        Game game = GameScene.View.GetGame();
        DragControl piece = GameScene.Sources.Pieces[0];
        Vector3 home = piece.transform.localPosition;

        // On the filled middle of the board, more than half a cell off its edge, and past its corner.
        foreach (Vector3 to in new[] { GameScene.Between(3, 3, 3, 4), GameScene.Between(0, 3, 0, 4) - new Vector3(1.5f, 0f, 0f), new Vector3(13f, 13f, 0f) })
        {
            GameScene.Drag(piece, to);
            Assert.Equal(home, piece.transform.localPosition);
            Assert.True(piece.gameObject.activeSelf);
        }
        Assert.Equal(0, game.Step);
        Assert.True(game.Grid.Cells[0, 3].IsEmpty());

        // Less than half a cell off the edge lands on the edge column.
        GameScene.Drag(piece, GameScene.Between(0, 3, 0, 4) - new Vector3(1.04f, 0f, 0f));
        Assert.Equal(1, game.Step);
        Assert.False(game.Grid.Cells[0, 3].IsEmpty() || game.Grid.Cells[0, 4].IsEmpty());
    }
}
