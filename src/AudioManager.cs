/*
 * Singleton that routes sound effects and layered music to child AudioManagerSource players: one
 * per SFXType, four looping music layers and one main music source. Awake builds the sources and
 * applies saved mute settings. LoadAudio must run before any PlayAudio call, because it creates
 * the AudioGlobal lookup tables and starts every music layer. A sound request picks an AudioGroup
 * by type and key, chooses a random clip and pitch, and plays them on the source indexed by that
 * type. Intensity events from UnitManager crossfade the layers so that only those matching the
 * current level are heard.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	private const int MUSIC_TRACKS = 4;

	/// <summary>
	/// Values run from 0 to 10 without gaps because each value is also an index into sfxSources.
	/// Each ALT member shares a sound table with its base member but has its own source, so two
	/// sounds of that kind can overlap.
	/// </summary>
	public enum SFXType{
		PLAYER_ACTION = 0,
		PLAYER_AMBIENT = 1,
		PLAYER_BONUS = 2,
		PLAYER_BONUS_ALT = 3,
		ENEMY_ACTION = 4,
		ENEMY_DEATH = 5,
		ENEMY_DEATH_ALT = 6,
		ENEMY_AMBIENT = 7,
		ENVIRONMENT = 8,
		UI = 9,
		UI_ALT = 10,
	}

	public enum VolumeType {
		MUSIC = 0,
		SFX = 1,
	}

	private bool _muteSFX;
	public bool MuteSFX
	{
		set {
			for(int i = 0; i < sfxSources.Length; i++)
			{
				sfxSources[i].Mute(value);
			}
			_muteSFX = value;
		}
		get {
			return _muteSFX;
		}
	}

	private bool _muteMusic;
	public bool MuteMusic
	{
		set {
			for(int i = 0; i < musicSources.Length; i++)
			{
				musicSources[i].Mute(value);
			}
			musicSourceMain.Mute(value);
			_muteMusic = value;
		}
		get {
			return _muteMusic;
		}
	}

	private bool _muteAd;
	/// <summary>
	/// While set, every source is muted whatever the user settings are. Clearing it restores each
	/// source from the stored _muteSFX and _muteMusic values rather than simply unmuting.
	/// </summary>
	public bool MuteAd
	{
		set {
			if(value)
			{
				for(int i = 0; i < sfxSources.Length; i++)
				{
					sfxSources[i].Mute(true);
				}
				for(int i = 0; i < musicSources.Length; i++)
				{
					musicSources[i].Mute(true);
				}
				musicSourceMain.Mute(true);
			}
			else
			{
				for(int i = 0; i < sfxSources.Length; i++)
				{
					sfxSources[i].Mute(_muteSFX);
				}
				for(int i = 0; i < musicSources.Length; i++)
				{
					musicSources[i].Mute(_muteMusic);
				}
				musicSourceMain.Mute(_muteMusic);
			}
			_muteAd = value;
		}
		get {
			return _muteAd;
		}
	}
	
	private AudioManagerSource[] sfxSources;
	private AudioManagerSource[] musicSources;
	private AudioManagerSource musicSourceMain;

	private AudioGlobal _audioGlobal;
	private AudioMusic _audioMusic;
	private int _audioMusicIntensity;

	private static AudioManager _instance;
	public static AudioManager Instance { get { return _instance; } }
	
	void Awake()
	{
		// A second instance removes itself. Its OnDestroy still runs the unsubscribe, which does
		// nothing for a handler that was never added.
		if(_instance)
		{
			Destroy(gameObject);
		}
		else
		{
			_instance = this;
			
			GameObject obj;
			GameObject prefab = (GameObject)Resources.Load("Audio/AudioManagerSource", typeof(GameObject));
			
			// One source per enum value, named after that value, so a sound of type X always plays
			// on sfxSources[(int)X].
			sfxSources = new AudioManagerSource[System.Enum.GetValues(typeof(SFXType)).Length];
			for(int i = 0; i < sfxSources.Length; i++)
			{
				obj = (GameObject)Instantiate(prefab);
				obj.transform.parent = gameObject.transform;
				obj.name = ((AudioManager.SFXType)i).ToString() + "_Source";
				sfxSources[i] = obj.GetComponent<AudioManagerSource>();
			}
			
			musicSources = new AudioManagerSource[MUSIC_TRACKS];
			for(int i = 0; i < musicSources.Length; i++)
			{
				obj = (GameObject)Instantiate(prefab);
				obj.transform.parent = gameObject.transform;
				obj.name = "Music_" + i + "_Source";
				musicSources[i] = obj.GetComponent<AudioManagerSource>();
			}

			obj = (GameObject)Instantiate(prefab);
			obj.transform.parent = gameObject.transform;
			obj.name = "Music_Source";
			musicSourceMain = obj.GetComponent<AudioManagerSource>();
			
			// The mute setters loop over the sources, so they run only after every source exists.
			// A stored value above zero means muted, and a missing key means unmuted.
			if(PlayerPrefs.HasKey("muteSFX")) MuteSFX = (PlayerPrefs.GetInt("muteSFX") > 0);
			else MuteSFX = false;
			
			if(PlayerPrefs.HasKey("muteMusic")) MuteMusic = (PlayerPrefs.GetInt("muteMusic") > 0);
			else MuteMusic = false;

			// Register our intensity change listener
			UnitManager.OnMusicIntensityChangedEvent += OnMusicIntensityChanged;
		}
	}

	void OnDestroy()
	{
		UnitManager.OnMusicIntensityChangedEvent -= OnMusicIntensityChanged;
	}

	/// <summary>
	/// Needs at least MUSIC_TRACKS entries in the AudioMusic groups. All layers start looping
	/// together, and GetMusicVolume gives zero to each layer whose intensity differs from the
	/// current level, which starts at 0.
	/// </summary>
	public void LoadAudio()
	{
		GameObject obj;
		GameObject prefab = (GameObject)Resources.Load("Audio/AudioGlobal", typeof(GameObject));
		obj = (GameObject)Instantiate(prefab);
		obj.transform.parent = gameObject.transform;
		_audioGlobal = obj.GetComponent<AudioGlobal>();

		_audioGlobal.Initialize();

		prefab = (GameObject)Resources.Load("Audio/AudioMusic", typeof(GameObject));
		obj = (GameObject)Instantiate(prefab);
		obj.transform.parent = gameObject.transform;
		_audioMusic = obj.GetComponent<AudioMusic>();

		for(int i = 0; i < musicSources.Length; i++)
		{
			musicSources[i].PlayAudio(
				_audioMusic.GetMusicClip(i),
				_audioMusic.GetMusicVolume(i,_audioMusicIntensity),
				true,
				1f);
		}
	}

	public void StopAllAudio()
	{
		for(int i = 0; i < sfxSources.Length; i++)
		{
			sfxSources[i].StopAudio();
		}
		for(int i = 0; i < musicSources.Length; i++)
		{
			musicSources[i].StopAudio();
		}
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so any index from 0 to Length-1
	/// can be picked. An empty array yields a null clip, which is still passed to the source.
	/// </summary>
	AudioClip GetClip(AudioClip[] clips)
	{
		if(clips.Length > 0)
		{
			return clips[Random.Range(0,clips.Length)];
		}
		return null;
	}

	float GetPitch(Vector2 range)
	{
		return Random.Range(range.x,range.y);
	}

	/// <summary>
	/// TryGetValue sets ag to null when the key is absent. The default branch covers integers cast
	/// to SFXType outside the declared values, so callers only need a null check.
	/// </summary>
	void GetAudioGroup(SFXType source, string key, out AudioGroup ag)
	{
		Dictionary<string, AudioGroup> dic;
		switch(source)
		{
		case SFXType.PLAYER_ACTION:
			dic = _audioGlobal.PlayerActionSFX;
			break;
		case SFXType.PLAYER_AMBIENT:
			dic = _audioGlobal.PlayerAmbientSFX;
			break;
		case SFXType.ENEMY_ACTION:
			dic = _audioGlobal.EnemyActionSFX;
			break;
		case SFXType.PLAYER_BONUS:
		case SFXType.PLAYER_BONUS_ALT:
			dic = _audioGlobal.PlayerBonusSFX;
			break;
		case SFXType.ENEMY_DEATH:
		case SFXType.ENEMY_DEATH_ALT:
			dic = _audioGlobal.EnemyDeathSFX;
			break;
		case SFXType.ENEMY_AMBIENT:
			dic = _audioGlobal.EnemyAmbientSFX;
			break;
		case SFXType.ENVIRONMENT:
			dic = _audioGlobal.EnvironmentSFX;
			break;
		case SFXType.UI:
		case SFXType.UI_ALT:
			dic = _audioGlobal.UISFX;
			break;
		default:
			ag = null;
			return;
		}

		dic.TryGetValue(key, out ag);
	}

	public void PlayAudio(SFXType source, string key, bool loop = false)
	{
		AudioGroup ag = null;
		GetAudioGroup(source, key, out ag);
		if(ag != null)
		{
			if(ag.clips != null)
			{
				sfxSources[(int)source].PlayAudio(
					GetClip(ag.clips),
					ag.volume,
					loop,
					GetPitch(ag.pitch));
			}
		}
	}

	public void PlayAudio(SFXType source, string key, bool loop, float pitch)
	{
		AudioGroup ag = null;
		GetAudioGroup(source, key, out ag);
		if(ag != null)
		{
			if(ag.clips != null)
			{
				sfxSources[(int)source].PlayAudio(
					GetClip(ag.clips),
					ag.volume,
					loop,
					pitch);
			}
		}
	}

	public void PlayAudioQueued(
		SFXType source, 
		string key, 
		bool loop, 
		float fadeIn, 
		float fadeOut, 
		float prevFadeOut = 0f, 
		float delay = 0f)
	{
		AudioGroup ag = null;
		GetAudioGroup(source, key, out ag);
		if(ag != null)
		{
			if(ag.clips != null)
			{
				sfxSources[(int)source].PlayAudioQueued(
					GetClip(ag.clips),
					ag.volume,
					loop,
					GetPitch(ag.pitch),
					fadeIn,
					fadeOut,
					prevFadeOut,
					delay);
			}
		}
	}

	public void StopAudio(SFXType source)
	{
		sfxSources[(int)source].StopAudio();
	}

	public void FadeAudio(SFXType source, float fade)
	{
		sfxSources[(int)source].FadeAudio(fade);
	}

	/// <summary>
	/// Pausing drops music to 30% and effects to silence through each source's volume multiplier,
	/// so resuming at 1 restores each clip's own volume. Only the UI source is skipped; UI_ALT is
	/// scaled like the rest. Muted groups are left untouched.
	/// </summary>
	public void PauseAudio(bool pause)
	{
		if(!_muteMusic)
		{
			for(int i = 0; i < musicSources.Length; i++)
			{
				musicSources[i].AdjustVolume(pause ? 0.3f : 1f);
			}
		}
		if(!_muteSFX)
		{
			for(int i = 0; i < sfxSources.Length; i++)
			{
				if(i == (int)SFXType.UI) continue;
				sfxSources[i].AdjustVolume(pause ? 0f : 1f);
			}
		}
	}

	/// <summary>
	/// With play set, delay becomes the fade-in length of the looping menu track, which starts at
	/// once at pitch 1. With play cleared, a positive delay fades the track out over that many
	/// seconds; otherwise it stops immediately.
	/// </summary>
	public void PlayMenuMusic(bool play, float delay)
	{
		if(play)
		{
			// Play menu music
			musicSourceMain.PlayAudioQueued(
				_audioMusic._musicMenu.clip,
				_audioMusic._musicMenu.volume,
				true,
				1f,
				delay,
				0f,
				0f,
				0f);
		}
		else
		{
			// Fade out menu music if necessary
			if(delay > 0)
			{
				musicSourceMain.FadeAudio(delay);
			}
			else
			{
				musicSourceMain.StopAudio();
			}
		}
	}

	/// <summary>
	/// Events for the level already playing are ignored. Otherwise each layer moves to its volume
	/// for the new level over delay seconds. For example, with layer intensities 0,1,1,2 and a move
	/// to level 1, layers 1 and 2 fade up and layers 0 and 3 fade to zero.
	/// </summary>
	void OnMusicIntensityChanged(int level, float delay)
	{
		if(_audioMusicIntensity != level)
		{
			for(int i = 0; i < musicSources.Length; i++)
			{
				musicSources[i].ChangeVolume(
					_audioMusic.GetMusicVolume(i,level),
					delay);
			}
			_audioMusicIntensity = level;
		}
	}
}
