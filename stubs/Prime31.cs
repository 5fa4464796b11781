// Stand-ins for the Prime31 phone plug-ins (Google Play Games, Chartboost, AdMob, Etcetera, Flurry,
// Google in-app billing, Twitter). No service is reached: each raises the plug-in events the
// scripts listen to and keeps what it was given, for a host or test to read. Billing answers unpaid.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
		public static event Action<string, string> submitScoreFailedEvent;

		internal static void SignedIn(string player) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(player); }
		internal static void ScoreSubmitted(string id, Dictionary<string, object> report) { if (submitScoreSucceededEvent != null) submitScoreSucceededEvent(id, report); }

		internal static void Reset() { authenticationSucceededEvent = null; authenticationFailedEvent = null; submitScoreSucceededEvent = null; submitScoreFailedEvent = null; }
	}

	/// <summary>Signs a local player in at once; with reachable set false, sign-in gets no answer.</summary>
	public static class PlayGameServices
	{
		public static bool reachable = true;
		static bool signedIn;
		public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public static readonly List<string> achievements = new List<string>();
		public static string leaderboardShown;

		public static void enableDebugLog(bool enable) { }
		public static bool isSignedIn() { return signedIn; }
		public static void authenticate() { attemptSilentAuthentication(); }

		public static void attemptSilentAuthentication()
		{
			if (!reachable) return;
			signedIn = true;
			GPGManager.SignedIn("LocalPlayer");
		}

		public static void showLeaderboard(string leaderboardId) { leaderboardShown = leaderboardId; }

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			scores[leaderboardId] = score;
			// Unlike the plug-in, which sends the score to Google Play Games and reports back
			// later, this only stores the score, replacing any earlier one for that board, and
			// raises success at once.
			GPGManager.ScoreSubmitted(leaderboardId, new Dictionary<string, object> { { "score", score } });
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			if (!achievements.Contains(achievementId)) achievements.Add(achievementId);
		}

		internal static void Reset() { reachable = true; signedIn = false; scores.Clear(); achievements.Clear(); leaderboardShown = null; }
	}

	/// <summary>Caches at once; a shown interstitial stays open until closeInterstitial is called.</summary>
	public static class Chartboost
	{
		public static event Action<string> didFailToCacheInterstitialEvent;
		public static event Action<string> didFinishInterstitialEvent;
		public static event Action<string> didCacheInterstitialEvent;
		static readonly List<string> cached = new List<string>();
		public static string showing;

		public static void cacheInterstitial(string location)
		{
			if (!cached.Contains(location)) cached.Add(location);
			if (didCacheInterstitialEvent != null) didCacheInterstitialEvent(location);
		}

		public static bool hasCachedInterstitial(string location) { return cached.Contains(location); }

		public static void showInterstitial(string location)
		{
			cached.Remove(location);
			showing = location;
		}

		/// <summary>Stand-in only: the user closes the interstitial on screen.</summary>
		public static void closeInterstitial()
		{
			string location = showing;
			showing = null;
			if (location != null && didFinishInterstitialEvent != null) didFinishInterstitialEvent(location);
		}

		internal static void Reset() { didFailToCacheInterstitialEvent = null; didFinishInterstitialEvent = null; didCacheInterstitialEvent = null; cached.Clear(); showing = null; }
	}

	public static class ChartboostAndroid
	{
		public static string appId;
		public static void setImpressionsUseActivities(bool use) { }
		/// <summary>
		/// Only the app id is kept, and no Chartboost session is started.
		/// </summary>
		public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession) { ChartboostAndroid.appId = appId; }
	}

	public enum AdMobBanner { SmartBanner }
	public enum AdMobLocation { TopCenter, BottomCenter }

	public static class AdMob
	{
		public static event Action receivedAdEvent;
		public static event Action<string> failedToReceiveAdEvent;
		public static bool bannerShown;

		public static void setTestDevices(string[] testDevices) { }

		public static void createBanner(string iosAdUnitId, string androidAdUnitId, AdMobBanner type, AdMobLocation placement)
		{
			// No ad is requested. The banner counts as shown and receivedAdEvent fires at once,
			// whereas the plug-in fires it only after an ad arrives over the network.
			bannerShown = true;
			if (receivedAdEvent != null) receivedAdEvent();
		}

		public static void destroyBanner() { bannerShown = false; }

		internal static void Reset() { receivedAdEvent = null; failedToReceiveAdEvent = null; bannerShown = false; }
	}

	public static class EtceteraAndroid
	{
		public static string reviewTitle, reviewMessage;

		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{
			reviewTitle = title;
			reviewMessage = message;
		}
	}

	public static class FlurryAnalytics
	{
		public static bool sessionStarted;
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();

		/// <summary>
		/// Only records that a session began. The key and the crash flag are ignored, and nothing
		/// is sent to Flurry.
		/// </summary>
		public static void startSession(string apiKey, bool enableCrashReporting) { sessionStarted = true; }
		public static void logEvent(string eventName, bool isTimed) { logEvent(eventName, new Dictionary<string, string>(), isTimed); }

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			// Events are kept in memory for a test to read instead of being sent to Flurry, and
			// isTimed is ignored.
			events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
		}
	}

	/// <summary>Stand-in only: clears every plug-in's listeners and state between runs of a host.</summary>
	public static class PluginStandIns
	{
		public static void Reset()
		{
			GPGManager.Reset();
			PlayGameServices.Reset();
			Chartboost.Reset();
			AdMob.Reset();
			EtceteraAndroid.reviewTitle = EtceteraAndroid.reviewMessage = null;
			FlurryAnalytics.sessionStarted = false;
			FlurryAnalytics.events.Clear();
			GoogleIABManager.Reset();
			GoogleIAB.Reset();
			TwitterManager.Reset();
			TwitterAndroid.Reset();
		}
	}
}

public class GooglePurchase
{
	public string productId;
	public override string ToString() { return "GooglePurchase: " + productId; }
}

public class GoogleSkuInfo
{
	public string title, description, price, productId;
	public override string ToString() { return "GoogleSkuInfo: " + productId; }
}

public static class GoogleIABManager
{
	public static event Action<string> billingNotSupportedEvent;
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void Inventory(List<GooglePurchase> owned, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, skus); }
	internal static void PurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void ConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }

	internal static void Reset()
	{
		billingNotSupportedEvent = null; billingSupportedEvent = null; queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null; purchaseFailedEvent = null; purchaseCompleteAwaitingVerificationEvent = null;
		purchaseSucceededEvent = null; consumePurchaseFailedEvent = null; consumePurchaseSucceededEvent = null;
	}
}

/// <summary>Billing that answers unpaid: a purchase always fails, and nothing is owned unless a
/// test's own call to addOwnedProduct says so.</summary>
public static class GoogleIAB
{
	static readonly List<string> owned = new List<string>();
	public static string publicKey;

	public static void enableLogging(bool shouldEnable) { }

	public static void init(string publicKey)
	{
		GoogleIAB.publicKey = publicKey;
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		var purchases = owned.ConvertAll(id => new GooglePurchase { productId = id });
		var infos = new List<GoogleSkuInfo>();
		foreach (string id in skus) infos.Add(new GoogleSkuInfo { productId = id, title = id, description = "", price = "" });
		GoogleIABManager.Inventory(purchases, infos);
	}

	public static void purchaseProduct(string sku) { GoogleIABManager.PurchaseFailed("unpaid: " + sku); }
	public static void consumeProduct(string sku) { GoogleIABManager.ConsumeFailed("not owned: " + sku); }
	public static void consumeProducts(string[] skus) { foreach (string sku in skus) consumeProduct(sku); }

	/// <summary>Stand-in only, for a test's own call: the store now reports this product as owned.</summary>
	public static void addOwnedProduct(string sku) { owned.Add(sku); }

	internal static void Reset() { owned.Clear(); publicKey = null; }
}

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;

	internal static void LoggedIn(string user) { if (loginSucceededEvent != null) loginSucceededEvent(user); }
	internal static void RequestFinished(object result) { if (requestDidFinishEvent != null) requestDidFinishEvent(result); }

	internal static void Reset() { loginSucceededEvent = null; loginFailedEvent = null; requestDidFinishEvent = null; requestDidFailEvent = null; }
}

/// <summary>Signs in at once and keeps the last status posted and the image sent with it.</summary>
public static class TwitterAndroid
{
	static bool loggedIn;
	public static string lastStatus;
	public static byte[] lastImage;

	public static void init(string consumerKey, string consumerSecret) { }
	public static bool isLoggedIn() { return loggedIn; }

	public static void showLoginDialog()
	{
		loggedIn = true;
		TwitterManager.LoggedIn("LocalUser");
	}

	public static void postStatusUpdate(string status) { postStatusUpdate(status, null); }

	public static void postStatusUpdate(string status, byte[] image)
	{
		// Nothing is posted to Twitter. The status and image are kept, and the finish event
		// carries the status text itself rather than a response from the service.
		lastStatus = status;
		lastImage = image;
		TwitterManager.RequestFinished(status);
	}

	internal static void Reset() { loggedIn = false; lastStatus = null; lastImage = null; }
}
