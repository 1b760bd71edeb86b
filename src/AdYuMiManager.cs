/*
 * Receives ad callbacks through its public methods and republishes each one as a static C# event,
 * covering banners, interstitials and rewarded media. Awake renames the GameObject to the class
 * name so the object can be addressed by a fixed name. Each callback invokes its event only if it
 * has subscribers, passing on an error string or a parsed reward count where the callback has one.
 * Because the events are static, handlers are shared across all instances and stay attached until
 * they are removed.
 */
using System;
using UnityEngine;


public class AdYuMiManager : MonoBehaviour {
	
	void Start () {
	}

	void Update () {

	}

	
	//adsYuMIDelegate
	public static event Action adYuMiDidStartAdEvent;
	public static event Action adYuMiDidReceiveAdEvent;
	public static event Action<string> adYuMiDidFailToReceiveAdEvent;
	public static event Action adYuMiClickAdEvent;
	public static event Action adYuMiDeleteAdEvent;
	
	//YuMIInterstitialDelegate
	public static event Action viewControllerForPresentingInterstitialModalViewEvent;
	public static event Action YuMIInterstitialDidReceiveAdEvent;
	public static event Action<string> YuMIInterstitialEvent;
	public static event Action YuMIInterstitialDidDismissScreenEvent;


	//AdYuMiManagerListener
	public static event Action onBannerPreparedEvent;
	public static event Action<string> onBannerPreparedFailedEvent;
	public static event Action onBannerExposureEvent;
	public static event Action onBannerClickedEvent;
	public static event Action onBannerClosedEvent;
	//InterstitialDelegate
	public static event Action onInterstitialPreparedEvent;
	public static event Action<string> onInterstitialPreparedFailedEvent;
	public static event Action onInterstitialExposureEvent;
	public static event Action onInterstitialClickedEvent;
	public static event Action onInterstitialClosedEvent;

	//MediaDelegate
	public static event Action onMediaPreparedEvent;
	public static event Action<string> onMediaPreparedFailedEvent;
	public static event Action onMediaExposureEvent;
	public static event Action onMediaClickedEvent;
	public static event Action onMediaClosedEvent;
	public static event Action onMediaIncentivedEvent;
	public static event Action<int> onMediaRemainRewardsEvent;
	public static event Action onMediaDownloadEvent;
	
	/// <summary>
	/// GetType().ToString() yields "AdYuMiManager" here, which replaces whatever name the object
	/// had in the scene; if two instances exist, both end up with the same name.
	/// </summary>
	void Awake() {
		this.gameObject.name=this.GetType().ToString();
	}

	//==========adsYuMIDelegate方法==========
	public  void adsYuMIDidStartAd()
	{
		// The null check skips events with no subscribers, since invoking an empty event would
		// throw NullReferenceException; every callback below follows this pattern.
		if (adYuMiDidStartAdEvent != null){
			adYuMiDidStartAdEvent();
		}
		
	}
	public  void adsYuMIDidReceiveAd()
	{
		if (adYuMiDidReceiveAdEvent != null){
			adYuMiDidReceiveAdEvent();
		}
		
	}
	/// <summary>
	/// The failure text is forwarded unchanged, with no parsing or logging here.
	/// </summary>
	public  void adsYuMIDidFailToReceiveAd(string error)
	{
		if (adYuMiDidFailToReceiveAdEvent != null){
			adYuMiDidFailToReceiveAdEvent(error);
		}
		
	}
	public  void adsYuMIClickAd()
	{
		if (adYuMiClickAdEvent != null){
			adYuMiClickAdEvent();
		}
		
	}

	
//==========YuMIInterstitialDelegate方法==========
	public  void viewControllerForPresentingInterstitialModalView()
	{
		if (viewControllerForPresentingInterstitialModalViewEvent != null){
			viewControllerForPresentingInterstitialModalViewEvent();
		}
		
	}
	public  void YuMIInterstitialDidReceiveAd()
	{
		if (YuMIInterstitialDidReceiveAdEvent != null){
			YuMIInterstitialDidReceiveAdEvent();
		}
		
	}
	/// <summary>
	/// The string argument goes to YuMIInterstitialEvent as it is.
	/// </summary>
	public  void YuMIInterstitial(string error)
	{
		if (YuMIInterstitialEvent != null){
			YuMIInterstitialEvent(error);
		}
		
	}
	public  void YuMIInterstitialDidDismissScreen()
	{
		if (YuMIInterstitialDidDismissScreenEvent != null){
			YuMIInterstitialDidDismissScreenEvent();
		}
		
	}
	//==========AdYuMiManagerListener方法==========
	public  void onBannerPrepared()
	{
		// Banner callbacks take no arguments except the failure one, which passes its error text
		// on.
		if (onBannerPreparedEvent != null){
			onBannerPreparedEvent();
		}
	}
	
	public  void onBannerPreparedFailed(string error)
	{
		if (onBannerPreparedFailedEvent != null){
			onBannerPreparedFailedEvent(error);
		}
	}
	
	public  void onBannerExposure()
	{
		if (onBannerExposureEvent != null){
			onBannerExposureEvent();
		}
	}
	
	public  void onBannerClicked()
	{
		if (onBannerClickedEvent != null){
			onBannerClickedEvent();
		}
	}
	
	public  void onBannerClosed()
	{
		if (onBannerClosedEvent != null){
			onBannerClosedEvent();
		}
	}
	
	//==========InterstitialDelegate方法==========
	public void onInterstitialPrepared()
	{
		// Interstitial callbacks mirror the banner ones: one event per callback, with only the
		// failure carrying a string.
		if (onInterstitialPreparedEvent != null){
			onInterstitialPreparedEvent();
		}
	}
	
	public void onInterstitialPreparedFailed(string error)
	{
		if (onInterstitialPreparedFailedEvent != null){
			onInterstitialPreparedFailedEvent(error);
		}
	}
	
	public void onInterstitialExposure()
	{
		if (onInterstitialExposureEvent != null){
			onInterstitialExposureEvent();
		}
	}
	
	public void onInterstitialClicked()
	{
		if (onInterstitialClickedEvent != null){
			onInterstitialClickedEvent();
		}
	}

	public void onInterstitialClosed()
	{
		if (onInterstitialClosedEvent != null){
			onInterstitialClosedEvent();
		}
	}

	//==========MediaDelegate方法==========
	public void onMediaPrepared()
	{
		// Media callbacks have the same shape, apart from the reward count below.
		if (onMediaPreparedEvent != null){
			onMediaPreparedEvent();
		}
	}
	
	public void onMediaPreparedFailed(string error)
	{
		if (onMediaPreparedFailedEvent != null){
			onMediaPreparedFailedEvent(error);
		}
	}
	
	public void onMediaExposure()
	{
		if (onMediaExposureEvent != null){
			onMediaExposureEvent();
		}
	}
	
	public void onMediaClicked()
	{
		if (onMediaClickedEvent != null){
			onMediaClickedEvent();
		}
	}
	
	public void onMediaClosed()
	{
		if (onMediaClosedEvent != null){
			onMediaClosedEvent();
		}
	}

	public void onMediaIncentived()
	{
		if (onMediaIncentivedEvent != null){
			onMediaIncentivedEvent();
		}
	}

	
	/// <summary>
	/// The count arrives as text and goes through int.Parse, so "3" reaches subscribers as 3. Null
	/// or non-numeric text throws before any handler runs, and parsing happens only when someone is
	/// subscribed.
	/// </summary>
	public void onMediaRemainRewards(string data)
	{
		if (onMediaRemainRewardsEvent != null){
			onMediaRemainRewardsEvent(int.Parse(data));
		}
	}
	
	public void onMediaDownload()
	{
		if (onMediaDownloadEvent != null){
			onMediaDownloadEvent();
		}
	}
	


}
