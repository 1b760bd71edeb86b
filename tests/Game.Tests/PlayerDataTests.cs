/*
 * Checks that a first launch creates the default record (a new user, a001 open, a002 locked) and
 * that a saved record, with its stage scores and counters, is read back by a relaunch.
 */
using Xunit;

public class PlayerDataTests : GameTest
{
    [Fact]
    public void FirstLaunchMakesTheDefaultRecordAndALaterLaunchLoadsIt()
    {
        Base game = Launch();
        Assert.True(game.PlayerData.GetBool("NewUser"));
        Assert.Equal(StageState.Open, game.PlayerData.Stage.GetState("a001"));
        Assert.Equal(StageState.Lock, game.PlayerData.Stage.GetState("a002"));

        game.PlayerData.Stage.Update("a001", StageState.Clear, 3, 250);
        game.PlayerData.Stage.Update("a002", StageState.Open, 0, 0);
        game.PlayerData.SetInt("Boost", 2);
        // The updates are only in memory until Save; the relaunch reads what was saved.
        game.PlayerData.Save();

        game = Relaunch();
        Assert.Equal(StageState.Clear, game.PlayerData.Stage.GetState("a001"));
        Assert.Equal(250, game.PlayerData.Stage.Get("a001").Score);
        Assert.Equal(StageState.Open, game.PlayerData.Stage.GetState("a002"));
        Assert.Equal(2, game.PlayerData.GetInt("Boost"));
    }
}
