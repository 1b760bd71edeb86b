/*
 * Tests StageData, the per-player record of each stage's state, stars and score. Update and Sync
 * keep the higher value of each field separately. Save writes stage/<id>.json under DataPath. The
 * player's own file does not show stage ids as plain text, while a friend's file does, and Load
 * reads both back.
 */
using System.IO;
using Xunit;

public class StageDataTests : EngineTest
{
    [Fact]
    public void UpdateKeepsTheHighestValues()
    {
        StageData data = new StageData("me");
        data.Update("a001", StageState.Clear, 2, 300);
        // The lower state and score do not overwrite the stored ones, but the higher star count 3
        // does, so each field is compared on its own.
        data.Update("a001", StageState.Open, 3, 100);
        // A Lock update creates no score entry, yet GetState still reports Lock for that stage.
        data.Update("a002", StageState.Lock, 1, 10);

        StageScore score = data.Get("a001");
        Assert.Equal(StageState.Clear, score.State);
        Assert.Equal(3, score.Star);
        Assert.Equal(300, score.Score);
        Assert.Null(data.Get("a002"));
        Assert.Equal(StageState.Lock, data.GetState("a002"));
    }

    [Fact]
    public void MyEncryptedSaveAndAFriendsPlainSaveLoadBack()
    {
        StageData me = new StageData("me");
        me.Update("a001", StageState.Clear, 3, 500);
        Assert.True(me.NeedSave);
        me.Save();
        StageData friend = new StageData("1234");
        friend.Update("s001", StageState.Open, 0, 0);
        friend.Save();

        string stored = File.ReadAllText(Path.Combine(DataPath, "stage", "me.json"));
        Assert.DoesNotContain("a001", stored);
        Assert.Contains("s001", File.ReadAllText(Path.Combine(DataPath, "stage", "1234.json")));

        StageData meAgain = new StageData("me");
        meAgain.Load();
        Assert.Equal(500, meAgain.Get("a001").Score);
        StageData friendAgain = new StageData("1234");
        friendAgain.Load();
        Assert.Equal(StageState.Open, friendAgain.GetState("s001"));
    }

    [Fact]
    public void SyncMergesARemoteRecord()
    {
        StageData data = new StageData("me");
        data.Update("a001", StageState.Clear, 1, 900);
        data.Save();

        // Each remote value lists state, stars and score. a001 gains 3 stars but keeps the local
        // score 900 rather than 100, a002 becomes Open, and the data needs saving again.
        data.Sync("{\"a001\":[2,3,100],\"a002\":[1,0,0]}");

        Assert.True(data.NeedSave);
        StageScore a001 = data.Get("a001");
        Assert.Equal(3, a001.Star);
        Assert.Equal(900, a001.Score);
        Assert.Equal(StageState.Open, data.GetState("a002"));
    }
}
