/*
 * Video ad provider for the Android plugin, with plugin callbacks routed back into C#. Initial
 * creates the media through the plugin and adds a YumiVideoCallback object that holds this
 * instance. Messages sent to that object reach its private methods, which pass event words to
 * HandleEvent. There, exposure, finish and close update the playing flag and raise
 * OnVideoFinished.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using ArabicSupport;
using TouchScript.Gestures;
using TouchScript;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;


namespace Quark
{
    public class YumiVideoAds : Ads
    {
        /// <summary>
        /// Set by PREPARED and cleared by EXPOSURE and FAILED; HasVideo asks the plugin instead of
        /// reading this field.
        /// </summary>
        private bool hasVideo;
        /// <summary>
        /// True from an exposure until FINISHED or CLOSED, so a FINISHED followed by a CLOSED
        /// raises OnVideoFinished only once.
        /// </summary>
        private bool isPlaying;

        public YumiVideoAds()
        {
            provideVideo = true;
        }

        protected override void Initial(TextAsset textAsset)
        {
            base.Initial(textAsset);

            string key = Base.Instance.Settings.Debug ? "yumi-android-debug" : "yumi-android";
            Dictionary<string, object> val = setting[key] as Dictionary<string, object>;
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("CreateMedia", val["yumiId"].ToString(), val["channelId"].ToString(), Base.Instance.Settings.BundleVersion);

            // Created in Base.Instance's scene like the banner manager, so it lives as long as
            // that scene.
            GameObject g = new GameObject("YumiVideoCallback");
            SceneManager.MoveGameObjectToScene(g, Base.Instance.gameObject.scene);
            g.AddComponent<YumiVideoCallback>();
            g.GetComponent<YumiVideoCallback>().YumiVideoAds = this;
        }

        public override bool HasVideo()
        {
            // Asks the plugin on each call and disposes the class handle afterwards.
            using (AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin")) {
                return p.CallStatic<bool>("HasMedia");
            }
        }
        public override void ShowVideo()
        {
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("ShowMedia");
        }

        public void HandleEvent(string ev) {
            // The words are tested with Contains in this order, so a word holding several of these
            // names takes the first branch that matches; unknown words are ignored.
            if(ev.Contains("FINISHED")) {
                isPlaying = false;
                onVideoFinished();
            }
            else if(ev.Contains("EXPOSURE")) {
                isPlaying = true;
                hasVideo = false;
            }
            else if(ev.Contains("CLOSED")) {
                // A close raises finished only after an exposure not yet finished, so closing
                // without having shown a video rewards nothing, and a FINISHED is not raised again.
                if(isPlaying) {
                    isPlaying = false;
                    onVideoFinished();
                }
            }
            else if(ev.Contains("PREPARED")) {
                hasVideo = true;
            }
            else if(ev.Contains("FAILED")) {
                hasVideo = false;
            }
        }
    }
}

class YumiVideoCallback : MonoBehaviour {
    public Quark.YumiVideoAds YumiVideoAds;

    /// <summary>
    /// These private methods have no callers in this class, so they are reached by name as Unity
    /// messages; each turns one plugin callback into the word that HandleEvent expects.
    /// </summary>
    private void OnYumiVideoEvent(string ev) {
        YumiVideoAds.HandleEvent(ev);
    }
    private void OnMediaExposure() {
        YumiVideoAds.HandleEvent("EXPOSURE");
    }
    private void OnMediaClosed() {
        YumiVideoAds.HandleEvent("CLOSED");
    }
    private void OnMediaPrepared() {
        YumiVideoAds.HandleEvent("PREPARED");
    }
    private void OnMediaPreparedFailed() {
        YumiVideoAds.HandleEvent("FAILED");
    }
}
