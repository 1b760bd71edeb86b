/*
 * Drives the game scene's boosts through the test engine. A stage's boost rates decide which kinds
 * the boost panel offers, and the picked boost is applied at the start. Each boost kind changes
 * either the dealt pieces, the board's hit points or a tool count. The panel tests overwrite the
 * "boost_rate" entry of stage s003 in the shared Stages table and re-read the table in finally, so
 * later tests see the configured rates again. The helpers read the dealt sources, copy hit points
 * into an [x, y] array, and apply a boost straight to the current view without the panel.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BoostTests : EngineTest
{
    /// <summary>
    /// Read again after each boost so the result can be set against an earlier read of the same
    /// slots.
    /// </summary>
    static SourceSetup.Source[] Dealt()
    {
        return GameScene.Sources.GetSources();
    }

    /// <summary>
    /// Copies each cell's HitPoint into a new 8 by 8 array at [x, y], so two snapshots taken around
    /// a boost can be compared cell by cell.
    /// </summary>
    static int[,] HitPoints(Game game)
    {
        int[,] hp = new int[8, 8];
        game.Grid.ForCell((c, x, y) => hp[x, y] = c.HitPoint);
        return hp;
    }

    /// <summary>
    /// Bypasses the boost dialog and its rates, so one kind's effect on the running game can be
    /// checked alone.
    /// </summary>
    static void Apply(Boost.Kinds kind)
    {
        new Boost(kind).Apply(GameScene.View);
    }

    [Fact]
    public void TheBoostPickedFromTheStagesRatesIsAppliedAtTheStartAndATutorialBoostIsSpentFirst()
    {
        GameScene.Boot();
        // The tutorial scene gets a TutorManager holding one boost; the object is inactive while
        // the component is added, so BoostCount is already 1 when the component first becomes
        // active.
        SceneManager.SetContent("Scenes/Tutorials/s003", () =>
        {
            GameObject go = new GameObject("TutorManager");
            go.SetActive(false);
            go.AddComponent<TutorManager>().BoostCount = 1;
            go.SetActive(true);
        });
        // Deflection, Extend and Shuffle only.
        Stages.Dict["s003"]["boost_rate"] = "0/0/0/0/2/0/0/1/3";
        try
        {
            // The condition passed to Play is the boost dialog having launched, so the panel is
            // ready before it is read.
            GameScene.Play("s003", () => GameScene.BoostDialog.ScreenBeh.IsLaunch);
            BoostPanel panel = GameScene.Boosts;
            GameView view = GameScene.View;
            // The tutorial's boost is shown when no boost is stored.
            PlayerLoop.Run(2);
            // With no boost stored for the player, the count label shows the tutorial's single
            // boost and the use button is active.
            Assert.Equal("1", panel.transform.Find("boostNumText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(panel.transform.Find("useBoostButton").gameObject.activeSelf);
            panel.UseRandomBoost();
            // The random fill completes over several loop steps, so the test waits for the third
            // selected icon to get a sprite, with a limit of 300.
            Assert.True(PlayerLoop.RunUntil(() => panel.SelectedBoostIcons[2].sprite != null, 300));
            // Maps each offered icon back to its index in BoostSprites and sorts them; the nonzero
            // weights in "0/0/0/0/2/0/0/1/3" sit at positions 4, 7 and 8, which are exactly the
            // indices expected.
            int[] shown = panel.BoostIcons.Select(i => Array.IndexOf(panel.BoostSprites, i.sprite)).OrderBy(k => k).ToArray();
            Assert.Equal(new[] { 4, 7, 8 }, shown);

            // Finds the slot whose icon shows the Extend sprite, wherever the random fill put it,
            // and selects it.
            panel.BoostToggles[Array.FindIndex(panel.BoostIcons, i => i.sprite == panel.BoostSprites[(int)Boost.Kinds.Extend])].isOn = true;
            panel.UseBoost();
            // The goal dialog launching means the stage has started after the boost dialog closed.
            Assert.True(PlayerLoop.RunUntil(() => view.GoalDialog.Dialog.ScreenBeh.IsLaunch, 600));
            Assert.Equal(Boost.Kinds.Extend, view.GetBoost().Kind);
            Assert.True(view.BoostHasApplied);
            Assert.Equal(25, view.GetGame().MaxStep);
            // The tutorial's count drops to 0 while the stored Boost count stays 0, so the
            // tutorial boost is the one spent.
            Assert.Equal(0, TutorManager.Instance.BoostCount);
            Assert.Equal(0, Base.Instance.PlayerData.GetInt("Boost", 0));
        }
        finally
        {
            Stages.Read(Base.Instance.Settings.StageList, Base.Instance.Settings.MaxStage);
        }
    }

    [Fact]
    public void ARateOfOneKindFillsOneSlotAndLeavesTheOthersUnpickable()
    {
        GameScene.Boot();
        // Only position 7, Extend, has a weight, so one kind can be picked and only one slot can
        // be filled.
        Stages.Dict["s003"]["boost_rate"] = "0/0/0/0/0/0/0/1/0";
        try
        {
            GameScene.Play("s003", () => GameScene.BoostDialog.ScreenBeh.IsLaunch);
            BoostPanel panel = GameScene.Boosts;
            panel.UseRandomBoost();
            // The two other toggles become non-interactable once the fill is done, which is what
            // the test waits for.
            Assert.True(PlayerLoop.RunUntil(() => !panel.BoostToggles[1].interactable && !panel.BoostToggles[2].interactable, 300));
            Assert.Same(panel.BoostSprites[(int)Boost.Kinds.Extend], panel.BoostIcons[0].sprite);
            Assert.True(panel.BoostToggles[0].interactable);
        }
        finally
        {
            Stages.Read(Base.Instance.Settings.StageList, Base.Instance.Settings.MaxStage);
        }
    }

    [Fact]
    public void DeflectionRayBombCrossAndNexusChangeThePiecesOfTheOpenSlots()
    {
        GameScene.Boot();
        // "V/H/V", slot 2 off, a Halo now and then.
        GameScene.Play("a003");
        SourceSetup.Source[] before = Dealt();

        // Deflection flips the orientation of each open slot: from V/H/V the first two become
        // horizontal and vertical, while the off slot 2 keeps its vertical flag; the second
        // piece's first block then sits at local x 0.
        Apply(Boost.Kinds.Deflection);
        SourceSetup.Source[] after = Dealt();
        Assert.Equal(new[] { false, true, true }, after.Select(s => s.Vertical));
        Assert.Equal(0f, GameScene.Sources.Pieces[1].Blocks[0].transform.localPosition.x);

        // Ray gives both cells of each open piece one colour, keeping the first cell's colour when
        // it already was one.
        Apply(Boost.Kinds.Ray);
        after = Dealt();
        for (int k = 0; k < 2; k++)
        {
            Cell[] cells = after[k].Cells;
            Assert.Equal(cells[0].Color, cells[1].Color);
            Assert.True(cells[0].IsColor());
            if (before[k].Cells[0].IsColor())
                Assert.Equal(before[k].Cells[0].Color, cells[0].Color);
        }

        // After Bomb and then Cross, each open piece has a Bomb on its first cell and a Cross on
        // its second, so the second boost doesn't overwrite the first.
        Apply(Boost.Kinds.Bomb);
        Apply(Boost.Kinds.Cross);
        Assert.All(Dealt().Take(2), s => Assert.Equal(new[] { Cell.Tags.Bomb, Cell.Tags.Cross }, s.Cells.Select(c => c.Tag)));

        // Nexus turns each open piece's first cell into a Nexus cell with no tag, keeps the Cross
        // on the second, and the off slot 2 still has no cells.
        Apply(Boost.Kinds.Nexus);
        after = Dealt();
        Assert.All(after.Take(2), s => Assert.True(s.Cells[0].Color == Cell.Colors.Nexus && s.Cells[0].Tag == Cell.Tags.None && s.Cells[1].Tag == Cell.Tags.Cross));
        Assert.Null(after[2].Cells);
    }

    [Fact]
    public void ScatterHitsOneCellVanishASquareShuffleGivesTheShuffleTool()
    {
        GameScene.Boot();
        GameScene.Play("a003");
        GameView view = GameScene.View;
        Game game = view.GetGame();

        int[,] before = HitPoints(game);
        Apply(Boost.Kinds.Scatter);
        int[,] after = HitPoints(game);
        // Index n stands for cell x = n % 8, y = n / 8; for example n = 19 is cell (3, 2).
        var hit = Enumerable.Range(0, 64).Where(n => after[n % 8, n / 8] != before[n % 8, n / 8]).ToArray();
        Assert.Single(hit);
        Assert.Equal(before[hit[0] % 8, hit[0] / 8] - 1, after[hit[0] % 8, hit[0] / 8]);
        // The model changes at once, but the block's removal and the strike effect finish on later
        // loop steps, so the view is waited on separately.
        Assert.True(PlayerLoop.RunUntil(() => view.GameBlocks[hit[0] % 8, hit[0] / 8].IsEmpty() && !view.BoostStrikeEffect.gameObject.activeSelf, 300));

        before = after;
        Apply(Boost.Kinds.Vanish);
        after = HitPoints(game);
        hit = Enumerable.Range(0, 64).Where(n => after[n % 8, n / 8] != before[n % 8, n / 8]).ToArray();
        // The smallest x and y among the changed cells give the top-left corner of the 2 by 2
        // square Vanish struck; each of its cells drops by one, not below zero.
        int x = hit.Min(n => n % 8), y = hit.Min(n => n / 8);
        for (int i = x; i < x + 2; i++)
            for (int j = y; j < y + 2; j++)
                Assert.Equal(Math.Max(before[i, j] - 1, 0), after[i, j]);
        // The total falls by the count of changed cells, so each changed cell lost one point; a
        // square with one cell already at zero lowers the total by 3.
        Assert.Equal(before.Cast<int>().Sum() - hit.Length, after.Cast<int>().Sum());

        // Shuffle adds one ShuffleBoost tool instead of changing the board.
        int shuffles = GameTool.GetToolNumber(GameToolType.ShuffleBoost);
        Apply(Boost.Kinds.Shuffle);
        Assert.Equal(shuffles + 1, GameTool.GetToolNumber(GameToolType.ShuffleBoost));
    }

    [Fact]
    public void TheFreeBoostVideoWaitsForItsCooldown()
    {
        GameScene.Boot();
        Stages.Dict["s003"]["boost_rate"] = "1/1/1/0/0/0/0/0/0";
        try
        {
            GameScene.Play("s003", () => GameScene.BoostDialog.ScreenBeh.IsLaunch);
            Assert.True(GameScene.FreeVideo.interactable);
            // Watching the video stores one boost and saves the next free time about
            // FreeBoostCoolDown seconds ahead; the 5-second lower margin allows for time passing
            // during the test.
            GameScene.Boosts.ShowVideo();
            Assert.Equal(1, Base.Instance.PlayerData.GetInt("Boost", 0));
            Assert.InRange(HeartManager.LeftSecFromTimestamp(Base.Instance.PlayerData.GetString(BoostPanel.NextFreeBoostTimeKey, "")), PublisherValues.FreeBoostCoolDown - 5, PublisherValues.FreeBoostCoolDown);

            // The next stage offers it again only once the stored time has passed; it is played without a boost.
            GameScene.Play("s003", () => GameScene.BoostDialog.ScreenBeh.IsLaunch);
            // While the cooldown runs, the video button stays visible but can't be pressed.
            Assert.False(GameScene.FreeVideo.interactable);
            Assert.True(GameScene.FreeVideo.gameObject.activeSelf);
            GameScene.Boosts.PlayWithoutBoost();
            // Called directly so the dialog finishes closing and the stage starts within the wait
            // below.
            GameScene.BoostDialog.OnDialogCloseComplete();
            Assert.True(PlayerLoop.RunUntil(() => GameScene.View.GoalDialog.Dialog.ScreenBeh.IsLaunch, 300));
            Assert.Null(GameScene.View.GetBoost());

            // A stored time one second in the past ends the cooldown; the next boost dialog then
            // enables the button and clears the key.
            Base.Instance.PlayerData.SetString(BoostPanel.NextFreeBoostTimeKey, HeartManager.LeftSecTimestamp(-1f));
            GameScene.Play("s003", () => GameScene.BoostDialog.ScreenBeh.IsLaunch);
            Assert.True(GameScene.FreeVideo.interactable);
            Assert.Equal("", Base.Instance.PlayerData.GetString(BoostPanel.NextFreeBoostTimeKey, ""));
        }
        finally
        {
            Stages.Read(Base.Instance.Settings.StageList, Base.Instance.Settings.MaxStage);
        }
    }
}
