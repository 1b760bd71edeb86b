/*
 * Puts several ad providers behind one component, with separate lists for video, banner and
 * full-page ads. The lists are filled once in Start, and only when ads are enabled in settings.
 * Each show call picks a random starting provider and walks its list cyclically to the first one
 * with content ready. Playing a video mutes the global audio listener. Each video provider's
 * finished and failed callbacks restore the volume and re-raise the result through the public
 * events. Pause and resume are forwarded to video providers only.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class AdManager : MonoBehaviour {

    public TextAsset AdsConfig;
    /// <summary>
    /// These lists are filled only in Start. When ads are disabled all three stay empty, so every
    /// public call does nothing and HasVideo returns false.
    /// </summary>
    List<Quark.Ads> videoAds = new List<Quark.Ads>();
    List<Quark.Ads> bannerAds = new List<Quark.Ads>();
    List<Quark.Ads> pageAds = new List<Quark.Ads>();

    public UnityEvent VideoFinishedEvent = new UnityEvent();
    public UnityEvent VideoFailedEvent = new UnityEvent();

    void Start(){
		if (Base.Instance.Settings.EnableAd) {
			videoAds.Add (Quark.Ads.CreateAds (Quark.AdsType.YumiVideo, AdsConfig));
			bannerAds.Add (Quark.Ads.CreateAds (Quark.AdsType.YumiBanner, AdsConfig));
			pageAds.Add (Quark.Ads.CreateAds (Quark.AdsType.YumiPage, AdsConfig));

			// Video gets a second provider, so ShowVideo's rotation chooses between two; the
			// banner and page lists hold one provider each.
			videoAds.Add (Quark.Ads.CreateAds (Quark.AdsType.UnityVideo, AdsConfig));

			foreach (Quark.Ads ads in videoAds) {
				ads.OnVideoFinished += OnVideoFinished;
				ads.OnVideoFailed += OnVideoFailed;
			}
				
			RequestVideo ();
			// Videos are preloaded at once, and banners start hidden until ShowBanner is called.
			HideBanner ();
		}
	}

	void OnApplicationPause(bool isPaused){
		if (isPaused) {
			foreach (Quark.Ads ads in videoAds) {
				ads.OnApplicationPause ();
			}
		} else {
			foreach (Quark.Ads ads in videoAds) {
				ads.OnApplicationResume ();
			}
		}
	}

	public void OnVideoFinished(){
		AudioListener.volume = 1;
		VideoFinishedEvent.Invoke ();
	}

	public void OnVideoFailed(){
		AudioListener.volume = 1;
		VideoFailedEvent.Invoke ();
	}

    public bool HasVideo(){
		if (Base.Instance.Settings.EnableAd && videoAds.Count > 0) {
			foreach (Quark.Ads ads in videoAds) {
				if (ads.HasVideo ()) {
					return true;
				}
			}	
		}
		return false;
	}

    public void ShowVideo(){
		if (Base.Instance.Settings.EnableAd && videoAds.Count > 0) {
			// Example: with two providers and offset 1, the index runs 1 then 0. If neither has a
			// video, nothing is shown and the volume stays unchanged.
			int offset = UnityEngine.Random.Range (0, videoAds.Count);

			for (int i = 0; i < videoAds.Count; i++) {
				int index = (i + offset) % videoAds.Count;
				if (videoAds [index].HasVideo ()) {
					AudioListener.volume = 0;
					videoAds [index].ShowVideo ();
					break;
				}
			}
		}
	}

    public void RequestVideo(){
		if (Base.Instance.Settings.EnableAd) {
			foreach (Quark.Ads ads in videoAds) {
				if (!ads.HasVideo()) {
					ads.RequestVideo ();
				}
			}	
		}
	}

    public void ShowBanner(){
		if (Base.Instance.Settings.EnableAd && bannerAds.Count > 0) {
			if (StaticMethods.IsMainUnlocked () || PublisherValues.ShowBannerInTutorials) {
				
				int offset = UnityEngine.Random.Range (0, bannerAds.Count);

				for (int i = 0; i < bannerAds.Count; i++) {
					int index = (i + offset) % bannerAds.Count;
					if (bannerAds [index].HasBanner ()) {
						bannerAds [index].ShowBanner ();
						break;
					}
				}
			}
		}
	}

    public void ShowPage(){
		if (Base.Instance.Settings.EnableAd && pageAds.Count > 0) {
			if (!StaticMethods.IsMainUnlocked ()) {
				return;
			}
			
			int offset = UnityEngine.Random.Range (0, pageAds.Count);

			for (int i = 0; i < pageAds.Count; i++) {
				int index = (i + offset) % pageAds.Count;
				if (pageAds [index].HasPage ()) {
					pageAds [index].ShowPage ();
					break;
				}
			}
		}
	}

    public void HideBanner(){
		if (Base.Instance.Settings.EnableAd && bannerAds.Count > 0) {
			foreach (Quark.Ads ads in bannerAds) {
				ads.HideBanner ();
			}
		}
	}
}
