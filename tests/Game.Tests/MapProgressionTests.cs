/*
 * Checks how the current map follows the stage record. CheckMap moves to the next map only once
 * the current station is its map's last one and is cleared, and it then puts the player on the
 * next map's first station. MapPanel's toggle with LoadMap, Main.LoadMain, and setting
 * MapManager.Map directly each switch the map and move CurrentStation.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapProgressionTests : EngineTest
{
    [Fact]
    public void CheckMapMovesToTheNextMapOnceItsLastStationIsCleared()
    {
        MainScene.Boot();
        MainScene.Stage("a001", StageState.Clear, 1, 100);
        MainScene.Stage("a002", StageState.Clear, 1, 100);
        StationManager.CurrentStation = "a002";
        MapManager.CheckMap();
        // a002 is cleared, but a003 is still ahead on the teach map, so the map stays teach.
        Assert.Equal("teach", MapManager.Map);

        MainScene.Stage("a003", StageState.Clear, 1, 100);
        StationManager.CurrentStation = "a003";
        MapManager.CheckMap();
        // a003 ends the teach map, so CheckMap moves to main.
        Assert.Equal("main", MapManager.Map);
        // The player is placed on s001, the first station of the new map.
        Assert.Equal("s001", StationManager.CurrentStation);

        MainScene.Load("Scenes/main");
        // The move also opened s001 in the record, so its marker appears once the main scene
        // loads.
        Assert.Equal(StageState.Open, Base.Instance.PlayerData.Stage.GetState("s001"));
        Assert.NotNull(MainScene.Marker("s001"));

        // The last map of the sequence has no next one.
        MainScene.Stage("s003", StageState.Clear, 1, 100);
        StationManager.CurrentStation = "s003";
        MapManager.CheckMap();
        Assert.Equal("main", MapManager.Map);
    }

    [Fact]
    public void MapPanelAndLoadMainSwitchMaps()
    {
        MainScene.Boot();
        MainScene.Stage("a001", StageState.Clear, 1, 100);
        StationManager.CurrentStation = "a001";
        MainScene.Load("Scenes/main");

        MainScene.MapPanel.GetComponent<DialogController>().Open();
        // One frame lets the opened dialog set up before a toggle is switched.
        PlayerLoop.Frame();
        MainScene.MapPanel.transform.Find("Maps/main").GetComponent<Toggle>().isOn = true;
        // Index 1 is the "main" toggle in MainScene's order; selecting it sets the title key to
        // map_main and enables OK.
        MainScene.MapPanel.OnToggle(1);
        Assert.Equal("map_main", MainScene.MapPanel.transform.Find("Title").GetComponent<LangTextCtrl>().LangKey);
        Assert.True(MainScene.MapPanel.transform.Find("OK").GetComponent<Button>().interactable);
        MainScene.MapPanel.LoadMap();
        MainScene.Run("Scenes/main");
        Assert.Equal("main", MapManager.Map);
        Assert.Equal("s001", StationManager.CurrentStation);
        Assert.NotNull(MainScene.Marker("s001"));

        // Going back to teach puts the player on a002, the station after the cleared a001.
        MainScene.Main.LoadMain("teach");
        MainScene.Run("Scenes/main");
        Assert.Equal("teach", MapManager.Map);
        Assert.Equal("a002", StationManager.CurrentStation);
        Assert.NotNull(MainScene.Marker("a001"));
        Assert.DoesNotContain("Exception", MainScene.Log.ToString());

        // Back to the teach map, cleared to its end, from a main station: the player goes to its last station.
        MainScene.Stage("a002", StageState.Clear, 1, 100);
        MainScene.Stage("a003", StageState.Clear, 1, 100);
        StationManager.CurrentStation = "s001";
        MapManager.Map = "teach";
        // Setting MapManager.Map alone moves CurrentStation: teach is cleared to its end, so the
        // player lands on a003, its last station.
        Assert.Equal("a003", StationManager.CurrentStation);
    }
}
