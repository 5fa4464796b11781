using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class AdManager
{
	// Ad timing and checking
	public const float AD_TIME	= 15.0f;

	// Chartboost
	public const string CB_APPID_IOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	public const string CB_APPSIG_IOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	public const string CB_APPID_AND = "YOUR_CHARTBOOST_APP_ID_ANDROID";
	public const string CB_APPSIG_AND = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";
	public const string CB_APPID_AMZ = "YOUR_CHARTBOOST_APP_ID_AMAZON";
	public const string CB_APPSIG_AMZ = "YOUR_CHARTBOOST_APP_SIGNATURE_AMAZON";
	
	// AdMob
	public const string ADMOB_PUBID = "YOUR_ADMOB_PUBLISHER_ID";
	public const string ADMOB_BANNERID_IOS = "YOUR_ADMOB_BANNER_ID_IOS";
	public const string ADMOB_BANNERID_AND = "YOUR_ADMOB_BANNER_ID_ANDROID";
	public static readonly string[] ADMOB_TEST_IDS = { "YOUR_TEST_DEVICE_ID_1", "YOUR_TEST_DEVICE_ID_2" };


	// Fake video timer for callback
	public delegate void VideoAdCallback(bool played, bool finished);
	private static float _adTime;
	private static bool _adRateUs;

	// Cached interstitials
	private static List<string> _cachedTags;
	
	// Callers
	private static VideoAdCallback _videoAdCallback;
	
	#region Public
	public static float AdTime 
	{ 
		get
		{
			return _adTime;
		}
		set
		{
			_adTime = value;
		}
	}

	// Initialize the Ad plugin 
	public static void Initialize()
	{
		_adTime = 0.0f;
		_adRateUs = false;
		_cachedTags = new List<string>();

		// Force activities closed
		ChartboostAndroid.setImpressionsUseActivities(true);
		
		// Initialize Chartboost
		ChartboostAndroid.init(CB_APPID_AND, CB_APPSIG_AND, true);
		
		// Chartboost listeners
		Chartboost.didFailToCacheInterstitialEvent += didFailToLoadInterstitialEvent;
		Chartboost.didFinishInterstitialEvent += didCloseInterstitialEvent;
		Chartboost.didCacheInterstitialEvent += didCacheInterstitialEvent;
		
		// AdMob / Google+ Initialize
		AdMob.setTestDevices(ADMOB_TEST_IDS);
		AdMob.receivedAdEvent += AdMobDidReceiveAd;
		AdMob.failedToReceiveAdEvent += AdMobReceiveAdFailed;
	}

	public static void AttemptShowRateUs()
	{
		EtceteraAndroid.askForReview(2, 2, 48, Localization.Get("RateUsTitle"), Localization.Get("RateUsMessage"), false);
	}

	// Creates the AdMob banner
	public static void AttemptShowBanner()
	{
		AdMob.createBanner(ADMOB_BANNERID_IOS, ADMOB_BANNERID_AND, AdMobBanner.SmartBanner, AdMobLocation.TopCenter);
	}
	
	public static void AttemptHideBanner(bool hide)
	{
		#if UNITY_ANDROID
		AdMobAndroid.hideBanner(hide);
		#endif
	}
	
	public static void AttemptRemoveBanner()
	{
		AdMob.destroyBanner();
	}

	private static void AdMobDidReceiveAd()
	{
		Debug.Log("AdMob Did Receive Ad!");
	}
	
	private static void AdMobReceiveAdFailed(string error)
	{
		if(error != null && error != string.Empty)
		{
			Debug.Log("AdMob Did NOT Receive Ad - " + error);
		}
		else
		{
			Debug.Log("AdMob Did NOT Receive Ad - NO ERROR");
		}
	}
	
	// Attempts to cache a ChartBoost interstitial ad
	public static void CacheAd_ChartboostAd(CBLocation tag = CBLocation.None)
	{
		CacheAd_ChartboostAd(tag.ToString());
	}

	public static void CacheAd_ChartboostAd(string s)
	{
		if(_cachedTags.Contains(s))
		{
			return;
		}
		
		Debug.Log("Caching Ad - Chartboost: " + s);
		Chartboost.cacheInterstitial(s);
	}
	
	// Checks whether enough time has passed since the last interstitial
	public static bool CanShowInterstitial()
	{
		if(Time.time - _adTime >= AD_TIME)
		{
			Debug.Log("CAN show Ad - " + (Time.time - _adTime));
			return true;
		}
		
		Debug.Log("CAN NOT show Ad - " + (Time.time - _adTime));
		return false;
	}

	// Attemps to show a ChartBoost interstitial ad
	// Check if ad is cached first, otherwise we'll just try to cache
	public static void ShowAd_ChartboostAd(CBLocation tag = CBLocation.None)
	{
		string s = tag.ToString();
		Debug.Log("Attempting to show Ad - Chartboost: " + s);
		if(Chartboost.hasCachedInterstitial(s))
		{
			if(_cachedTags.Contains(s))
			{
				_cachedTags.Remove(s);
			}
			
			Chartboost.showInterstitial(s);
			_adTime = Time.time;
			Time.timeScale = 0.0f;
		}
		else
		{
			CacheAd_ChartboostAd(s);
		}
	}
	#endregion
	
	#region Private
	// ChartBoost Callbacks
	private static void didFailToLoadInterstitialEvent(string s)
	{
		Debug.Log("Failed to Load Interstitial: " + s);
	}
	
	private static void didCloseInterstitialEvent(string s)
	{
		Debug.Log("Closed interstitial: " + s);
		Time.timeScale = 1.0f;
		
		// Attempt to cache another interstitial
		CacheAd_ChartboostAd(CBLocation.GameOver);
	}
	
	private static void didCacheInterstitialEvent(string s)
	{
		Debug.Log("Cached Interstitial: " + s);
		_cachedTags.Add(s);
	}

	private void OnDestroy()
	{
		// ChartBoost Delegates
		Chartboost.didFailToCacheInterstitialEvent -= didFailToLoadInterstitialEvent;
		Chartboost.didFinishInterstitialEvent -= didCloseInterstitialEvent;
		Chartboost.didCacheInterstitialEvent -= didCacheInterstitialEvent;
		
		// AdMob Delegates
		AdMob.receivedAdEvent -= AdMobDidReceiveAd;
		AdMob.failedToReceiveAdEvent -= AdMobReceiveAdFailed;
	}
	#endregion
}
