/*
 * Banner ad provider that drives an Android plugin class through static JNI calls. Initial creates
 * a manager object in the scene that holds Base.Instance, reads ids from the settings section for
 * the current build mode and asks the plugin to create the banner. ShowBanner and HideBanner then
 * only forward to the plugin.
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
    public class YumiBannerAds : Ads
    {
        public YumiBannerAds()
        {
            provideBanner = true;
        }

        protected override void Initial(TextAsset textAsset)
        {
            base.Initial(textAsset);

            // New objects are created in the active scene; moving this one into Base.Instance's
            // scene ties its lifetime to that scene instead.
            GameObject g = new GameObject("AdYuMiManager");
            SceneManager.MoveGameObjectToScene(g, Base.Instance.gameObject.scene);
            g.AddComponent<AdYuMiManager>();

            // Debug builds read the debug section of the settings and other builds the release
            // section; the chosen section must have yumiId and channelId.
            string key = Base.Instance.Settings.Debug ? "yumi-android-debug" : "yumi-android";
            Dictionary<string, object> val = setting[key] as Dictionary<string, object>;
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("CreateBanner", val["yumiId"].ToString(), val["channelId"].ToString(), Base.Instance.Settings.BundleVersion);
        }

        public override bool HasBanner()
        {
            // Always true; no readiness is checked on the C# side.
            return true;
        }
        public override void ShowBanner()
        {
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("ShowBanner");
        }
        public override void HideBanner()
        {
            AndroidJavaClass p = new AndroidJavaClass("com.brirenix.ralterel.unity.YumiPlugin");
            p.CallStatic("HideBanner");
        }   
    }
}
