/*
 * Checks the main scene's event pack timing. On the first load a pack is picked and stored, and
 * both the event and starter packs are shown. PickedHoursAgo backdates the stored pick time: 3
 * hours back hides the event pack without a new pick, and 5 hours back makes a new pick and shows
 * it again. A once-only pack listed as bought stays hidden.
 */
using System;
using UnityEngine;
using Xunit;

public class EventPackTests : EngineTest
{
    static bool Shown(string pack)
    {
        return MainScene.Packs.transform.Find(pack).gameObject.activeSelf;
    }

    static void PickedHoursAgo(double hours)
    {
        // Seconds since the Unix epoch in UTC; 3 hours back is 10800 seconds before now.
        double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        PlayerPrefs.SetString(EventPackManager.EventPackTimeKey, (now - hours * 3600).ToString());
    }

    [Fact]
    public void TheEventPackIsPickedAndShownInItsSaleWindowAndABoughtOnceOnlyPackIsHidden()
    {
        MainScene.Boot();
        StationManager.CurrentStation = "a001";
        MainScene.Load("Scenes/main");
        Assert.Equal("com.example.game.eventpack", PlayerPrefs.GetString(EventPackManager.EventPackKey));
        Assert.True(Shown("Event"));
        Assert.True(Shown("Starter"));

        // Past the sale, before the next pick; the starter pack bought.
        Base.Instance.PlayerData.SetString(StoreControl.OnceOnlyPackBuyListKey, "com.brirenix.ralterel.starterpack");
        PickedHoursAgo(3);
        string picked = PlayerPrefs.GetString(EventPackManager.EventPackTimeKey);
        MainScene.Load("Scenes/main");
        Assert.False(Shown("Event"));
        Assert.False(Shown("Starter"));
        // The stored time is unchanged, so no new pick was made inside that window.
        Assert.Equal(picked, PlayerPrefs.GetString(EventPackManager.EventPackTimeKey));

        // After the sale and the wait that follows it, a pack is picked again.
        PickedHoursAgo(5);
        MainScene.Load("Scenes/main");
        Assert.True(Shown("Event"));
        Assert.NotEqual(picked, PlayerPrefs.GetString(EventPackManager.EventPackTimeKey));
        Assert.DoesNotContain("Exception", MainScene.Log.ToString());
    }
}
