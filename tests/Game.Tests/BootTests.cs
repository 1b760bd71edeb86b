/*
 * Boots the main scene twice and checks what boot sets up. The first boot is a new player: tables
 * loaded, the first stage open, hearts at their default, "First Launch" logged and no map chosen.
 * Before the second boot, a003 is saved as cleared and the loop reset, so the returning player
 * moves on to the main map and s001.
 */
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
    [Fact]
    public void BootLoadsTheTablesMakesThePlayerStartsHeartsAndChecksTheMap()
    {
        Base game = MainScene.Boot();

        Assert.Same(game, Base.Instance);
        Assert.True(LevelsData.IsLoaded);
        Assert.Equal(new[] { "a001", "a002", "a003" }, Maps.Dict["teach"].StationNames);
        Assert.True(game.PlayerData.HasKey("NewUser"));
        Assert.Equal(StageState.Open, game.PlayerData.Stage.GetState("a001"));
        Assert.True(game.HeartMgr.gameObject.activeSelf);
        Assert.Equal(HeartManager.DefaultValue, HeartManager.HeartCount);
        Assert.Equal("", MapManager.Map);
        Assert.Contains("First Launch", MainScene.Log.ToString());
        Assert.DoesNotContain("Exception", MainScene.Log.ToString());

        // A returning player whose first map is done boots into the next one.
        MainScene.Stage("a003", StageState.Clear, 3, 900);
        StationManager.CurrentStation = "a003";
        PlayerLoop.Reset();
        game = MainScene.Boot();
        Assert.DoesNotContain("First Launch", MainScene.Log.ToString());
        Assert.Equal(900, game.PlayerData.Stage.Get("a003").Score);
        Assert.Equal("main", MapManager.Map);
        Assert.Equal("s001", StationManager.CurrentStation);
    }
}
