/*
 * Bootstraps the game and owns its state machine, and the object persists across scene loads.
 * Start creates the save and config holders, then DelayedStart spreads the setup across frames. In
 * order, it loads the unlock table, loads the save and waits for it, sets up the services, loads
 * audio and purchases, caches an ad, moves to LOAD_UI, and shows the banner. AttemptChangeState
 * applies pause, music and rating side effects, then broadcasts the previous and new state to
 * subscribers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using DarkTonic.MasterAudio;

/// <summary>
/// Read-only game configuration, holding the unlock table read from Resources/Config/Unlocks.
/// </summary>
public class PersistentData
{
	// Unlocks
	public Unlockable[] Unlocks;
}

public class GameManager : MonoBehaviour 
{
	// Constants
	private static string _version = "0.9";

	// Events
	public static Action<GameState, GameState> OnGameStateChangedEvent;
	
	// Data
	private static GameState _state;
	private static PlayerSaveData _saveData;
	private static PersistentData _persistentData;

	// Singleton
	private static GameManager _instance;

	public static GameState State { get { return _state; } }
	
	public static PlayerSaveData SaveData { get { return _saveData; } }

	public static PersistentData PersistentData { get { return _persistentData; } }
	
	public static string Version { get { return _version; } }

	public static GameManager Instance { get { return _instance; } }


	public enum GameState
	{
		NULL,
		LOAD_UI,
		LOAD_GAME,
		MENU,
		OPTIONS,
		GAME,
		PAUSED,
		TUTORIAL,
		GAME_OVER,
		DEATH,
		RESULTS,
		ENDGAME
	}
	
	#region Initialization
	private void Awake()
	{
		_instance = this;
		_state = GameState.NULL;
		
		// Our game runs at 30 fps
		Application.targetFrameRate = 30;
		
		// Make us persist
		DontDestroyOnLoad(gameObject);
	}
	
	private void OnDestroy()
	{
		IAP.ShutdownIAP();
	}
	
	private void Start()
	{
		// Both holders must exist before DelayedStart, because it fills them.
		_saveData = new PlayerSaveData();
		_persistentData = new PersistentData();
		StartCoroutine("DelayedStart");
	}
	
	private IEnumerator DelayedStart()
	{
		yield return 0;
		// The unlock table is loaded before the save, because unlock checks and reporting read it.
		LoadPersistentData();
		
		yield return 0;
		_saveData.Load();
		
		// LoadLocal sets Loaded even when loading fails, so this wait always ends after Load.
		while(!_saveData.Loaded)
		{
			yield return 0;
		}
		
		// Runs after the save has loaded, so the AchievementManager callbacks can read the high
		// score and unlocks.
		GetComponent<AchievementManager>().Initialize();
		AdManager.Initialize();
		AnalyticsManager.Initialize();
		SocialManager.Initialize();
		AudioManager.Instance.LoadAudio();
		
		yield return 0;
		IAP.InitIAP();
		
		yield return 0;
		
		// Initialize Ad Cache
		AdManager.CacheAd_ChartboostAd(CBLocation.GameOver);
		
		yield return 0;
		AttemptChangeState(GameState.LOAD_UI);
		
		// Attempt to initialize AdMob
		yield return 0;
		AdManager.AttemptShowBanner();
	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// A request for the current state does nothing. The side effects run before _state is updated,
	/// so the checks for PAUSED and LOAD_GAME see the state being left. For example, PAUSED to GAME
	/// restores the time scale and audio.
	/// </summary>
	public void AttemptChangeState(GameState state)
	{
		// Don't try to change if we're already in that state
		if(_state == state)
			return;
		
		switch(state)
		{
			case GameState.PAUSED:
				Time.timeScale = 0.0f;
				AudioManager.Instance.PauseAudio(true);
			break;
			case GameState.GAME:
				if(_state == GameState.PAUSED)
				{
					Time.timeScale = 1.0f;
					AudioManager.Instance.PauseAudio(false);
				}
				AudioManager.Instance.PlayMenuMusic(false, 1.0f);
				AudioManager.Instance.PlayAudio(AudioManager.SFXType.UI, "Intro", false);
			break;
			case GameState.MENU:
				if(_state == GameState.LOAD_GAME)
				{
					AudioManager.Instance.PlayMenuMusic(true, 1.0f);
					AdManager.AttemptShowRateUs();
				}
			break;
		}
		
		GameState prevState = _state;
		_state = state;
		// Subscribers receive the previous state and the new state.
		if(OnGameStateChangedEvent != null)
			OnGameStateChangedEvent(prevState, _state);
	}
		
	#endregion
	
	#region Private Functions
	/// <summary>
	/// Deserialized integers arrive as long, so each one is cast through long to int. Missing
	/// fields default to roster 0, index 1, high 0 and total 0, and a missing "unlocks" list gives
	/// an empty table.
	/// </summary>
	private void LoadPersistentData()
	{
		TextAsset asset = Resources.Load("Config/Unlocks", typeof(TextAsset)) as TextAsset;
		Dictionary<string, object> dict = Json.Deserialize(asset.text) as Dictionary<string, object>;
		
		List<object> unlocks = dict.ContainsKey("unlocks") ? (dict["unlocks"] as List<object>) : null;
		Dictionary<string, object> unlock = null;
		if(unlocks != null)
		{
			Unlockable u = null;
			_persistentData.Unlocks = new Unlockable[unlocks.Count];
			for(int i = 0; i < unlocks.Count; i++)
			{
				unlock = unlocks[i] as Dictionary<string, object>;
				u = new Unlockable();
				u.roster = unlock.ContainsKey("roster") ? (int)((long)unlock["roster"]) : 0;
				u.index = unlock.ContainsKey("index") ? (int)((long)unlock["index"]) : 1;
				u.reqHigh = unlock.ContainsKey("high") ? (int)((long)unlock["high"]) : 0;
				u.reqTotal = unlock.ContainsKey("total") ? (int)((long)unlock["total"]) : 0;
				_persistentData.Unlocks[i] = u;
			}
		}
		else
		{
			_persistentData.Unlocks = new Unlockable[0];
		}
	}
	#endregion
	
	#region Unity Functions
	private void OnApplicationPause(bool paused)
	{
		// Sending the app to the background in the middle of a game pauses it.
		if(paused && _state == GameState.GAME)
		{
			AttemptChangeState(GameState.PAUSED);
		}
	}
	#endregion
}
