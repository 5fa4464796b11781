/*
 * Exercises menus and audio in a booted game: the back key in each state, returning from settings,
 * splash, vignette and connecting panels, pause to tutorial, audio manager calls, one source's
 * queued crossfade, and background flashes and the effect pool.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using GameState = GameManager.GameState;
using UIState = UIManager.UIState;
using SFX = AudioManager.SFXType;

public class UiAudioTests
{
	static void Back()
	{
		// Holds Escape for a single step, then releases it, so each call is exactly one press.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Input.SetKey(KeyCode.Escape, false);
	}

	static PanelPopup Popup { get { return Game.Panel("PanelPopup").GetComponent<PanelPopup>(); } }

	[Fact]
	public void TheBackKeyInEachState()
	{
		Game.Boot();
		// In the menu, back opens a quit popup that stops time. Back again closes it without
		// quitting.
		Back();
		Assert.True(UIManager.Instance.PopupActive);
		Assert.Equal("Quit", Popup.labelTitle.text);
		Assert.Equal("Do you really want to quit?", Popup.labelInfo.text);
		Assert.Equal(0f, Time.timeScale);
		Back();
		Assert.False(UIManager.Instance.PopupActive);
		Assert.False(Game.Panel("PanelPopup").activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Application.quitRequested);

		UIManager.Instance.AttemptUITransition(UIState.SETTINGS);
		Back();
		Assert.Equal(UIState.MENU, UIManager.State);

		Game.Play();
		// In a run, back pauses with the Forward sound. Back in pause opens the quit popup, and
		// closing that popup leaves time at 0.
		Back();
		Assert.Equal(GameState.PAUSED, GameManager.State);
		Assert.Equal("Forward", Units.Source("UI").clip.name);
		Back();
		Assert.True(UIManager.Instance.PopupActive);
		Back();
		Assert.Equal(0f, Time.timeScale);

		// While connecting, back opens no popup. Once the connect panel is hidden, back opens it
		// and confirming requests a quit.
		UIManager.Instance.ShowConnecting("ConnectGooglePlay");
		Back();
		Assert.False(UIManager.Instance.PopupActive);
		UIManager.Instance.HideConnecting();
		Back();
		Popup.OnButton_Override(true);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void SettingsOpenedFromTheResultsGoBackToThem()
	{
		Game.Boot();
		Game.Play();
		// Settings opened from ENDGAME hide the results and menu panels and fade the splash to 0
		// within 0.6 s.
		Game.Player.RemoteDestroyUnit();
		Game.RunUntil(() => GameManager.State == GameState.RESULTS, 4f);
		GameManager.Instance.AttemptChangeState(GameState.ENDGAME);
		UIManager.Instance.AttemptUITransition(UIState.SETTINGS);
		Assert.False(Game.Panel("PanelResults").activeSelf);
		Assert.False(Game.Panel("PanelMenu").activeSelf);
		Engine.Run(0.6f);
		Assert.Equal(0f, PanelVignette.Instance.widgetSplash.alpha);
		// Back returns to ENDGAME rather than the menu and restores both panels.
		Back();
		Assert.Equal(UIState.ENDGAME, UIManager.State);
		Assert.True(Game.Panel("PanelResults").activeSelf);
		Assert.True(Game.Panel("PanelMenu").activeSelf);
		Assert.False(Game.Panel("PanelSettings").activeSelf);
	}

	[Fact]
	public void PanelsSplashAndConnectingText()
	{
		Game.Boot();
		// The splash is fully shown after 0.6 s in the menu. Settings hides it and fades it out
		// while the vignette stays, and in the menu the backdrop is clear.
		Engine.Run(0.6f);
		UIWidget splash = PanelVignette.Instance.widgetSplash;
		Assert.Equal(1f, splash.alpha);
		Assert.True(Game.Panel("PanelSplash").activeSelf);
		UIManager.Instance.AttemptUITransition(UIState.SETTINGS);
		Assert.True(Game.Panel("PanelSettings").activeSelf);
		Assert.False(Game.Panel("PanelSplash").activeSelf);
		Engine.Run(0.6f);
		Assert.Equal(0f, splash.alpha);
		Assert.True(Game.Panel("PanelVignette").activeSelf);
		UIManager.Instance.AttemptUITransition(UIState.MENU);
		Assert.Equal(0f, PanelBackdrop.Instance.spriteBkg.GetComponent<UIWidget>().alpha);

		// The label text comes from the key and its alpha pulses: 0.25 at 1 s, 0.5–0.7 at 1.5 s.
		// With no key the label is empty.
		UIManager.Instance.ShowConnecting("ConnectPurchase");
		UILabel info = Game.Panel("PanelConnect").GetComponent<PanelConnect>().labelInfo;
		Assert.Equal("Contacting the store...", info.text);
		Engine.Run(1f);
		Assert.Equal(0.25f, info.alpha, 2);
		Engine.Run(0.5f);
		Assert.InRange(info.alpha, 0.5f, 0.7f);
		UIManager.Instance.ShowConnecting();
		Assert.Equal("", info.text);
		UIManager.Instance.HideConnecting();
		Assert.False(Game.Panel("PanelConnect").activeSelf);
	}

	[Fact]
	public void PauseToTutorialKeepsTheBackdrop()
	{
		Game.Boot();
		Game.Play();
		// Going from pause to tutorial keeps the backdrop at 0.6. Resuming hides the tutorial and
		// shows the HUD.
		GameManager.Instance.AttemptChangeState(GameState.PAUSED);
		GameManager.Instance.AttemptChangeState(GameState.TUTORIAL);
		Engine.Run(0.6f);
		Assert.Equal(UIState.TUTORIAL, UIManager.State);
		Assert.True(Game.Panel("PanelTutorial").activeSelf);
		Assert.False(Game.Panel("PanelPause").activeSelf);
		Assert.Equal(0.6f, PanelBackdrop.Instance.spriteBkg.GetComponent<UIWidget>().alpha, 2);
		GameManager.Instance.AttemptChangeState(GameState.GAME);
		Assert.False(Game.Panel("PanelTutorial").activeSelf);
		Assert.True(Game.Panel("PanelHUD").activeSelf);
	}

	[Fact]
	public void AudioCallsMutesPauseAndIntensity()
	{
		Game.Boot();
		AudioManager audio = AudioManager.Instance;
		AudioSource ui = Units.Source("UI");
		// Without a given pitch, play picks one between 0.95 and 1.05. An unknown key leaves the
		// current clip, and stop clears it.
		audio.PlayAudio(SFX.UI, "Select");
		Assert.Equal("Select", ui.clip.name);
		Assert.True(ui.isPlaying);
		Assert.InRange(ui.pitch, 0.95f, 1.05f);
		audio.PlayAudio(SFX.UI_ALT, "Back", true, 1.5f);
		Assert.Equal(1.5f, Units.Source("UI_ALT").pitch);
		audio.PlayAudio(SFX.UI, "NoSuchKey");
		Assert.Equal("Select", ui.clip.name);
		audio.StopAudio(SFX.UI);
		Assert.Null(ui.clip);
		// A queued clip with zero delays starts at once, and a 0.5 s fade has stopped it by 0.6 s.
		audio.PlayAudioQueued(SFX.ENVIRONMENT, "Thunder", false, 0f, 0f);
		Assert.True(Units.Source("ENVIRONMENT").isPlaying);
		audio.FadeAudio(SFX.ENVIRONMENT, 0.5f);
		Engine.Run(0.6f);
		Assert.False(Units.Source("ENVIRONMENT").isPlaying);

		// SFX mute covers effects and music mute covers music. The ad mute covers both while on,
		// and turning it off leaves each setting's own mute in place.
		audio.MuteSFX = true;
		Assert.True(ui.mute);
		Assert.False(Units.Source("Music_0").mute);
		audio.MuteMusic = true;
		Assert.True(Units.Source("Music").mute);
		audio.MuteSFX = false;
		audio.MuteAd = true;
		Assert.True(ui.mute);
		audio.MuteAd = false;
		Assert.False(ui.mute);
		Assert.True(Units.Source("Music_3").mute);
		audio.MuteMusic = false;
		audio.MuteAd = true;
		Assert.True(Units.Source("Music").mute);
		audio.MuteAd = false;
		Assert.False(Units.Source("Music").mute);

		audio.PlayAudio(SFX.PLAYER_AMBIENT, "Idle", true);
		// Pausing zeroes a playing ambience's volume and unpausing puts it back at 1.
		audio.PauseAudio(true);
		Assert.Equal(0f, Units.Source("PLAYER_AMBIENT").volume);
		audio.PauseAudio(false);
		Assert.Equal(1f, Units.Source("PLAYER_AMBIENT").volume);

		// With a fade time of 1 s, menu music reaches about 0.4 at 0.5 s and 0.8 by 1.1 s.
		audio.PlayMenuMusic(false, 0f);
		Assert.False(Units.Source("Music").isPlaying);
		audio.PlayMenuMusic(true, 1f);
		Engine.Run(0.5f);
		Assert.Equal(0.4f, Units.Source("Music").volume, 1);
		Engine.Run(0.6f);
		Assert.Equal(0.8f, Units.Source("Music").volume, 1);

		// Nine units move the music off layer 0 and onto layer 1 at 0.8 within 3.1 s.
		UnitManager.Instance.UnitCount = 9;
		Engine.Run(3.1f);
		Assert.Equal(0f, Units.Source("Music_0").volume);
		Assert.Equal(0.8f, Units.Source("Music_1").volume);
		Assert.True(Units.Source("Music_1").isPlaying);
	}

	[Fact]
	public void AudioSourceQueueWaitsFadesThePreviousOutThenFadesIn()
	{
		Game.Boot();
		AudioManagerSource source = Game.Find("GameManager/AudioManager/ENEMY_ACTION_Source").GetComponent<AudioManagerSource>();
		AudioClip first = new AudioClip { name = "First" }, second = new AudioClip { name = "Second", length = 10f };
		// First holds at volume 1 until 0.9 s and is fading (0.3–0.5) at 1.3 s. By 1.7 s second
		// has taken over at 0.05–0.3, and by 2.2 s it plays at 0.5.
		source.PlayAudio(first, 1f, true);
		source.PlayAudioQueued(second, 0.5f, false, 1f, 0.5f, 0f, 0.5f, 1f);
		Engine.Run(0.9f);
		Assert.Equal(first, source.audioSource.clip);
		Assert.Equal(1f, source.audioSource.volume);
		Engine.Run(0.4f);
		Assert.Equal(first, source.audioSource.clip);
		Assert.InRange(source.audioSource.volume, 0.3f, 0.5f);
		Engine.Run(0.4f);
		Assert.Equal(second, source.audioSource.clip);
		Assert.InRange(source.audioSource.volume, 0.05f, 0.3f);
		Engine.Run(0.5f);
		Assert.Equal(0.5f, source.audioSource.volume, 1);
		Assert.True(source.IsPlaying);
	}

	[Fact]
	public void BackgroundFlashesAndEffects()
	{
		Game.Boot();
		Animator background = BackgroundManager.Instance.anim;
		// A bottom flash plays thunder. A full flash in the menu plays the top flash and lights
		// the vignette fully, which is dark again by 1.1 s.
		BackgroundManager.Instance.PlayBackgroundFlash(false);
		Assert.Equal("Lightning_Bottom", background.played.Last());
		Assert.Equal("Thunder", Units.Source("ENVIRONMENT").clip.name);
		BackgroundManager.Instance.PlayFullFlash(UIState.MENU);
		Assert.Equal("Lightning_Top", background.played.Last());
		Assert.Equal(1f, PanelVignette.Instance.widgetFlash.alpha);
		Engine.Run(1.1f);
		Assert.Equal(0f, PanelVignette.Instance.widgetFlash.alpha);

		EffectsManager effects = EffectsManager.Instance;
		// Builds one pooled instance per named effect under VFX. Playing moves it, a parent
		// reparents it, stopping returns it to the manager, and null data logs an error.
		effects.InitializeEffects(new System.Collections.Generic.List<object> { "Explosion" }, "Prefabs/VFX/");
		Assert.Single(Game.Children(Game.Find("EffectsManager/VFX")));
		ParticleSystem explosion = Game.Find("EffectsManager/VFX/Explosion").GetComponent<ParticleSystem>();
		effects.PlayEffect("Explosion", new Vector3(1, 2, 0));
		Assert.True(explosion.isPlaying);
		Assert.Equal(2f, explosion.transform.position.y);
		effects.PlayEffect("Explosion", new Vector3(0, 1, 0), Game.Player.transform);
		Assert.Equal(Game.Player.transform, explosion.transform.parent);
		effects.StopEffect("Explosion");
		Assert.False(explosion.isPlaying);
		Assert.Equal(effects.transform, explosion.transform.parent);
		effects.InitializeEffects(null, "Prefabs/VFX/");
		Assert.Contains("Error: No VFX with data", Debug.Lines);
	}

	[Fact]
	public void TheSettingsSlotShowsEachPlayerState()
	{
		Game.Boot();
		// Player 1 shows as selected and a locked player uses the locked sprites and disabled
		// colour. After UnlockAll it has the default colour, and null hides the slot.
		UIManager.Instance.AttemptUITransition(UIState.SETTINGS);
		PanelSettingsPlayerDisplay slot = Game.Panel("PanelSettings/Slot").GetComponent<PanelSettingsPlayerDisplay>();
		slot.SetPlayerIndex(new PanelSettingsPlayer(1));
		Assert.Equal("Settings_Player1", slot.spritePlayer.spriteName);
		Assert.Equal("Settings_BKG", slot.spriteBkg.spriteName);
		Assert.Equal(UIManager.ColorSelected, slot.spriteBorder.color);
		slot.SetPlayerIndex(new PanelSettingsPlayer(3));
		Assert.Equal("Settings_Player3_Locked", slot.spritePlayer.spriteName);
		Assert.Equal("Settings_BKG_Locked", slot.spriteBkg.spriteName);
		Assert.Equal(UIManager.ColorDisabled, slot.spriteBorder.color);
		GameManager.SaveData.UnlockAll();
		slot.SetPlayerIndex(new PanelSettingsPlayer(3));
		Assert.Equal("Settings_Player3", slot.spritePlayer.spriteName);
		Assert.Equal(UIManager.ColorDefault, slot.spriteBorder.color);
		slot.SetPlayerIndex(null);
		Assert.False(slot.gameObject.activeSelf);
		// The all-players slot shows a white label instead of a sprite and turns selected once the
		// roster is unlocked.
		slot.SetPlayerAll();
		Assert.True(slot.gameObject.activeSelf);
		Assert.True(slot.labelPlayer.enabled);
		Assert.False(slot.spritePlayer.enabled);
		Assert.Equal(Color.white, slot.labelPlayer.color);
		GameManager.SaveData.UnlockPlayerRoster(0);
		slot.SetPlayerAll();
		Assert.Equal(UIManager.ColorSelected, slot.spriteBorder.color);
	}
}
