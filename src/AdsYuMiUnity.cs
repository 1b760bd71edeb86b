/*
 * Static wrapper that forwards banner and interstitial requests to native functions linked into
 * the iOS player under "__Internal". Banner calls cover creation, positioning, visibility and
 * release, while interstitials are initialised and then presented. Only setPosition and
 * releaseAdsYuMiView skip the native call when running in the macOS editor.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AdsYuMiUnity
{

	public AdsYuMiUnity ()
	{
	}
	
	
	/// <summary>
	/// The values start at 1, so LargeBanner is 2; these integers are what the native init function
	/// receives.
	/// </summary>
	public enum  AdViewType
	{
		AdViewTypeNormalBanner = 1,
		AdViewTypeLargeBanner,
	}
	
	// Import /IOS 
	
	[DllImport("__Internal")]
	private static extern void _initAdsYuMiView(AdViewType adtype,string yumiKey, string channelId, string versionId);
	
	[DllImport("__Internal")]
	private static extern void _Setposition(float x,float y);
	
	[DllImport("__Internal")]
	private static extern float _Getposition_X();
	[DllImport("__Internal")]
	private static extern float _Getposition_Y();
	
	[DllImport("__Internal")]
	private static extern void _setAdsYuMiViewHidden(bool ishidden);

	[DllImport("__Internal")]
	private static extern bool _GetAdsYuMiViewhidden();
	
	
	[DllImport("__Internal")]
	private static extern void _releaseAdsYuMiView();
	
	[DllImport("__Internal")]
	private static extern void _initAdsYuMiInterstitalView(string yumiKey, string channelId, string versionId);
	
	[DllImport("__Internal")]
	private static extern void _presentAdsYuMiInterstitalView();



	// Unity Calls
	
	public static void initAdsYuMiView(AdViewType adtype,string yumiKey, string channelId, string versionId)
	{
		
		// Only the two declared values are passed on. Any other integer cast to AdViewType falls
		// to the default branch, so no native call is made and no banner is created.
		switch (adtype) {
		case AdViewType.AdViewTypeNormalBanner:
			_initAdsYuMiView(AdViewType.AdViewTypeNormalBanner,yumiKey, channelId, versionId);
			break;
		case AdViewType.AdViewTypeLargeBanner:
			_initAdsYuMiView(AdViewType.AdViewTypeLargeBanner,yumiKey, channelId, versionId);
			break;
		default:
			break;
		}
		
	}
	
	public static void  setPosition(float x,float y)
	{
		if(Application.platform != RuntimePlatform.OSXEditor){
			_Setposition(x,y);
		}
	}
	
	
	/// <summary>
	/// Builds a two-element array, with x at index 0 and y at index 1, from two separate native
	/// queries.
	/// </summary>
	public static float[] getPosition()
	{
		float[] point = new float[2];
		
		point[0] = _Getposition_X();
		point[1] = _Getposition_Y();
		
		return point;
	}

	/// <summary>
	/// Logs the requested flag before passing it on; there is no editor check here.
	/// </summary>
	public static void setAdsYuMiViewHidden(bool ishidden)
	{
		Debug.Log("this is log------"+ishidden);
		_setAdsYuMiViewHidden(ishidden);
	}
	
	public static bool getAdsYuMiViewHidden()
	{
		return _GetAdsYuMiViewhidden();
	}
	
	public static void releaseAdsYuMiView()
	{
		if(Application.platform != RuntimePlatform.OSXEditor){
			_releaseAdsYuMiView();
		}
	}
	
	public static void initAdsYuMiInterstitalView(string yumiKey, string channelId, string versionId)
	{
		_initAdsYuMiInterstitalView(yumiKey, channelId, versionId);
	}
	
	public static  void presentAdsYuMiInterstitalView()
	{
		_presentAdsYuMiInterstitalView();
	}

	void Start () {
	}

	void Update () {
	}

}
