/*
 * Drives the main scene's map through the markers made from the Station prefab. One test opens a
 * cleared, an open and a locked station. Another plays a stage with and without hearts. A third
 * swaps in a 30-station main map to check which markers load and which planet scene goes with
 * them. A fourth reloads the map scene to show the option scene is rebuilt each time. The big-map
 * test changes the shared Maps and Stages tables, so it rereads them from the settings afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests : EngineTest
{
    /// <summary>
    /// Reads a Text child of the stage panel, one of "Number" or "Score" as Build names them.
    /// </summary>
    static string PanelText(string name)
    {
        return MainScene.Panel.transform.Find(name).GetComponent<Text>().text;
    }

    static bool Shown(Component c, string child)
    {
        // activeSelf reads the child's own flag, so the answer does not depend on whether its
        // parents are shown.
        return c.transform.Find(child).gameObject.activeSelf;
    }

    // The panel's close button, then the close animation's events.
    static void ClosePanel()
    {
        StationManager.Instance.Close();
        DialogController dialog = MainScene.Panel.GetComponent<DialogController>();
        // No animation plays here, so the test calls the close-complete and none events itself to
        // end the close.
        dialog.OnDialogCloseComplete();
        dialog.OnDialogNone();
    }

    [Fact]
    public void OpeningAClearedOrOpenStationShowsItsPanelButALockedOneDoesNotOpen()
    {
        MainScene.Boot();
        MainScene.Stage("a001", StageState.Clear, 2, 250);
        MainScene.Stage("a002", StageState.Open);
        StationManager.CurrentStation = "a002";

        // Entered with no map chosen yet, as a first launch does from a cutscene.
        MainScene.Load("Scenes/main");

        Assert.False(Base.Instance.LoadingCtrl.transform.Find("LoadingUI").gameObject.activeSelf);
        Assert.Equal("teach", MapManager.Map);
        // The teach map's planet is loaded as its own scene next to the main one.
        Assert.True(SceneManager.GetSceneByName("Scenes/Planets/planet_teach_00").isLoaded);
        Station cleared = MainScene.Marker("a001");
        Assert.True(Shown(cleared, "Cleared"));
        // Two stars show Star1 and Star2 and hide Star3.
        Assert.True(Shown(cleared, "Star2") && !Shown(cleared, "Star3"));
        Assert.True(Shown(MainScene.Marker("a003"), "Locked"));

        cleared.OnStationClick();
        Assert.True(MainScene.Panel.gameObject.activeSelf);
        // a001 is the first station of the teach map, so the panel shows "1"; its saved score 250
        // shows as "250".
        Assert.Equal("1", PanelText("Number"));
        Assert.Equal("250", PanelText("Score"));
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(MainScene.Panel.Stars, s => s.activeSelf));
        Assert.True(Shown(MainScene.Panel, "RandomGoal") && !Shown(MainScene.Panel, "RedGoal"));
        // The stage's goal cells are all alike: one goal kind.
        Assert.Single(ToCell.GetStageGoals("a001"));
        // Opening a station moves the hero 0.8 above the station marker; the comparison is to
        // three decimal places.
        Assert.Equal(cleared.transform.position.y + 0.8f, Hero.Instance.transform.position.y, 3);

        ClosePanel();
        MainScene.Marker("a002").OnStationClick();
        Assert.Equal("2", PanelText("Number"));
        Assert.Equal("0", PanelText("Score"));
        // a002 is open but not played: score 0 and no star shown.
        Assert.DoesNotContain(true, Array.ConvertAll(MainScene.Panel.Stars, s => s.activeSelf));

        ClosePanel();
        MainScene.Marker("a003").OnStationClick();
        // a003 is locked, so the click leaves the panel closed.
        Assert.False(MainScene.Panel.gameObject.activeSelf);
        Assert.DoesNotContain("Exception", MainScene.Log.ToString());
    }

    [Fact]
    public void PlayLoadsTheGameWithAHeartAndOpensTheNoHeartDialogWithoutOne()
    {
        MainScene.Boot();
        StationManager.CurrentStation = "a001";
        MainScene.Load("Scenes/main");
        MainScene.Marker("a001").OnStationClick();

        // With no heart, Load does not start the stage; it opens the store's no-heart dialog
        // instead.
        Base.Instance.HeartMgr.Empty();
        StationManager.Instance.Load();
        DialogController noHeart = StoreControl.Instance.NoHeartDialog;
        Assert.True(noHeart.gameObject.activeSelf);
        Assert.Same(noHeart.ScreenBeh, ScreenStackManager.Instance.GetTopScreen());
        // The dialog closes with still no heart: the stage panel closes with it.
        noHeart.OnDialogCloseComplete();
        Assert.False(MainScene.Panel.gameObject.activeSelf);
        Assert.Equal(StationManager.State.Idle, StationManager.Instance.GetState());

        Base.Instance.HeartMgr.AddHeart(1);
        MainScene.Marker("a001").OnStationClick();
        StationManager.Instance.Load();
        // With one heart, Load goes to the game scene, and the planet scene is unloaded on the
        // way.
        MainScene.Run("Scenes/game");
        Assert.False(SceneManager.GetSceneByName("Scenes/Planets/planet_teach_00").isLoaded);
    }

    [Fact]
    public void AMapPastTwentyFiveStationsShowsTheMarkersAroundTheCurrentOneAndLoadsItsPlanetScene()
    {
        MainScene.Boot();
        // Thirty stations 2.5 apart upward (s001 at 2.5, s030 at 75), with 8 tiles and an upper
        // bound of 80.
        Map map = new Map { TileCount = 8, UpperBound = 80 };
        for (int i = 1; i <= 30; i++)
        {
            string name = "s" + i.ToString("000");
            map.StationNames.Add(name);
            map.StationPositions.Add(new Vector3(0, 2.5f * i, 0));
            // Stages past the shipped ones reuse s001's stage data, so every new name has a
            // definition.
            Stages.Dict[name] = Stages.Dict["s001"];
        }
        Maps.Dict["main"] = map;
        try
        {
            MainScene.Stage("s027", StageState.Open);
            StationManager.CurrentStation = "s027";
            MapManager.Map = "main";
            MainScene.Load("Scenes/main");

            // With the player on s027, markers from s021 up to the map's last station s030 are
            // present.
            Assert.NotNull(MainScene.Marker("s021"));
            Assert.NotNull(MainScene.Marker("s030"));
            Assert.True(SceneManager.GetSceneByName("Scenes/Planets/planet_main_01").isLoaded);
            Assert.DoesNotContain("Exception", MainScene.Log.ToString());
        }
        finally
        {
            Settings settings = Base.Instance.Settings;
            // Maps and Stages are shared tables, so they are reread from the settings here, even
            // on failure, so later tests see the shipped maps and stages.
            Maps.Read(settings.MapList, settings.MaxMapTile, settings.MaxStation);
            Stages.Read(settings.StageList, settings.MaxStage);
        }
    }

    [Fact]
    public void TheOptionSceneIsReloadedOnEverySceneChangeSoItHoldsOneQuitButton()
    {
        MainScene.Boot();
        StationManager.CurrentStation = "a001";
        MainScene.Load("Scenes/main");
        // Each load rebuilds the option scene, so after three loads there is still one quit button
        // rather than three.
        MainScene.Load("Scenes/main");
        MainScene.Load("Scenes/main");

        Assert.Single(OptionUI.Instance.FuncButtonList, b => b.GetComponentInChildren<LangTextCtrl>().LangKey == "quit");
        // Nothing of the map scene left behind runs on.
        Assert.DoesNotContain("Coroutine couldn't be started", MainScene.Log.ToString());
    }
}
