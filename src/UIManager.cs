/*
 * Drives the NGUI interface. The object persists across scenes, waits for the game manager to
 * reach LOAD_UI, loads the panel prefabs under the UICamera child, and then asks the game manager
 * for LOAD_GAME. After that, each game-state change is mapped to a UIState. AttemptUITransition
 * hides the panels of the current state and shows those of the new one, and nested switches on the
 * pair of states decide what stays, such as the vignette and the backdrop. Popups and the
 * connecting panel set flags that the back key checks before it acts on the state; popups also
 * freeze time.
 */
using UnityEngine;
using System.Collections;

// Master UI Manager and Local Variables
public class UIManager : MonoBehaviour
{
	/// <summary>
	/// UI-side states. Most mirror GameManager states through OnGameStateChanged; NULL is set in
	/// Awake before any panel is shown.
	/// </summary>
	public enum UIState
	{
		NULL,
		MENU,
		SETTINGS,
		GAME,
		PAUSED,
        TUTORIAL,
        GAME_OVER,
		DEATH,
        RESULTS,
        ENDGAME,
	}
	
	// Panels
	private _PanelBase _pnlBackdrop;
	/// <summary>
	/// Every panel stays null until DelayedLoadUI runs, so the back key, popups and transitions
	/// depend on it having finished.
	/// </summary>
	private _PanelBase _pnlResults;
	private _PanelBase _pnlMenu;
	private _PanelBase _pnlSettings;
	private _PanelBase _pnlHUD;
	private _PanelBase _pnlPause;
	private _PanelBase _pnlDeath;
	private _PanelBase _pnlTutorial;
	private _PanelBase _pnlSplash;
	private _PanelBase _pnlPopup;
	private _PanelBase _pnlConnect;
	private _PanelBase _pnlVignette;

	// Public values
	public static Color ColorDefault = new Color(243.0f/255.0f, 95.0f/255.0f, 30.0f/255.0f);
	/// <summary>
	/// Components are written as 0 to 255 and divided by 255 to fit Color's 0 to 1 range; alpha
	/// defaults to 1.
	/// </summary>
	public static Color ColorSelected = new Color(139.0f/255.0f, 239.0f/255.0f, 52.0f/255.0f);
	public static Color ColorCancel = new Color(189.0f/255.0f, 0.0f/255.0f, 0.0f/255.0f);
	public static Color ColorDisabled = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public bool PopupActive 
	{ 
		get { return _popupActive; }
	}

	/// <summary>
	/// Set by ShowPopup and cleared by HidePopup. While it is true, the back key closes the popup
	/// instead of acting on the state.
	/// </summary>
	private bool _popupActive = false;
	/// <summary>
	/// Set by ShowConnecting and cleared by HideConnecting. While it is true, the back key is
	/// ignored entirely.
	/// </summary>
	private bool _connectActive = false;
	private static Vector4 _relativeBounds;
	private static Vector4 _relativeSize;
	private static float _activeHeight;
	private static UIState _state;

	public static Vector4 RelativeBounds 
	{ 
		get { return _relativeBounds; }
	}
	public static Vector4 RelativeSize 
	{ 
		get { return _relativeSize; }
	}
	public static float ActiveHeight 
	{ 
		get { return _activeHeight; }
	}
	public static UIState State
	{ 
		get { return _state; }
	}

	// Manager instance
	public static UIManager Instance
	{
		get { return _instance; }
	}
	private static UIManager _instance;

	// Called when loaded into new level
	private void Awake()
	{
		// Set Instance
		_instance = this;
		// The state starts at NULL, which TransitionUIOff has no case for, so the first transition
		// hides nothing.
		_state = UIState.NULL;

		// Initial Locale
		Localization.language = "en_US";

		// Calculate Relative Bounds
		GetRelativeBounds();
		
		// Ensure this manager exists across all scenes
		GameObject.DontDestroyOnLoad(this.gameObject);
		
		// Add Event Handlers
		GameManager.OnGameStateChangedEvent += OnGameStateChanged;
	}
	
	// Called when destroyed
	void OnDestroy()
	{
		// Remove Event Handlers
		GameManager.OnGameStateChangedEvent -= OnGameStateChanged;
	}

	private void Start()
	{
		// The coroutine is started by its name string, so the name must match DelayedStart
		// exactly.
		StartCoroutine("DelayedStart");
	}

	private IEnumerator DelayedStart()
	{
		// Wait
		while (!GameManager.Instance) yield return 0;
		while (GameManager.State != GameManager.GameState.LOAD_UI) yield return 0;

		// This is called directly because Unity does not send OnLevelWasLoaded for the scene the
		// object starts in. Later loads send it, since DontDestroyOnLoad keeps the object alive.
		OnLevelWasLoaded(Application.loadedLevel);
	}

	private void OnLevelWasLoaded(int level)
	{
		// Ensure the local instance still exists
		if (_instance == null) return;
		
		// Handle specific level actions
		switch(Application.loadedLevel)
		{
		// Intro scene
		case 0:
			// For scene index 0, this waits one frame and loads the scene named Main; that load
			// calls this method again with index 1.
			StartCoroutine("DelayedLoadIntro");
			break;
		
		// Main scene
		case 1:
			// For scene index 1, this builds every panel, and that in turn requests LOAD_GAME.
			StartCoroutine("DelayedLoadUI");
			break;
		}
	}

	// Load Intro Screen
	private IEnumerator DelayedLoadIntro()
	{
		yield return 0;
		Application.LoadLevel("Main");
	}

	// Load UI and its initial state
	private IEnumerator DelayedLoadUI()
	{
		// Parent object
		GameObject parent = transform.FindChild("UICamera").gameObject;

		// Load Methods
		_pnlMenu = LoadPanel("Prefabs/UI/PanelMenu", parent);
		_pnlResults = LoadPanel("Prefabs/UI/PanelResults", parent);
		_pnlSettings = LoadPanel("Prefabs/UI/PanelSettings", parent);
		_pnlHUD = LoadPanel("Prefabs/UI/PanelHUD", parent);
		_pnlPause = LoadPanel("Prefabs/UI/PanelPause", parent);
		_pnlBackdrop = LoadPanel("Prefabs/UI/PanelBackdrop", parent);
		_pnlDeath = LoadPanel("Prefabs/UI/PanelDeath", parent);
		_pnlTutorial = LoadPanel("Prefabs/UI/PanelTutorial", parent);
		_pnlSplash = LoadPanel("Prefabs/UI/PanelSplash", parent);
		_pnlConnect = LoadPanel("Prefabs/UI/PanelConnect", parent);
		_pnlPopup = LoadPanel("Prefabs/UI/PanelPopup", parent);
		_pnlVignette = LoadPanel("Prefabs/UI/PanelVignette", parent);

		// Transition UI Elements
		yield return 0;
		// The one-frame wait lets the new panels start before the game advances.
		GameManager.Instance.AttemptChangeState(GameManager.GameState.LOAD_GAME);
	}

	// Panel Loading Methods
	private _PanelBase LoadPanel(string path, GameObject parent)
	{
		// The prefab is loaded by its Resources path, NGUITools.AddChild instantiates it under
		// parent, and the result is that copy's _PanelBase component.
		GameObject loadedObject = (GameObject)Resources.Load(path, typeof(GameObject));
		GameObject loadedInstance = NGUITools.AddChild(parent, loadedObject);
		return loadedInstance.GetComponent<_PanelBase>();
	}

	// Update
	private void Update()
	{
		// Back Input
		if (Input.GetKeyDown(KeyCode.Escape)) OnInputBack();
	}

	// Pressing back in Android
	private void OnInputBack()
	{
		// Ignore back if still connecting
		if (_connectActive) return;

		// Dismiss the active popup
		if (_popupActive)
		{
			// Back closes the popup through its button handler with false and returns, so the same
			// key press never also changes state.
			_pnlPopup.GetComponent<PanelPopup>().OnButton_Override(false);
			return;
		}

		// States with no case here, such as TUTORIAL, DEATH, RESULTS and GAME_OVER, ignore the
		// back key.
		switch(_state)
		{
		// In Action -> Pause
		case UIState.GAME:
			// The request goes through the game manager; the UI itself switches to PAUSED only
			// when OnGameStateChanged receives the new state.
			GameManager.Instance.AttemptChangeState(GameManager.GameState.PAUSED);
			AudioManager.Instance.PlayAudio(AudioManager.SFXType.UI, "Forward");
			break;
		
		// In Menus -> Quit
		case UIState.MENU:
		case UIState.PAUSED:
		case UIState.ENDGAME:
			ShowPopup("PopupQuitTitle", "PopupQuitInfo", OnPopup_Exit);
			AudioManager.Instance.PlayAudio(AudioManager.SFXType.UI, "Forward");
			break;
			
		// Settings -> Menu
		case UIState.SETTINGS:
			// Settings opened while the game is in ENDGAME returns to the results screen;
			// otherwise it returns to the menu.
			AttemptUITransition(GameManager.State == GameManager.GameState.ENDGAME ? UIState.ENDGAME : UIState.MENU);
			AudioManager.Instance.PlayAudio(AudioManager.SFXType.UI, "Back");
			break;
		}
	}

	// Exit Popup
	private void OnPopup_Exit(bool exit)
	{
		if (exit) Application.Quit();
	}

	// UI Transition Methods
	// ---------------------------------------------------------------------------
	public void AttemptUITransition(UIState newState)
	{
		// Transition UI Elements
		TransitionUIOff(_state, newState);
		// Both calls run before _state is updated, so each receives the old state as prevState,
		// and the old panels are hidden before the new ones are shown.
		TransitionUIOn(_state, newState);

		// Update State
		_state = newState;
	}

	private void TransitionUIOff(UIState prevState, UIState newState)
	{
		switch(prevState)
		{
		// Disable main menu
		case UIState.MENU:
			_pnlMenu.Disable(false);
			_pnlSplash.Disable(false);
			// The vignette is switched off only when going to GAME. For SETTINGS and TUTORIAL it
			// stays on and only its splash is hidden.
			switch(newState)
			{
			case UIState.GAME:
				_pnlVignette.Disable(false);
				break;

			case UIState.SETTINGS:
			case UIState.TUTORIAL:
				_pnlVignette.GetComponent<PanelVignette>().HideSplash(prevState);
				break;
			}
			break;
		// Disable settings
		case UIState.SETTINGS:
			_pnlSettings.Disable(false);
			// Going back to the menu clears the backdrop; any other target leaves it as it is.
			switch(newState)
			{
			// Hide Backdrop
			case UIState.MENU:	PanelBackdrop.Instance.SetPanelAlpha(0.0f); break;
			}
			break;
		// Disable HUD 
		case UIState.GAME:
			_pnlHUD.Disable(false);
			break;
		// Disable Death Panel
		case UIState.RESULTS:
			_pnlDeath.Disable(false);
			break;
		// Disable Tutorial Panel
		case UIState.TUTORIAL:
			_pnlTutorial.Disable(false);
			switch(newState)
			{
			// Disable Vigneette
			case UIState.GAME:	_pnlVignette.Disable(false); break;
			}
			break;
		
		// Disable pause
		case UIState.PAUSED:
			_pnlPause.Disable(false);
			// Going from pause to the tutorial keeps the pause backdrop; any other target clears
			// it.
			switch(newState)
			{
			case UIState.TUTORIAL:
				break;
			default:
				PanelBackdrop.Instance.SetPanelAlpha(0.0f);
				break;
			}
			break;

		// Disable Results
		case UIState.ENDGAME:
			_pnlResults.Disable(false);
			_pnlMenu.Disable(false);
			switch(newState)
			{
			// Hide Backdrop
			case UIState.GAME:
				// Going from ENDGAME to GAME hides the vignette and sets the backdrop alpha to 0,
				// passing 1.0 as a second argument.
				_pnlVignette.Disable();
				PanelBackdrop.Instance.SetPanelAlpha(0.0f, 1.0f);
				break;
			// Hide Results
			case UIState.SETTINGS:
				_pnlVignette.GetComponent<PanelVignette>().HideSplash(prevState);
				break;
			}
			break;
		}
	}

	private void TransitionUIOn(UIState prevState, UIState newState)
	{
		// GAME_OVER and NULL have no case here, so entering them shows no panel.
		switch(newState)
		{
		// Enable main menu
		case UIState.MENU:
			// Coming from SETTINGS, the vignette was left on, so only the menu is enabled; from
			// any other state the vignette is enabled too.
			switch(prevState)
			{
			case UIState.SETTINGS:
				_pnlMenu.Enable(true);
				break;
			default:
				_pnlMenu.Enable(false);
				_pnlVignette.Enable(false);
				break;
			}
			_pnlSplash.Enable(false);
			// The splash is shown on every entry into MENU, which undoes the HideSplash done when
			// leaving for SETTINGS or TUTORIAL.
			_pnlVignette.GetComponent<PanelVignette>().ShowSplash(newState);
			break;
		// Enable settings
		case UIState.SETTINGS:
			_pnlSettings.Enable(false);
			break;
		// Enable HUD 
		case UIState.GAME:
			_pnlHUD.Enable(false);
			break;
		// Enable Death Panel
		case UIState.DEATH:
			_pnlDeath.Enable();
			_pnlVignette.Enable(false);
			_pnlVignette.GetComponent<PanelVignette>().ShowSplash(newState);
			break;
		// Enable tutorial
		case UIState.TUTORIAL:
			_pnlTutorial.Enable(false);
			break;
		// Enable Pause
		case UIState.PAUSED:
			_pnlPause.Enable(false);
			// The backdrop alpha is 0.6 while paused. TransitionUIOff clears it on leaving PAUSED,
			// except when the target is TUTORIAL.
			PanelBackdrop.Instance.SetPanelAlpha(0.6f);
			break;
			
		// Enable results
		case UIState.RESULTS:
			_pnlResults.Enable(false);
			break;
		// Enable Results
		case UIState.ENDGAME:
			// Returning from SETTINGS re-enables the menu, results and splash that were hidden on
			// the way there. From other states only the menu is enabled, and the results panel
			// shown by RESULTS stays up.
			switch(prevState)
			{
			case UIState.SETTINGS:
				_pnlMenu.Enable(true);
				_pnlResults.Enable(true);
				_pnlVignette.GetComponent<PanelVignette>().ShowSplash(newState);
				break;

			default:
				_pnlMenu.Enable(false);
				break;
			}
			break;
		}
	}

	// Popups
	public void ShowPopup(string titleKey, string infoKey, PanelPopup.PopupCallback callback = null)
	{
		// Pause game
        Time.timeScale = 0.0f;

		// Time is frozen before the popup shows, so gameplay stops behind every popup, including
		// the quit popup opened from the menus.
		_popupActive = true;
		_pnlPopup.Enable(true);
		_pnlPopup.GetComponent<PanelPopup>().ShowPopup(titleKey, infoKey, callback);
	}

	public void HidePopup(bool instant)
	{
		// The instant flag is passed straight to the panel's Disable.
		_pnlPopup.Disable(instant);
		_popupActive = false;
        // A popup closed over the pause screen leaves time at zero; in any other state time
        // resumes at normal speed.
        if (GameManager.State != GameManager.GameState.PAUSED)
        {
            Time.timeScale = 1.0f;
        }
	}

	public void ShowConnecting(string info = "")
	{			
		// Enable runs only while the panel is inactive, so repeated calls just update the message.
		if (!_pnlConnect.gameObject.activeSelf) _pnlConnect.Enable();
		_pnlConnect.GetComponent<PanelConnect>().ShowConnecting(info);
		_connectActive = true;
	}

	public void HideConnecting()
	{
		_pnlConnect.Disable();
		_connectActive = false;
	}

	// Game state events
	// ---------------------------------------------------------------------------
	private void OnGameStateChanged( GameManager.GameState prevState, GameManager.GameState newState ) 
	{
		// GameManager states with no case here, such as LOAD_UI and LOAD_GAME, leave the UI
		// unchanged.
		switch(newState)
		{
		// Send to the main menu
		case GameManager.GameState.MENU:
			AttemptUITransition(UIState.MENU);
			break;

		// Send to the HUD
		case GameManager.GameState.GAME:
			AttemptUITransition(UIState.GAME);
			break;
		//Send to the pause panel
		case GameManager.GameState.PAUSED:
			AttemptUITransition(UIState.PAUSED);
			break;
		// Send to the death panel
		case GameManager.GameState.DEATH:
			AttemptUITransition(UIState.DEATH);
			break;

		// Send to the tutorial panel
		case GameManager.GameState.TUTORIAL:
			AttemptUITransition(UIState.TUTORIAL);
			break;
		// Send To GAME_OVER
		case GameManager.GameState.GAME_OVER:
			AttemptUITransition(UIState.GAME_OVER);
			break;
		// Send to the results panel
		case GameManager.GameState.ENDGAME:
			AttemptUITransition(UIState.ENDGAME);
			break;
			
		case GameManager.GameState.RESULTS:
			AttemptUITransition(UIState.RESULTS);
			break;
		}
	}

	// Relative Bounds
	// ---------------------------------------------------------------------------
	private void GetRelativeBounds()
	{
		// Get Aspect Ratio
		float w = Screen.width;
		float h = Screen.height;
		_activeHeight = GetComponent<UIRoot>().activeHeight;
		float activeHeight = _activeHeight;
		// Width follows the screen aspect at NGUI's fixed active height. For example, a 1920 by
		// 1080 screen with activeHeight 720 gives 1920/1080*720 = 1280.
		float activeWidth = w/h*activeHeight;

		// Save Values
		_relativeBounds.Set(activeWidth * -0.5f, activeHeight * 0.5f, activeWidth * 0.5f, activeHeight * -0.5f);
		// Bounds hold left, top, right and bottom around the centre, here (-640, 360, 640, -360).
		// The Vector2 size (1280, 720) is stored as a Vector4 with z and w set to 0.
		_relativeSize = new Vector2(Mathf.RoundToInt(activeWidth), Mathf.RoundToInt(activeHeight));
	}
}
