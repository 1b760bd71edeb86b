/*
 * Tests the debug panel. Its download runs only in the title scene, and a file that holds no asset
 * bundle reports an error. A snapshot of a game in progress loads back into a new game view with
 * the same step, score and cells. Panel builds DebugMethods inactive, fills it, and keeps it
 * across scene loads, because loading a snapshot replaces the game scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugTests : EngineTest
{
    /// <summary>The debug panel, kept across scenes, with the toggle and texts its OnEnable reads.</summary>
    static DebugMethods Panel()
    {
        GameObject go = GameScene.Child(null, "DebugPanel", false);
        Object.DontDestroyOnLoad(go);
        DebugMethods debug = go.AddComponent<DebugMethods>();
        GameScene.Fill(debug);
        go.SetActive(true);
        return debug;
    }

    static string Cells(Game game)
    {
        // Writes each cell as colour, tag and hit point, or "-" for a null cell, so two grids can
        // be compared as one string.
        return string.Join(" ", game.Grid.Cells.Cast<Cell>().Select(c => c == null ? "-" : c.Color + "" + c.Tag + c.HitPoint));
    }

    [Fact]
    public void DownloadStartsInTheTitleSceneOnly()
    {
        MainScene.Boot();
        DebugMethods debug = Panel();
        debug.Download();
        Assert.Contains("Download data: Not in title scene", MainScene.Log.ToString());

        MainScene.Load("Scenes/title");
        debug.Download();
        Assert.Contains("WWW https://assets.example/levels", MainScene.Log.ToString());

        // A download that holds no asset bundle is reported as failed.
        string file = Path.Combine(DataPath, "levels");
        File.WriteAllText(file, "no bundle");
        // The callback receives the error text; two loop steps let the coroutine reach it.
        string error = null;
        debug.StartCoroutine(StaticMethods.DownloadAssetBundle("file://" + file, "levels.assetbundle", e => error = e));
        PlayerLoop.Run(2);
        Assert.Equal("Couldn't download resource", error);
    }

    [Fact]
    public void GameSnapshotThenLoadSnapshotBringsTheGameBack()
    {
        GameScene.Boot();
        GameScene.Play("a002");
        GameView view = GameScene.View;
        GameScene.Close(view.GoalDialog.Dialog);
        // Onto cells (1, 0) and (1, 1).
        GameScene.Drag(GameScene.Sources.Pieces[0], new Vector3(2.12f, 1.43f, 0f));
        // Sixty loop steps let the placement finish before cells and score are read.
        PlayerLoop.Run(60);
        string cells = Cells(view.GetGame());
        int score = view.GetGame().Score.Total;

        DebugMethods debug = Panel();
        debug.GameSnapshot();
        debug.LoadSnapshot();
        // The snapshot comes up as a new view, so the wait is for the view to be replaced and its
        // game to exist.
        Assert.True(PlayerLoop.RunUntil(() => GameScene.View != view && GameScene.View.GetGame() != null, 300));

        Game game = GameScene.View.GetGame();
        Assert.True(GameScene.View.IsResumed);
        // Step 1 is the single drag made before the snapshot.
        Assert.Equal(1, game.Step);
        Assert.Equal(score, game.Score.Total);
        Assert.Equal(cells, Cells(game));
    }
}
