using UnityEngine;
using Xunit;

public class SoundOptionTests : GameTest
{
    AudioSource menu;

    /// <summary>The music scene's MusicSourceRoot, with one track.</summary>
    void MusicRoot()
    {
        GameObject root = new GameObject("bgms");
        menu = Child(root, "Menu").AddComponent<AudioSource>();
        root.AddComponent<MusicSourceRoot>();
    }

    [Fact]
    public void MusicAndSoundSwitchesAreSavedAndApplied()
    {
        Base game = Launch(option: OptionPanel);
        MusicRoot();
        game.SoundControl.BGMPlayer.Play("Menu");
        Assert.True(menu.isPlaying);
        Assert.True(MusicToggle.isOn && SoundToggle.isOn);

        MusicToggle.isOn = false;
        SoundToggle.isOn = false;
        Assert.False(menu.isPlaying);
        game.SoundControl.Play(game.SoundControl.UISource);
        Assert.False(game.SoundControl.UISource.isPlaying);

        game = Relaunch(option: OptionPanel);
        Assert.False(MusicToggle.isOn || SoundToggle.isOn);
        MusicRoot();
        game.SoundControl.BGMPlayer.Play("Menu");
        Assert.False(menu.isPlaying);
        game.SoundControl.Play(game.SoundControl.UISource);
        Assert.False(game.SoundControl.UISource.isPlaying);

        MusicToggle.isOn = true;
        SoundToggle.isOn = true;
        Assert.True(menu.isPlaying);
        game.SoundControl.Play(game.SoundControl.UISource);
        Assert.True(game.SoundControl.UISource.isPlaying);
    }
}
