using UnityEngine;

/// <summary>
/// Base weapon: caches the frame time and forwards Update and OnDestroy to the virtual hooks.
/// </summary>
public class Weapon : MonoBehaviour
{
	public float damage;

	// -----------------------
	protected float _deltaTime; // Delta time cached
	// -----------------------

	void Update ()
	{
		// Update deltatime for control & update weapon
		_deltaTime = Time.deltaTime;
		UpdateWeapon();
	}

	void OnDestroy ()
	{
		DestroyWeapon();
	}

	public virtual void InitializeWeapon () {} // On start
	public virtual void UpdateWeapon () {} // On update
	public virtual void DestroyWeapon () {} // On destroy
}
