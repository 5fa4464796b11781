/*
 * Wraps Google Play Games sign-in, leaderboard and achievement reporting, with a timeout and a
 * one-shot callback. AuthenticateUser stores the callback, starts a timeout coroutine, shows a
 * connecting dialog and asks for sign-in. The result can come from the sign-in success or failure
 * events, from the timeout, or at once if the player is already signed in. Each of these ends in
 * ProcessAuthentication. On success it uploads the saved high score and unlocked achievements,
 * then hides the dialog and fires the callback. Initialize must run before any of this, because it
 * sets the shared instance and hooks the events.
 */
using UnityEngine;
using System;
using System.Collections;
using Prime31;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour
{
	// Constants
	private const float TIME_AUTH = 10.0f;
	
	// Callback delegate
	public delegate void AuthComplete(bool success);
	/// <summary>
	/// Held until DelayedAuthenticate invokes it and sets it back to null, so a second
	/// AuthenticateUser call made before that replaces the first caller's callback.
	/// </summary>
	private static AuthComplete _authComplete;

	// Timing
	private static float _authTime;
	
	// Google + Ids
	public static string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

	// Singleton
	private static AchievementManager _instance;

	/// <summary>
	/// Maps unlock indices from the save data to achievement ids. An index with no key here is
	/// skipped when reporting, for example index 1, which every new save starts with.
	/// </summary>
	private static Dictionary<int, string> ACHIEVEMENT_LOOKUP = new Dictionary<int, string>()
	{
		{2, "YOUR_ACHIEVEMENT_ID_2"},
		{3, "YOUR_ACHIEVEMENT_ID_3"},
		{4, "YOUR_ACHIEVEMENT_ID_4"},
		{5, "YOUR_ACHIEVEMENT_ID_5"},
		{7, "YOUR_ACHIEVEMENT_ID_7"},
		{6, "YOUR_ACHIEVEMENT_ID_6"}
	};

	public enum ReportError
	{
		/// <summary>
		/// Returned when the request was sent, meaning no error.
		/// </summary>
		NULL,
		INVALID,
		OFFLINE,
		UNINITIALIZED
	}
	
	// Static get
	public static AchievementManager Instance { get { return _instance; } }

	
	#region Initialization
	public void Initialize()
	{
		// The instance is set here rather than in Awake, so the static reporters return
		// UNINITIALIZED until GameManager calls this.
		_instance = this;
		GPGManager.authenticationSucceededEvent += OnAchievementLoginSuccess;
		GPGManager.authenticationFailedEvent += OnAchievementLoginFailure;
		GPGManager.submitScoreSucceededEvent += submitScoreSucceededHandler;
		GPGManager.submitScoreFailedEvent += submitScoreFailedHandler;
		PlayGameServices.enableDebugLog(Debug.isDebugBuild);

		Debug.Log("AchievementManager Initialized!");
	}
	
	/// <summary>
	/// When the app resumes and no purchase is in progress, this tries silent sign-in. Its result
	/// arrives through the same events and so reaches ProcessAuthentication, which fires any
	/// pending callback.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		// Coming back from pause - attempt to auth again
		if(!paused && !IAP.IAPActive)
		{
			PlayGameServices.attemptSilentAuthentication();
		}
	}
	
	private void OnDestroy()
	{
		GPGManager.authenticationSucceededEvent -= OnAchievementLoginSuccess;
		GPGManager.authenticationFailedEvent -= OnAchievementLoginFailure;
		GPGManager.submitScoreSucceededEvent -= submitScoreSucceededHandler;
		GPGManager.submitScoreFailedEvent -= submitScoreFailedHandler;	
	}
	#endregion
	
	#region Authentication
	public void AuthenticateUser(AuthComplete authComplete)
	{
		_authComplete = authComplete;
		if(!IsUserAuthenticated("Authentication"))
		{
			StartCoroutine("DelayedAuthenticateTimer");		
			UIManager.Instance.ShowConnecting("ConnectGooglePlay");
			PlayGameServices.authenticate();
		}
		else
		{
			ProcessAuthentication(true);
		}
	}
	
	/// <summary>
	/// An exception from the sign-in check counts as not signed in. The reason text is used only in
	/// the log line.
	/// </summary>
	public static bool IsUserAuthenticated(string reason)
	{
		bool auth = false;
		try
		{
			auth = PlayGameServices.isSignedIn();
		}
		catch(Exception ex)
		{
			Debug.LogWarning("IsUserAuthenticated isSignedIn exception: " + ex.ToString());
			auth = false;
		}
		
		if(auth)
		{
			Debug.Log("User IS Authenticated for: " + reason);
		}
		else
		{
			Debug.Log("User NOT Authenticated for: " + reason);
		}
		return auth;
	}
	#endregion
	
	#region Leaderboards
	public static bool ShowLeaderboardUI()
	{
		if(IsUserAuthenticated("ShowLeaderboardUI"))
		{
			PlayGameServices.showLeaderboard(LEADERBOARD_ID);
			return true;
	   }
		return false;
	}
	
	/// <summary>
	/// Returns UNINITIALIZED before Initialize has run, OFFLINE when not signed in, and NULL once
	/// the score is submitted. The outcome of the submission arrives later through the submit-score
	/// events, which only log it.
	/// </summary>
	public static ReportError ReportLeaderboardScore(int score)
	{
		// Check for valid state. Sometimes the app and attempt to call this before
		// when initialized - this is just an attempt to limit that
		if(_instance == null)
			return ReportError.UNINITIALIZED;

		if(IsUserAuthenticated("Report Leaderboard Score"))
		{
			PlayGameServices.submitScore(LEADERBOARD_ID, score, string.Empty);
		}
		else
		{
			return ReportError.OFFLINE;
		}
		return ReportError.NULL;
	}

	public static ReportError ReportAllAchievements()
	{
		// Check for valid state. Sometimes the app and attempt to call this before
		// when initialized - this is just an attempt to limit that
		if(_instance == null)
			return ReportError.UNINITIALIZED;

		if(IsUserAuthenticated("Report Achievements"))
		{
			int index = 0;
			// Walks every unlocked index in save order and unlocks the achievement mapped to each
			// one that has an entry in the lookup.
			for(int i = 0; i < GameManager.SaveData.PlayerUnlocks.Count; i++)
			{
				index = GameManager.SaveData.PlayerUnlocks[i];
				if(ACHIEVEMENT_LOOKUP.ContainsKey(index))
				{
					PlayGameServices.unlockAchievement(ACHIEVEMENT_LOOKUP[index], false);
				}
			}
		}
		else
		{
			return ReportError.OFFLINE;
		}
		return ReportError.NULL;
	}
	#endregion
	
	#region Google+ Delegates
	private void ProcessAuthentication(bool success)
	{
		// Stopping the timeout first keeps it from reporting failure after a real result. If the
		// timeout fires first and a success event arrives later, this runs again, but the callback
		// has already been cleared, so the caller is told only once.
		StopCoroutine("DelayedAuthenticateTimer");
		
		if(success)
		{
			Debug.Log("User authenticated!");
		}
		else
		{
			Debug.Log("Failed to authenticate");
		}

		// On success, upload our score and achievements
		if(success)
		{
			// A high score of 0 means nothing has been earned yet, so no score is submitted.
			if(GameManager.SaveData.HighScore > 0)
			{
				ReportLeaderboardScore(GameManager.SaveData.HighScore);
			}
			ReportAllAchievements();
		}

		_instance.StartCoroutine("DelayedAuthenticate", success);
	}
	
	/// <summary>
	/// Success waits half a second before hiding the dialog, while failure waits a single frame.
	/// </summary>
	private IEnumerator DelayedAuthenticate(bool success)
	{
		// Add a bit of delay so that the connecting dialog doesn't dismiss too fast
		// This is a purely aesthetic choice
		if(success)
			yield return new WaitForSeconds(0.50f);
		else
			yield return 0;
		
		UIManager.Instance.HideConnecting();
		if(_authComplete != null)
		{
			_authComplete(success);
			_authComplete = null;
		}
	}
	
	/// <summary>
	/// After TIME_AUTH seconds with no sign-in result, this reports failure.
	/// </summary>
	private IEnumerator DelayedAuthenticateTimer()
	{
		// Wait for some time to pass and just kill attempting to auth
		yield return new WaitForSeconds(TIME_AUTH);
		ProcessAuthentication(false);
	}
	
	void OnAchievementLoginSuccess(string str)
	{
		Debug.Log("Achievement Login success: " + str);
		ProcessAuthentication(true);
	}
	
	void OnAchievementLoginFailure(string str)
	{
		Debug.Log("Achievement Login failure: " + str);
		ProcessAuthentication(false);
	}
	
	void submitScoreFailedHandler(string leaderboardId, string error)
	{
		Debug.LogError("## Submit score failed : leaderboardId: " + leaderboardId);
	}
	
	void submitScoreSucceededHandler(string leaderboardId, Dictionary<string,object> GPGScoreReport)
	{
		Debug.Log("## Submit score succeeded : leaderboardId: " + leaderboardId);
	}
	#endregion
}
