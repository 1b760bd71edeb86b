/*
 * Video-only ad provider built on Unity Ads. Readiness and playback go through the Advertisement
 * class, and the show result becomes the base class's finished or failed event.
 */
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
    public class UnityAds : Ads {
        private ShowOptions options;

        public UnityAds()
        {
            provideVideo = true;
            // One ShowOptions is reused for every show, so each result comes back to
            // HandleShowResult.
            options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
        }

        protected override void Initial(TextAsset textAsset)
        {
            base.Initial(textAsset);
        }

        public override bool HasVideo()
        {
            return Advertisement.IsReady();
        }
        public override void ShowVideo()
        {
            // A null placement id uses the default placement.
            Advertisement.Show(null, options);
        }

        private void HandleShowResult(ShowResult result)
        {
            switch (result) {
                case ShowResult.Finished:
                    onVideoFinished();
                    break;
                // Skipped counts as failed, so only a fully watched video raises OnVideoFinished.
                case ShowResult.Skipped:
                case ShowResult.Failed:
                    onVideoFailed();
                    break;
            }
        }
    }
}
