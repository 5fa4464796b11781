/*
 * Plays lightning flashes with a thunder sound in the background. While the UI is in the menu or
 * end-game state, a countdown triggers a flash and then rerolls a random 10–15 second delay. Game
 * state changes reset the countdown, and callers can also trigger a flash directly.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BackgroundManager : MonoBehaviour 
{
	// ANIMATIONS
	public Animator anim;
	
	// TIME CONSTANTS
	private const float TIME_FLASH_START 	= 3.0f;
	/// <summary>
	/// The range in seconds between automatic flashes. Random.Range with float arguments can return
	/// either end.
	/// </summary>
	private const float TIME_FLASH_MIN		= 10.0f;
	private const float TIME_FLASH_MAX		= 15.0f;

	// ANIMATION CLIPS
	private const string ANIM_FLASH_TOP		= "Lightning_Top";
	private const string ANIM_FLASH_BOTTOM	= "Lightning_Bottom";
		
	// TIMERS
	private float timerFlash;
	
	// SINGLETON
	private static BackgroundManager _instance;
	
	public static BackgroundManager Instance { get { return _instance; } }
		
	
	#region Initialization
	/// <summary>
	/// Subscribes here and unsubscribes in OnDestroy, so a destroyed instance no longer receives
	/// state changes.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		GameManager.OnGameStateChangedEvent += OnGameStateChanged;
	}
	
	private void OnDestroy()
	{
		GameManager.OnGameStateChangedEvent -= OnGameStateChanged;
	}
	#endregion
	
	
	#region Public Functions
	public void PlayBackgroundFlash(bool top)
	{
		string s = top ? ANIM_FLASH_TOP : ANIM_FLASH_BOTTOM;
		// Playing on layer 0 from normalized time 0 restarts the clip even if it is already
		// running.
		anim.Play(s, 0, 0.0f);
		AudioManager.Instance.PlayAudio(AudioManager.SFXType.ENVIRONMENT, "Thunder", false);
	}

	public void PlayFullFlash(UIManager.UIState state)
	{
		anim.Play(ANIM_FLASH_TOP, 0, 0.0f);
		PanelVignette.Instance.PlayFlash(state);
		AudioManager.Instance.PlayAudio(AudioManager.SFXType.ENVIRONMENT, "Thunder", false);
	}
	#endregion
	
	#region Private Functions
	/// <summary>
	/// The countdown runs only in MENU and ENDGAME and is held in every other state. It uses scaled
	/// deltaTime, so it also stops while Time.timeScale is 0.
	/// </summary>
	private void Update()
	{
		switch(UIManager.State)
		{
			case UIManager.UIState.MENU:
			case UIManager.UIState.ENDGAME:
				timerFlash -= Time.deltaTime;
				if(timerFlash <= 0.0f)
				{
					anim.Play(ANIM_FLASH_TOP, 0, 0.0f);
					PanelVignette.Instance.PlayFlash(UIManager.State);
					timerFlash = Random.Range(TIME_FLASH_MIN, TIME_FLASH_MAX);
					AudioManager.Instance.PlayAudio(AudioManager.SFXType.ENVIRONMENT, "Thunder", false);
				}
			break;
		}
	}
	
	private void OnGameStateChanged(GameManager.GameState prevState, GameManager.GameState newState)
	{
		switch(newState)
		{
			case GameManager.GameState.MENU:
				// The first menu after the game loads flashes after 3 seconds, while later menu
				// entries wait a random 10–15 seconds.
				if(prevState == GameManager.GameState.LOAD_GAME)
					timerFlash = TIME_FLASH_START;
				else
					timerFlash = Random.Range(TIME_FLASH_MIN, TIME_FLASH_MAX);
			break;
			case GameManager.GameState.ENDGAME:
				timerFlash = Random.Range(TIME_FLASH_MIN, TIME_FLASH_MAX);
			break;
		}
	}
	#endregion
}
