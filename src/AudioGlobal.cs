/*
 * Builds one key-to-group lookup for each of eight SFX categories from serialized arrays, where a
 * group bundles clips with a volume and a pitch pair that defaults to (1, 1). Each dictionary
 * property is null until Initialize runs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioGroup
{
	public string key;
	public AudioClip[] clips;
	public float volume = 1f;
	public Vector2 pitch = new Vector2(1f, 1f);
}

/// <summary>
/// Holds every sound effect group, set in its prefab, and looks them up by key per SFX category.
/// </summary>
public class AudioGlobal : MonoBehaviour {
	public AudioGroup[] playerAction;
	public AudioGroup[] playerAmbient;
	public AudioGroup[] playerBonus;
	public AudioGroup[] enemyAction;
	public AudioGroup[] enemyDeath;
	public AudioGroup[] enemyAmbient;
	public AudioGroup[] environment;
	public AudioGroup[] ui;

	public Dictionary<string, AudioGroup> PlayerActionSFX { get; private set; }
	public Dictionary<string, AudioGroup> PlayerAmbientSFX { get; private set; }
	public Dictionary<string, AudioGroup> PlayerBonusSFX { get; private set; }
	public Dictionary<string, AudioGroup> EnemyActionSFX { get; private set; }
	public Dictionary<string, AudioGroup> EnemyDeathSFX { get; private set; }
	public Dictionary<string, AudioGroup> EnemyAmbientSFX { get; private set; }
	public Dictionary<string, AudioGroup> EnvironmentSFX { get; private set; }
	public Dictionary<string, AudioGroup> UISFX { get; private set; }

	/// <summary>
	/// Calling this again rebuilds every dictionary from the arrays as they are at that moment.
	/// </summary>
	public void Initialize()
	{
		PlayerActionSFX = GetDictionary(playerAction);
		PlayerAmbientSFX = GetDictionary(playerAmbient);
		PlayerBonusSFX = GetDictionary(playerBonus);
		EnemyActionSFX = GetDictionary(enemyAction);
		EnemyDeathSFX = GetDictionary(enemyDeath);
		EnemyAmbientSFX = GetDictionary(enemyAmbient);
		EnvironmentSFX = GetDictionary(environment);
		UISFX = GetDictionary(ui);
	}

	Dictionary<string, AudioGroup> GetDictionary(AudioGroup[] groups)
	{
		Dictionary<string, AudioGroup> dic = new Dictionary<string, AudioGroup>();
		// A category whose array is null still gets an empty dictionary.
		if(groups != null)
		{
			for(int i = 0; i < groups.Length; i++)
			{
				// A later group with a duplicate key replaces an earlier one. For example, two
				// groups in ui with the same key leave only the second in UISFX. A null key
				// throws.
				dic[groups[i].key] = groups[i];
			}
		}
		return dic;
	}
}
