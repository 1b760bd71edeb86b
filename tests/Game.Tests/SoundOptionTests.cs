/*
 * Checks that the music and sound toggles silence and restore playback immediately and that their
 * off states survive a relaunch. MusicRoot builds a root with AudioSources named after the tracks
 * that BGMPlayer.Play is asked for.
 */
using UnityEngine;
using Xunit;

public class SoundOptionTests : GameTest
{
    AudioSource menu, map;

    /// <summary>The music scene's MusicSourceRoot, with two tracks.</summary>
    void MusicRoot()
    {
        GameObject root = new GameObject("bgms");
        menu = Child(root, "Menu").AddComponent<AudioSource>();
        map = Child(root, "Map").AddComponent<AudioSource>();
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

        // Switched off during a crossfade and on again, the new track plays at full volume.
        game.SoundControl.BGMPlayer.Play("Map");
        // Running 30 frames puts the toggle change partway through the fade from Menu to Map.
        PlayerLoop.Run(30);
        MusicToggle.isOn = false;
        MusicToggle.isOn = true;
        Assert.True(map.isPlaying);
        Assert.Equal(1f, map.volume);

        MusicToggle.isOn = false;
        SoundToggle.isOn = false;
        Assert.False(map.isPlaying);
        // With sound off, Play on the UI source leaves it silent.
        game.SoundControl.Play(game.SoundControl.UISource);
        Assert.False(game.SoundControl.UISource.isPlaying);

        game = Relaunch(option: OptionPanel);
        // After the relaunch both toggles read back as off, and a track requested while music is
        // off does not start.
        Assert.False(MusicToggle.isOn || SoundToggle.isOn);
        MusicRoot();
        game.SoundControl.BGMPlayer.Play("Menu");
        Assert.False(menu.isPlaying);
        game.SoundControl.Play(game.SoundControl.UISource);
        Assert.False(game.SoundControl.UISource.isPlaying);

        MusicToggle.isOn = true;
        SoundToggle.isOn = true;
        // Turning music back on starts the track that was last requested.
        Assert.True(menu.isPlaying);
        game.SoundControl.Play(game.SoundControl.UISource);
        Assert.True(game.SoundControl.UISource.isPlaying);
    }
}
