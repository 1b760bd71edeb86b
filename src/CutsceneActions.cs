/*
 * Defines cutscene timeline events that either load another scene through the shared loading
 * controller or start music or voice playback through the shared sound control. Each event does
 * nothing when Base.Instance is null. While Gallery.IsInStory is set, the scene-changing events go
 * to the main scene instead of their usual target. Reverse is empty in each, so scrubbing the
 * timeline backwards undoes none of these effects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using CinemaDirector;

[CutsceneItem("QUALERO", "GoToCutscene", CutsceneItemGenre.GlobalItem)]
public class GoToCutscene : CinemaGlobalEvent
{
    /// <summary>
    /// Scene path passed to LoadScene; it is ignored while Gallery.IsInStory is true.
    /// </summary>
    public string Path;

    public override void Trigger()
    {
        if (Base.Instance != null)
        {
            if (Gallery.IsInStory)
            {
                Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
            }
            else
            {
                Base.Instance.LoadingCtrl.LoadScene(this.Path);
            }
        }
    }

    public override void Reverse()
    {
    }
}

[CutsceneItem("QUALERO", "GoToGame", CutsceneItemGenre.GlobalItem)]
public class GoToGame : CinemaGlobalEvent
{
    public override void Trigger()
    {
        if (Base.Instance != null)
        {
            if (Gallery.IsInStory)
            {
                Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
            }
            else
            {
                Base.Instance.LoadingCtrl.LoadScene("Scenes/game");
            }
        }
    }

    public override void Reverse()
    {
    }
}

[CutsceneItem("QUALERO", "PlayCutsceneMusic", CutsceneItemGenre.GlobalItem)]
public class PlayCutsceneMusic : CinemaGlobalEvent
{
    public string Primary;
    public string Secondary;

	public override void Trigger()
    {
        if (Base.Instance != null)
        {
            Base.Instance.SoundControl.BGMPlayer.Play(this.Primary, this.Secondary);
        }
    }

    public override void Reverse()
    {
    }
}

[CutsceneItem("QUALERO", "PlayCutsceneVoice", CutsceneItemGenre.GlobalItem)]
public class PlayCutsceneVoice : CinemaGlobalEvent
{
	public AudioClip Voice;

	public override void Trigger()
    {
        if (Base.Instance != null)
        {
            SoundControl sound = Base.Instance.SoundControl;
            // The clip is assigned to the shared voice source before the call, because Play is
            // given only the source and not the clip.
            sound.VoiceSource.clip = this.Voice;
            sound.Play(sound.VoiceSource);
        }
    }

    public override void Reverse()
    {
    }
}

[CutsceneItem("QUALERO", "ReturnToMain", CutsceneItemGenre.GlobalItem)]
public class ReturnToMain : CinemaGlobalEvent
{
    public override void Trigger()
    {
        if (Base.Instance != null)
        {
            Base.Instance.LoadingCtrl.LoadScene("Scenes/main");
        }
    }

    public override void Reverse()
    {
    }
}
