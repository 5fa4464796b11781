/*
 * Holds the menu track and an array of music groups, each a clip, an intensity level and a volume.
 * A group's volume is nonzero only at its own level.
 */
using UnityEngine;

[System.Serializable]
public class MusicGroup
{
	public AudioClip clip;
	public int intensity;
	public float volume;
}

public class AudioMusic : MonoBehaviour {
	public MusicGroup _musicMenu;
	public MusicGroup[] _musicGroups;

	public void Initialize()
	{

	}

	public AudioClip GetMusicClip(int i)
	{
		return _musicGroups[i].clip;
	}

	public float GetMusicVolume(int i, int level)
	{
		return (_musicGroups[i].intensity == level) ?
			_musicGroups[i].volume : 0;
	}
}
