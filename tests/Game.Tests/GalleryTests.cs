/*
 * Builds small cutscene scenes on demand and checks the gallery and the cutscene actions. A
 * gallery button stays locked until its stage is cleared, and GoToCutscene and GoToGame load their
 * scenes. A cutscene opened from the gallery returns to main with the gallery open. Trigger fires
 * the scene's single global event by hand. The voice test checks that the voice plays with the
 * sound on and that skipping fades it out and leaves the volume at 1.
 */
using CinemaDirector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GalleryTests : EngineTest
{
    // A cutscene scene: its agent plays the cutscene, whose timeline holds one global event.
    static void CutsceneScene<T>(string path) where T : CinemaGlobalEvent
    {
        GameObject go = GameScene.Child(null, "Cutscene", false);
        Cutscene cutscene = go.AddComponent<Cutscene>();
        go.AddComponent<CutsceneAgent>().Target = cutscene;
        T action = GameScene.Child(go, typeof(T).Name).AddComponent<T>();
        // Only GoToCutscene carries a target path, so the argument is unused for the other event
        // types.
        if (action is GoToCutscene)
            (action as GoToCutscene).Path = path;
        // Activated last, so the agent, its target and the event all exist when the scene starts.
        go.SetActive(true);
    }

    static Button[] OpenGallery()
    {
        MainScene.GalleryDialog.Open();
        // One frame lets the dialog build its buttons before they are read.
        PlayerLoop.Frame();
        return MainScene.GalleryDialog.GetComponentsInChildren<Button>();
    }

    // The timeline reaching the cutscene's event.
    static void Trigger()
    {
        Object.FindObjectOfType<CinemaGlobalEvent>().Trigger();
    }

    [Fact]
    public void ACutsceneButtonUnlocksWithItsStageAndItsActionsLoadTheirScenesOrMainFromTheGallery()
    {
        // IsInStory is static, so it is reset before the boot.
        Gallery.IsInStory = false;
        MainScene.Boot();
        SceneManager.SetContent("cutscene_bg01", () => CutsceneScene<GoToCutscene>("cutscene_bg00end"));
        SceneManager.SetContent("cutscene_bg00end", () => CutsceneScene<GoToGame>(null));
        StationManager.CurrentStation = "a001";
        MainScene.Load("Scenes/main");

        Button[] buttons = OpenGallery();
        Assert.Equal(new[] { "cutscene_bg01", "cutscene_bg00end" }, System.Array.ConvertAll(buttons, b => b.name));
        Assert.True(buttons[0].interactable);
        // Before a003 is cleared, the second button is locked and shows the cutscene_locked text
        // with 3 as its parameter.
        Assert.False(buttons[1].interactable);
        Assert.True(buttons[1].transform.Find("Lock").gameObject.activeSelf);
        LangTextCtrl label = buttons[1].GetComponentInChildren<LangTextCtrl>();
        Assert.Equal("cutscene_locked", label.LangKey);
        Assert.Equal(new[] { "3" }, label.paramStrs);

        MainScene.Load("cutscene_bg01");
        Trigger();
        // Played as part of the story, the first cutscene goes on to the second, whose GoToGame
        // loads the game scene.
        MainScene.Run("cutscene_bg00end");
        Trigger();
        MainScene.Run("Scenes/game");

        // Clearing a003 unlocks the second button, whose label becomes its cutscene's name.
        MainScene.Stage("a003", StageState.Clear, 1, 100);
        MainScene.Load("Scenes/main");
        buttons = OpenGallery();
        Assert.True(buttons[1].interactable);
        Assert.Equal("cutscene_bg00end", buttons[1].GetComponentInChildren<LangTextCtrl>().LangKey);

        // Opened from the gallery, IsInStory is set, and GoToGame then returns to main instead of
        // the game, clearing the flag and showing the gallery again.
        buttons[1].GetComponentInParent<Gallery>().OpenCutscene(buttons[1]);
        MainScene.Run("cutscene_bg00end");
        Assert.True(Gallery.IsInStory);
        Trigger();
        MainScene.Run("Scenes/main");
        Assert.False(Gallery.IsInStory);
        Assert.True(MainScene.GalleryDialog.gameObject.activeSelf);
        Assert.DoesNotContain("Exception", MainScene.Log.ToString());
    }

    [Fact]
    public void ACutscenesVoicePlaysOnTheVoiceSourceWithTheSoundOnAndSkippingFadesItOut()
    {
        MainScene.Boot();
        AudioClip voice = new AudioClip();
        SceneManager.SetContent("cutscene_bg01", () =>
        {
            CutsceneScene<PlayCutsceneVoice>(null);
            Object.FindObjectOfType<PlayCutsceneVoice>().Voice = voice;
            GameScene.Child(null, "Skipper").AddComponent<CutsceneSkipper>();
        });
        AudioSource source = Base.Instance.SoundControl.VoiceSource;
        Base.Instance.SoundControl.AudioSwitch = false;
        MainScene.Load("cutscene_bg01");
        Assert.False(source.isPlaying);

        // The voice starts on the trigger only after the sound has been turned on.
        Base.Instance.SoundControl.AudioSwitch = true;
        Trigger();
        Assert.Same(voice, source.clip);
        Assert.True(source.isPlaying);

        Object.FindObjectOfType<CutsceneSkipper>().SkipToPath();
        // Skipping fades the voice until it stops, with a limit of 60 loop steps, and the volume
        // is back at 1 once the fade ends.
        Assert.True(PlayerLoop.RunUntil(() => !source.isPlaying, 60));
        Assert.Equal(1f, source.volume);
        MainScene.Run("Scenes/main");
    }
}
