/*
 * Base class for ad providers. CreateAds builds a subclass for a given AdsType and hands it a JSON
 * settings asset, after which callers query, show and hide ads through virtual methods. The base
 * versions do nothing and report no ad available, so each subclass overrides only the formats it
 * serves and sets the matching provide flag in its constructor. Results flow back through events,
 * which subclasses raise through the protected lower-case helpers.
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
    public class Ads {

        protected bool isInitial;//是否初始化

        protected AdsType adtype;//當前類型

        /// <summary>
        /// Set by subclass constructors to mark which ad formats an instance serves; the base class
        /// leaves them all false.
        /// </summary>
        protected bool provideBanner;
        protected bool provideMoreApps;
        protected bool providePage;
        protected bool provideVideo;

        protected Dictionary<string, object> setting;


        #region Create

        /// <summary>
        /// Only UnityVideo, YumiVideo, YumiBanner and YumiPage produce an instance, each
        /// initialized with the asset before it is returned; every other type, including unmatched
        /// values, yields null, so callers must check the result.
        /// </summary>
        public static Ads CreateAds(AdsType type, TextAsset textAsset)
        {
            if(type == AdsType.UnityVideo)
            {
                Ads newAds = new UnityAds();
                newAds.Initial(textAsset);
                return newAds;
            }
            else if(type == AdsType.Supersonic)
            {
                return null;
            }
            else if (type == AdsType.AppLovinVideo || type == AdsType.AppLovinPage)
            {
                return null;
            }
            else if(type == AdsType.YumiVideo)
            {
                Ads newAds = new YumiVideoAds();
                newAds.Initial(textAsset);
                return newAds;
            }
            else if (type == AdsType.YumiBanner)
            {
                Ads newAds = new YumiBannerAds();
                newAds.Initial(textAsset);
                return newAds;
            }
            else if (type == AdsType.YumiPage)
            {
                Ads newAds = new YumiPageAds();
                newAds.Initial(textAsset);
                return newAds;
            }
            else if (type == AdsType.IMobileVideo || type == AdsType.IMobileBanner || type == AdsType.IMobilePage)
            {
                return null;
            }
            else if(type == AdsType.NendBanner || type == AdsType.NendPage)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Subclasses call this first so that setting is filled before they read their own section
        /// from it; isInitial makes repeat calls on the same instance do nothing.
        /// </summary>
        protected virtual void Initial (TextAsset textAsset)
        {
            if(isInitial == true)
            {
                return;
            }
            // The asset text must be a JSON object; otherwise the as-cast leaves setting null.
            setting = Json.Deserialize(textAsset.ToString()) as Dictionary<string, object>;
            isInitial = true;
        }

        #endregion
        #region Activities

        public virtual void OnApplicationPause()
        {
        }
        public virtual void OnApplicationResume()
        {
        }

        public virtual void RequestBanner()
        {
        }
        public virtual void RequestMoreApps()
        {
        }
        public virtual void RequestPage()
        {
        }
        public virtual void RequestVideo()
        {
        }

        /// <summary>
        /// The Has methods default to false, so a caller can ask any instance before showing and
        /// gets false for formats it does not serve.
        /// </summary>
        public virtual bool HasBanner()
        {
            return false;
        }
        public virtual bool HasMoreApps()
        {
            return false;
        }
        public virtual bool HasPage()
        {
            return false;
        }
        public virtual bool HasVideo()
        {
            return false;
        }

        public virtual void ShowBanner()
        {
        }
        public virtual void ShowMoreApps()
        {
        }
        public virtual void ShowPage()
        {
        }
        public virtual void ShowVideo()
        {
        }
        public virtual void HideBanner()
        {
        }
        public virtual void HideMoreApps()
        {
        }
        public virtual void HidePage()
        {
        }
        public virtual void HideVideo()
        {
        }

        public void AdsMessage(string msg)
        {
        }
        #endregion
        #region Event Manager

        /// <summary>
        /// Each event is raised only through the matching protected helper below, which checks for
        /// subscribers first, so raising with none attached does nothing.
        /// </summary>
        public event StringHandler OnAdsError;
        public event AdsHandler OnPageOpened;
        public event AdsHandler OnPageClosing;
        public event AdsHandler OnPageClosed;
        public event AdsHandler OnVideoFinished;
        public event AdsHandler OnVideoFailed;
        protected void onAdsError(string errorMsg)
        {
            if (OnAdsError != null)
            {
                OnAdsError(errorMsg);
            }
        }
        protected void onPageOpened()
        {
            if (OnPageOpened != null)
            {
                OnPageOpened();
            }
        }
        protected void onPageClosing()
        {
            if (OnPageClosing != null)
            {
                OnPageClosing();
            }
        }
        protected void onPageClosed()
        {
            if (OnPageClosed != null)
            {
                OnPageClosed();
            }
        }
        protected void onVideoFinished()
        {
            if (OnVideoFinished != null)
            {
                OnVideoFinished();
            }
        }
        protected void onVideoFailed()
        {
            if (OnVideoFailed != null)
            {
                OnVideoFailed();
            }
        }

        #endregion
    }
}
