/*
 * Full-page ad provider for the same Android plugin. Initial reads the ids for the current build
 * mode and asks the plugin to create an interstitial, and ShowPage forwards the show request.
 */
using System.Collections.Generic;
using MiniJSON;
using ArabicSupport;
using TouchScript.Gestures;
using TouchScript;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace Quark
{
    public class YumiPageAds : Ads
    {
        public YumiPageAds()
        {
            providePage = true;
        }

        protected override void Initial(TextAsset textAsset)
        {
            base.Initial(textAsset);

            // Uses the same settings section choice as the banner and video providers, so all
            // three share one set of ids.
            string key = Base.Instance.Settings.Debug ? "yumi-android-debug" : "yumi-android";
            Dictionary<string, object> val = setting[key] as Dictionary<string, object>;
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("CreateInterstitial", val["yumiId"].ToString(), val["channelId"].ToString(), Base.Instance.Settings.BundleVersion);
        }

        public override bool HasPage()
        {
            // Always true; no readiness is queried before ShowPage is called.
            return true;
        }
        public override void ShowPage()
        {
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("ShowInterstitial");
        }   
    }
}
