using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AdTests : GameTest
{
    [Fact]
    public void ShowVideoEndsInVideoFinishedAndRestoresTheSound()
    {
        Base game = Launch();
        AdManager ads = game.GetComponent<AdManager>();
        int finished = 0;
        ads.VideoFinishedEvent.AddListener(() => finished++);

        Assert.True(ads.HasVideo());
        ads.ShowVideo();
        Assert.Equal(1, finished);
        Assert.Equal(1f, AudioListener.volume);

        // With ads switched off nothing is shown.
        game.Settings.EnableAd = false;
        ads.ShowVideo();
        Assert.Equal(1, finished);
        game.Settings.EnableAd = true;

        // With only the Yumi provider, which has no video ready on this device, nothing is shown and the sound stays.
        List<Quark.Ads> videoAds = (List<Quark.Ads>)typeof(AdManager).GetField("videoAds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ads);
        videoAds.RemoveAll(a => a is Quark.UnityAds);
        ads.ShowVideo();
        Assert.Equal(1, finished);
        Assert.Equal(1f, AudioListener.volume);

        // A Yumi video shown, finished and closed rewards once.
        Quark.YumiVideoAds yumi = (Quark.YumiVideoAds)videoAds[0];
        yumi.HandleEvent("EXPOSURE");
        yumi.HandleEvent("FINISHED");
        yumi.HandleEvent("CLOSED");
        Assert.Equal(2, finished);
    }
}
