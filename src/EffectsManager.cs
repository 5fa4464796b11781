/*
 * Keeps one instance of each named particle effect, loaded from Resources and placed under the
 * child "VFX". Effects are then moved, attached, played or stopped by name. Because each name has
 * a single instance, playing an effect again moves that same instance.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class EffectsManager : MonoBehaviour 
{
	// DICTIONARY
	private Dictionary<string, ParticleSystem> vfxDict;
		
	// SINGLETON
	private static EffectsManager _instance;
	
	public static EffectsManager Instance { get { return _instance; } }
	
	
	#region Initialization
	private void Awake()
	{
		_instance = this;
		vfxDict = new Dictionary<string, ParticleSystem>();
	}
	
	/// <summary>
	/// Names already loaded are skipped. The path is joined directly to the name, so a path of
	/// "FX/" and a name of "Hit" loads "FX/Hit".
	/// </summary>
	public void InitializeEffects(List<object> data, string path)
	{
		if(data == null)
		{
			Debug.LogError("No VFX with data");
			return;
		}
		
		Transform parent = transform.FindChild("VFX");
		for(int i = 0; i < data.Count; i++)
		{
			string name = data[i].ToString();
			if(vfxDict.ContainsKey(name))
				continue;
			
			GameObject g = Resources.Load(path + name, typeof(GameObject)) as GameObject;
			GameObject v = Instantiate(g, parent.position, g.transform.rotation) as GameObject;
			v.name = name;
			v.transform.parent = parent;
			vfxDict.Add(name, v.GetComponent<ParticleSystem>());
			
		}
	}
	#endregion
	
	#region Public Functions
	public void PlayEffect(string id, Vector3 pos)
	{
		// An id that InitializeEffects never loaded throws KeyNotFoundException.
		ParticleSystem p = vfxDict[id];
		p.transform.position = pos;
		p.Play();
	}
	
	// Attach to the given transform and play
	public void PlayEffect(string id, Vector3 pos, Transform t)
	{
		ParticleSystem p = vfxDict[id];
		p.transform.parent = t;
		p.transform.localPosition = pos;
		p.Play(true);
	}
	
	/// <summary>
	/// Reparents the effect under this manager's own transform, not under the "VFX" child, and then
	/// stops it.
	/// </summary>
	public void StopEffect(string id)
	{
		ParticleSystem p = vfxDict[id];
		// Detach
		p.transform.parent = transform;
		
		p.Stop();
	}
	#endregion
	
	private void OnDestroy()
	{
		vfxDict = null;
	}
}
