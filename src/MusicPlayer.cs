/*
 * Plays background music as a primary and optional secondary track and switches between them by
 * crossfading. Update watches the current AudioSource and counts each pass through a point
 * FadeTime seconds before the clip ends. When the count reaches LoopCount, it starts the other
 * track through Play(AudioSource), which runs FadeCoroutine. StopFading ends any fade in progress.
 * Enable and Disable pause and resume the current source, and Play still records the tracks while
 * music is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : MonoBehaviour {
    private IEnumerator fadeCoroutine;

    /// <summary>
    /// Source being faded out; it is only set while FadeCoroutine runs.
    /// </summary>
    private AudioSource outSource;
    private AudioSource currentSource;

    private int lastTimeSamples;
    private int loopCount;

    public int LoopCount = 2;
    public float FadeTime = 2f;

    private bool isEnabled = true;
    private string primary = string.Empty;
    private string secondary = string.Empty;

    void Update(){
        if (isEnabled && currentSource != null && currentSource.isPlaying) {
            var currentClip = currentSource.clip;
            // The switch point is FadeTime seconds before the clip's end, so the crossfade
            // overlaps the tail: a 100 s clip at 44100 Hz with FadeTime 2 gives 4,410,000 - 88,200
            // = 4,321,800.
            int fadeSample = currentClip.samples - Mathf.FloorToInt (FadeTime * currentClip.frequency);
            int timeSamples = currentSource.timeSamples;
            int lastSamples = lastTimeSamples;
            lastTimeSamples = timeSamples;

            // Counts only the frame that crosses the switch point, so each pass through the clip
            // adds exactly one.
            if (timeSamples > fadeSample && lastSamples <= fadeSample) {
                ++loopCount;
                // With LoopCount 2, the first crossing leaves the count at 1 and the second one
                // switches tracks.
                if (loopCount >= LoopCount) {
                    string current = currentSource.name;
                    string next = string.Empty;

                    if (current == primary) {
                        next = secondary;
                    } else {
                        next = primary;
                    }

                    // With no other track, the count is set to 1 so the next crossing reaches 2
                    // and checks again.
                    if(string.IsNullOrEmpty(next)){
                        loopCount = 1;
                    }else{
                        // Source names must match the keys of MusicSources, because
                        // currentSource.name is compared with primary.
                        Play (Base.Instance.SoundControl.MusicSources[next]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores full volume and restarts the source that Play picked while music was disabled.
    /// </summary>
    public void Enable(){
        if (isEnabled) {
            return;
        }

        isEnabled = true;

        if (currentSource != null) {
            currentSource.volume = 1f;
            currentSource.gameObject.SetActive (true);
            if (!currentSource.isPlaying) {
                currentSource.Play ();
            }
        }
    }

    public void Disable(){
        if (!isEnabled) {
            return;
        }

        isEnabled = false;
        StopFading ();

        if (currentSource != null) {
            if (currentSource.isPlaying) {
                currentSource.Stop ();
            }
            currentSource.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Abandons a running crossfade, stopping and resetting the outgoing source; the incoming one
    /// keeps its partial volume.
    /// </summary>
    private void StopFading(){
        if (fadeCoroutine != null) {
            StopCoroutine (fadeCoroutine);
            if (outSource != null) {
                outSource.Stop ();
                outSource.volume = 1f;
                outSource.gameObject.SetActive (false);
                outSource = null;
            }

            fadeCoroutine = null;
        }
    }

    /// <summary>
    /// Resets the loop tracking, so a new source counts its crossings from zero.
    /// </summary>
    private void SetCurrentSource(AudioSource s, float v, bool play = true){
        currentSource = s;
        currentSource.volume = v;
        if (play) {
            currentSource.gameObject.SetActive (true);
            currentSource.Play ();
        } else {
            currentSource.gameObject.SetActive (false);
        }
        lastTimeSamples = 0;
        loopCount = 0;
    }

    /// <summary>
    /// Only records the pair when immediate is false or the current source is already one of the
    /// pair, leaving the switch to Update.
    /// </summary>
    public void Play(string pri, string sec = "", bool immediate = true){
        if (string.IsNullOrEmpty (pri)) {
            return;
        }

        if (sec == pri) {
            sec = string.Empty;
        }
        primary = pri;
        secondary = sec;

        if (currentSource == null || !isEnabled) {
            Play (Base.Instance.SoundControl.MusicSources[primary]);
        } else if(immediate){
            var current = currentSource.name;
            if (current != primary && current != secondary) {
                Play (Base.Instance.SoundControl.MusicSources[primary]);
            }
        }
    }

    /// <summary>
    /// Ignores null or the source already playing.
    /// </summary>
    private void Play(AudioSource s){
        if (s == currentSource || s == null) {
            return;
        }

        StopFading ();

        // While disabled, the source is stored inactive so Enable can start it later.
        if (!isEnabled) {
            SetCurrentSource (s, 1f, false);
            return;
        }

        if (currentSource == null) {
            SetCurrentSource (s, 1f);
        } else {
            fadeCoroutine = FadeCoroutine (s);
            StartCoroutine (fadeCoroutine);
        }
    }

    /// <summary>
    /// Outgoing volume is captured at the start, so a source that was cut mid-fade still drops to
    /// about zero.
    /// </summary>
    private IEnumerator FadeCoroutine(AudioSource s){
        float passed = 0f;
        outSource = currentSource;
        float outVolume = outSource.volume;

        SetCurrentSource (s, 0f);

        while (passed < FadeTime) {
            yield return null;
            passed += Time.deltaTime;

            // With FadeTime 2 and 0.5 s frames, each step is 0.25, so the fade finishes in four
            // frames; if FadeTime is 0 the loop is skipped and the switch is instant.
            var delta = Time.deltaTime / FadeTime;

            outSource.volume -= outVolume * delta;
            currentSource.volume += delta;
        }

        outSource.Stop ();
        outSource.gameObject.SetActive (false);
        outSource = null;

        fadeCoroutine = null;
    }
}
