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
    }
}
