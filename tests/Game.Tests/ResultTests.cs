using Soomla.Store;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ResultTests : EngineTest
{
    /// <summary>Plays the last step on a board of one goal, where it makes no group, and waits for the offer.</summary>
    static void PlayTheLastStep()
    {
        GameView view = GameScene.View;
        GameScene.Lay("", "...g");
        view.GetGame().Step = view.GetGame().MaxStep - 1;
        GameScene.Drag(GameScene.Sources.Pieces[0], GameScene.Between(0, 3, 0, 4));
        Assert.True(PlayerLoop.RunUntil(() => view.AddMovesDialog.ScreenBeh.IsLaunch, 300));
        Assert.Equal("addmoves_continue", view.AddMovesTitle.LangKey);
    }

    static bool Lost()
    {
        PlayerLoop.Run(120);
        return GameScene.View.ResultUI.transform.Find("losePanel").gameObject.activeSelf;
    }

    [Fact]
    public void ALossOffersMovesByVideoOnceAStageOrFromTheStore()
    {
        Base game = GameScene.Boot();
        GameScene.Play("a002");
        GameView view = GameScene.View;
        GameScene.Close(view.GoalDialog.Dialog);

        // Five moves for a video, once a stage.
        PlayTheLastStep();
        Assert.True(view.FreeMovesUI.activeSelf);
        view.ShowVideo();
        Assert.Equal(5, view.GetStepLeft());
        GameScene.Close(view.AddMovesDialog);
        Assert.False(Lost());

        PlayTheLastStep();
        Assert.False(view.FreeMovesUI.activeSelf);
        // The continue pack gives five moves and a shuffle once it is paid.
        AddMovesUI addMoves = view.AddMovesDialog.GetComponent<AddMovesUI>();
        addMoves.OnBuyClick();
        PlayerLoop.Run(5);
        Assert.Equal(0, view.GetStepLeft());
        SoomlaStore.PayNextPurchaseForTests();
        addMoves.OnBuyClick();
        PlayerLoop.Run(5);
        Assert.Equal(5, view.GetStepLeft());
        Assert.Equal(0, game.PlayerData.GetInt("Continue"));
        Assert.Equal(1, game.PlayerData.GetInt("Shuffle"));
        GameScene.Close(view.AddMovesDialog);
        Assert.False(Lost());

        // Turned down, the offer gives way to the loss.
        PlayTheLastStep();
        GameScene.Close(view.AddMovesDialog);
        Assert.True(Lost());
        Assert.Equal("stage_lose_cannotmove", view.ResultUI.LoseText.LangKey);
    }

    [Fact]
    public void RestartAndBackSpendAHeart()
    {
        Base game = GameScene.Boot();
        GameScene.Play("a002");
        GameView first = GameScene.View;
        first.Restart();
        Assert.Equal(4, HeartManager.HeartCount);
        Assert.True(PlayerLoop.RunUntil(() => GameScene.View != first && GameScene.View.GetStageName() == "a002", 300));

        GameScene.View.Back();
        Assert.Equal(3, HeartManager.HeartCount);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "main", 300));

        // Past the last heart, a restart offers hearts and, none bought, leaves for the map.
        GameScene.Play("a002");
        game.HeartMgr.UseHeart();
        game.HeartMgr.UseHeart();
        GameScene.View.Restart();
        Assert.Equal(0, HeartManager.HeartCount);
        DialogController noHeart = StoreControl.Instance.NoHeartDialog;
        Assert.True(noHeart.ScreenBeh.IsLaunch);
        GameScene.Close(noHeart);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "main", 300));
    }
}
