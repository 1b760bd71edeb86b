/*
 * Simulates several devices signed in to Facebook that share one remote table store. Device gives
 * each launch its own data folder and sets the signed-in user and friends through environment
 * variables, as "id:name" and a comma-separated list. Connect waits for the sync to finish, and
 * Stored reads the shared store's files. The tests cover uploading and restoring a record,
 * friends' progress and scores on a medal strip, a second account connecting after a disconnect,
 * and a friend's picture on the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RemoteSaveTests : GameTest
{
    /// <summary>Starts the game on a device (its own data folder) where FB_USER is signed in to Facebook.</summary>
    Base Device(string folder, string user, string friends = null)
    {
        // The loop is reset so the new launch starts on a fresh loop rather than the previous
        // device's.
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(DataPath, folder));
        Environment.SetEnvironmentVariable("FB_USER", user);
        // A null value removes FB_FRIENDS, so a device without friends sees none from an earlier
        // one.
        Environment.SetEnvironmentVariable("FB_FRIENDS", friends);
        return Launch();
    }

    /// <summary>Connects as FBButtonUI's connect button does and waits for the sync to end.</summary>
    static void Connect(Base game)
    {
        bool synced = false;
        // The listener is added before Connect, so a sync that ends during the call is not missed.
        game.PlayerData.SyncSuccessEvent.AddListener(() => synced = true);
        game.PlayerData.Connect();
        // The sync may take up to 60 frames.
        Assert.True(PlayerLoop.RunUntil(() => synced, 60));
        Assert.True(game.PlayerData.IsConnected());
    }

    string[] Stored()
    {
        // The table store sits under DataPath, outside every device's own folder, so all devices
        // read and write the same records, one file each.
        return Directory.GetFiles(Path.Combine(DataPath, "tables", RemoteKeys.TableName)).Select(File.ReadAllText).ToArray();
    }

    /// <summary>A result panel's MedalUI strip with three FBProfileUI cells.</summary>
    static List<FBProfileUI> Medals(List<ScoreData> scores)
    {
        GameObject strip = new GameObject("MedalUI");
        // The strip stays inactive while its cells are wired; after activation, Set(scores) fills
        // the cells in order.
        strip.SetActive(false);
        MedalUI medal = strip.AddComponent<MedalUI>();
        Set(medal, "medalArea", Child(strip, "Area"));
        List<FBProfileUI> cells = new List<FBProfileUI>();
        for (int i = 0; i < 3; i++)
        {
            GameObject cell = Child(strip, "Cell" + i);
            FBProfileUI profile = cell.AddComponent<FBProfileUI>();
            Set(profile, "headImg", cell.AddComponent<RawImage>());
            Set(profile, "nameText", Child(cell, "Name").AddComponent<Text>());
            Set(profile, "scoreText", Child(cell, "Score").AddComponent<Text>());
            cells.Add(profile);
        }
        Set(medal, "fbUsers", cells);
        strip.SetActive(true);
        medal.Set(scores);
        return cells;
    }

    [Fact]
    public void SyncUploadsTheRecordAndFriendsGetTheirProgressAndScores()
    {
        // Cat connects with no progress, so friends later see "" as her progress.
        Connect(Device("cat", "333:Cat"));

        Base game = Device("ann", "111:Ann");
        game.PlayerData.Stage.Update("a001", StageState.Clear, 3, 300);
        game.PlayerData.Stage.Update("a002", StageState.Open, 0, 0);
        game.PlayerData.UpdateStageProgress("a002");
        game.PlayerData.Save();
        Connect(game);
        // Exactly one stored record belongs to 111, and it carries her stage progress a002.
        string ann = Assert.Single(Stored(), s => s.Contains("\"111\""));
        Assert.Contains("\"a002\"", ann);
        // Once synced, a save with new stage data goes straight to the table store.
        game.PlayerData.Stage.Update("a002", StageState.Clear, 2, 150);
        // Connected now, this save uploads as well: the new device below sees a002 cleared with
        // 150.
        game.PlayerData.Save();

        // Ann on a new device gets her record back.
        game = Device("ann2", "111:Ann");
        // The ann2 folder is empty, so everything asserted next comes from the remote record.
        Connect(game);
        Assert.Equal(300, game.PlayerData.Stage.Get("a001").Score);
        Assert.Equal(StageState.Clear, game.PlayerData.Stage.GetState("a002"));
        Assert.Equal("a002", game.PlayerData.GetString("StageProgress"));

        game = Device("bob", "222:Bob", "333:Cat,111:Ann");
        // Bob scores 300 on a001, the same as Ann, for the tie below.
        game.PlayerData.Stage.Update("a001", StageState.Clear, 1, 300);
        game.PlayerData.Save();
        Connect(game);
        Assert.Equal("a002", game.FriendsData.GetProgress("111"));
        Assert.Equal("", game.FriendsData.GetProgress("333"));
        Assert.Equal(150, game.FriendsData.Get("111").Get("a002").Score);
        // On a tie the player comes first; a friend without a score is left out.
        List<FBProfileUI> cells = Medals(game.FriendsData.GetScoreData("a001"));
        // The first two cells read name then score: Bob 300 before Ann 300 on the tie. Cat has no
        // a001 score, so the third cell is hidden.
        Assert.Equal(new[] { "Bob", "300", "Ann", "300" }, cells.Take(2).SelectMany(c => c.GetComponentsInChildren<Text>().Select(t => t.text)));
        Assert.False(cells[2].gameObject.activeSelf);

        // A later launch connects by itself and keeps the friends' progress and scores.
        game = Relaunch();
        Assert.True(game.PlayerData.IsConnected());
        Assert.Equal("a002", game.FriendsData.GetProgress("111"));
        Assert.Equal(new[] { "Bob", "Ann" }, game.FriendsData.GetScoreData("a001").Select(s => s.Name));
    }

    [Fact]
    public void AfterDisconnectingAnotherPlayerConnectsUnderTheirOwnRecord()
    {
        Base game = Device("0", "111:Ann");
        Connect(game);
        // After disconnecting, the same device is used to sign in as another user.
        game.PlayerData.Disconnect();
        Assert.False(game.PlayerData.IsConnected());

        Environment.SetEnvironmentVariable("FB_USER", "222:Bob");
        Connect(game);
        Assert.Equal("222", game.PlayerData.GetString("FBID"));
        // Bob gets a record of his own: the store now holds two, and Ann's is left in place.
        Assert.Equal(2, Stored().Length);
        Assert.Single(Stored(), s => s.Contains("\"222\""));
    }

    [Fact]
    public void AFriendWithProgressShowsAtItsStationOnTheMap()
    {
        Base game = Device("bob", "222:Bob");
        game.PlayerData.UpdateStageProgress("a002");
        game.PlayerData.Save();
        Connect(game);

        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(DataPath, "ann"));
        Environment.SetEnvironmentVariable("FB_USER", "111:Ann");
        Environment.SetEnvironmentVariable("FB_FRIENDS", "222:Bob");
        // Ann boots through MainScene rather than Device, so the main scene content is registered;
        // the environment is set as Device would set it.
        MainScene.Boot();
        Connect(Base.Instance);
        StationManager.CurrentStation = "a001";
        MainScene.Load("Scenes/main");

        // Bob's progress is a002, so his profile appears under the a002 marker.
        FBProfileUI friend = MainScene.Marker("a002").GetComponentInChildren<FBProfileUI>();
        Assert.NotNull(friend);
        Assert.Equal(200, friend.GetComponent<RawImage>().texture.width);
        // No friend has progress at a001, so its marker shows no profile.
        Assert.Null(MainScene.Marker("a001").GetComponentInChildren<FBProfileUI>());
    }
}
