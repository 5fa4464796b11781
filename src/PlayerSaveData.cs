/*
 * Holds the player's progress: high and total score, the selected character index, and the
 * unlocked indices. It decides new unlocks by comparing scores against the config table in
 * GameManager.PersistentData. Progress is packed to JSON, encrypted with FileEncryption, and
 * written to the "save" file under persistentDataPath. Loading reverses that, and Loaded turns
 * true whether or not the load succeeded.
 */
using UnityEngine;
using System;
using System.IO;
using MiniJSON;
using System.Collections.Generic;

[Serializable]
public class PlayerSaveData
{
	// Save Location
	public const string SAVE_LOCATION = "save";

	// Events
	public static Action<Unlockable> OnPlayerUnlockedEvent;

	// Data
	private int				_playerSelected;
	/// <summary>
	/// Holds Unlockable.index values and is also used to report achievements.
	/// </summary>
	private List<int> 		_playerUnlocks;
	private int 			_scoreHigh;
	private int 			_scoreTotal;
	private bool			_loaded;

	// Player unlock state
	private int				_playerUnlockIndex;
	/// <summary>
	/// Loaded from and saved with the file, and set by UnlockPlayerRoster.
	/// </summary>
	private bool			_playerUnlockAll;

	// Constructor
	public PlayerSaveData()
	{
		_loaded = false;
		_scoreHigh = 0;
		_scoreTotal = 0;
		_playerSelected = 1;
		// Index 1 is unlocked from the start.
		_playerUnlocks = new List<int>() { 1 };
		_playerUnlockAll = false;
		_playerUnlockIndex = 0;
	}

	// Publics
	#region Functions
	// Data Access
	public int HighScore { get { return _scoreHigh; } }

	public int TotalScore { get { return _scoreTotal; } }
	
	public bool Loaded { get { return _loaded; } }

	public List<int> PlayerUnlocks { get { return _playerUnlocks; } }

	public bool PlayerUnlockAll { get { return _playerUnlockAll; } }
	
	/// <summary>
    /// This function sets the player's high score
    /// </summary>
    /// <param name="score">Score.</param>
	public bool SetHighScore(int score)
	{
		// Every score is added to the total, and the method returns true only for a new record.
		// For example, with a high of 120, a score of 90 adds 90 to the total and returns false.
		_scoreTotal += score;
		if (_scoreHigh < score) 
		{
			_scoreHigh = score;
			return true;
		}
		return false;
	}
	
	public int PlayerSelected
	{
		get
		{
			return _playerSelected;
		}
		set
		{
			_playerSelected = value;
		}
	}

	/// <summary>
	/// An entry unlocks when any of its positive thresholds is met, so an entry with both
	/// thresholds at 0 never unlocks here. For example, reqHigh 0 and reqTotal 500 with a total of
	/// 520 unlocks it. Each new unlock raises OnPlayerUnlockedEvent, and the method returns true if
	/// any happened.
	/// </summary>
	public bool CheckUnlocks()
	{
		Unlockable u = null;
		bool success = false;

		for(int i = 0; i < GameManager.PersistentData.Unlocks.Length; i++)
		{
			u = GameManager.PersistentData.Unlocks[i];
			if(!_playerUnlocks.Contains(u.index))
			{
				if((u.reqHigh > 0 && _scoreHigh >= u.reqHigh) || (u.reqTotal > 0 && _scoreTotal >= u.reqTotal))
				{
					_playerUnlocks.Add(u.index);
					success = true;
					if(OnPlayerUnlockedEvent != null)
						OnPlayerUnlockedEvent(u);
				}
			}
		}

		return success;
	}
	
	public bool IsPlayerUnlocked(int index)
	{
		return _playerUnlocks.Contains(index);
	}
		
	/// <summary>
	/// Returns the first entry, in config order, not yet unlocked; null once all are unlocked.
	/// </summary>
	public Unlockable GetNextUnlock()
	{
		// The cursor persists between calls and only moves forward, so entries already passed are
		// not checked again.
		while(_playerUnlockIndex < GameManager.PersistentData.Unlocks.Length && _playerUnlocks.Contains(GameManager.PersistentData.Unlocks[_playerUnlockIndex].index))
			_playerUnlockIndex++;
		if(_playerUnlockIndex < GameManager.PersistentData.Unlocks.Length)
			return GameManager.PersistentData.Unlocks[_playerUnlockIndex];
		return null;
	}
		
	public void UnlockAll()
	{
		for(int i = 0; i < GameManager.PersistentData.Unlocks.Length; i++)
		{
			// Adds each entry's Unlockable.index, once.
			if(!_playerUnlocks.Contains(GameManager.PersistentData.Unlocks[i].index))
				_playerUnlocks.Add(GameManager.PersistentData.Unlocks[i].index);
		}
	}

	/// <summary>
	/// Adds every index in the roster, then sets _playerUnlockAll even if no entry matched.
	/// </summary>
	public void UnlockPlayerRoster(int roster)
	{
		Unlockable u = null;
		for(int i = 0; i < GameManager.PersistentData.Unlocks.Length; i++)
		{
			u = GameManager.PersistentData.Unlocks[i];
			if(u.roster == roster && !_playerUnlocks.Contains(u.index))
			{
				_playerUnlocks.Add(u.index);
			}
		}
		_playerUnlockAll = true;
	}
	
	public void Save()
	{
		SaveLocal();
	}
	
	public void Load()
	{
		LoadLocal();
	}
	#endregion Functions
	
	#region Private Functions
	/// <summary>
	/// These keys must match the ones read back in UnpackSave.
	/// </summary>
	private Dictionary<string, object> PackSave()
	{
		var dict = new Dictionary<string, object>();
		dict.Add("scoreHigh", _scoreHigh);
		dict.Add("scoreTotal", _scoreTotal);
		dict.Add("player", _playerSelected);
		dict.Add("unlocks", _playerUnlocks);
		dict.Add("unlockAll", _playerUnlockAll);

		return dict;
	}
	
	/// <summary>
	/// Missing keys keep the current values, except unlockAll, which defaults to false. A present
	/// "unlocks" list replaces the in-memory list entirely.
	/// </summary>
	private void UnpackSave(Dictionary<string, object> data)
	{
		if(data.ContainsKey("scoreHigh"))
			_scoreHigh = (int)((long)data["scoreHigh"]);

		if(data.ContainsKey("scoreTotal"))
			_scoreTotal = (int)((long)data["scoreTotal"]);

		if(data.ContainsKey("player"))
			_playerSelected = (int)((long)data["player"]);
	
		List<object> unlocks = data.ContainsKey("unlocks") ? (data["unlocks"] as List<object>) : null;
		if(unlocks != null)
		{
			Debug.Log("Clearing unlocks!");
			_playerUnlocks.Clear();
			for(int i = 0; i < unlocks.Count; i++)
			{
				_playerUnlocks.Add((int)((long)unlocks[i]));
			}
		}

		_playerUnlockAll = data.ContainsKey("unlockAll") ? System.Convert.ToBoolean(data["unlockAll"]) : false;

	}
	
	private void SaveLocal()
	{
		// Errors during encryption or writing are logged and not thrown, so a failed save leaves
		// the game running.
		string contents = Json.Serialize(PackSave());
			
		try
		{
			var bytes = FileEncryption.Encryption(contents);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, SAVE_LOCATION), bytes);
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	private void LoadLocal()
	{
		try
		{
			// A missing or unreadable file throws here and is logged, leaving the values set in
			// the constructor.
			var decrypted = FileEncryption.Decryption(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, SAVE_LOCATION)));
			
			if(string.IsNullOrEmpty(decrypted))
			{
				Debug.LogWarning("Failed to load, file empty");
			}
			else
			{
				var data = Json.Deserialize(decrypted) as Dictionary<string,object>;
				UnpackSave(data);	
			}
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("Load Failed: " + e.ToString());
		}
		// Set after every attempt, even a failed one, because DelayedStart waits on it.
		_loaded = true;
	}
	#endregion
}
