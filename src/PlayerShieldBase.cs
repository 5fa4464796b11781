using UnityEngine;
using System.Collections;

/// <summary>
/// Bonus that places four shields around the player for a limited time; any unit touching the bonus
/// collider takes heavy damage every physics step.
/// </summary>
public class PlayerShieldBase : PlayerBonus
{
	private const int NUM_SHIELDS = 4; // Amount of shields
	private const float EXIT_TIME = 1f;
	private const float EXIT_DIST = 20f;
	private const string ANIM_ENTRY = "Entry";
	private const string ANIM_EXIT = "Exit";

	// ------------
	public Animator shieldAnim; // Container animator
	public float shieldTime; // Time before collecting collision
	public float shieldDist; // Radius of the shield
	// ------------

	private PlayerShield[] shieldObjs; // Shields array

	// ----------------------
	// INHERITED FUNCTIONS
	// ----------------------
	public override void InitializeBonus ()
	{
		shieldObjs = new PlayerShield[NUM_SHIELDS];

		Vector3 pos = new Vector3();
		float ang = 90f;
		float angle;
		Quaternion q;
		GameObject prefab = Resources.Load("Prefabs/Units/Player/Bonus/PlayerShield", typeof(GameObject)) as GameObject;
		GameObject obj;
		PlayerShield shield = null;

		if ( prefab != null )
		{
			for ( int i = 0; i < NUM_SHIELDS; i++ )
			{
				// Shields sit 90 degrees apart: angles 0, 90, 180 and 270 give offsets (0,d),
				// (d,0), (0,-d) and (-d,0) for radius d.
				angle = ang * i;

				// Set shield position
				pos.x = shieldDist * Mathf.Sin(angle * Mathf.Deg2Rad); // Sin for x because initial rotation of 90 degrees
				pos.y = shieldDist * Mathf.Cos(angle * Mathf.Deg2Rad);
				// Atan2(x, -y) turns each shield to face along its offset from the centre; at
				// angle 0 this gives 180 degrees.
				q = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(pos.x, -pos.y) * Mathf.Rad2Deg));

				// Instantiate shield prefab
				obj = Instantiate (prefab, trans.position, q) as GameObject;
				obj.transform.parent = trans;
				shield = obj.GetComponent<PlayerShield>();
				// Initialize is called before the null check, so a prefab without PlayerShield
				// throws here and the check below never skips it.
				shield.Initialize(q);

				if ( shield != null )
				{
					// Set Shields
					shieldObjs[i] = shield;
				}
			}
		}
	}

	public override void ActivateBonus ()
	{
		// The container is placed at the world origin; shields then move in from shieldDist over
		// shieldTime.
		trans.position = Vector3.zero;
		_activeTimer = duration;
		_activeBonus = true;
		Active = true;

		// Reset shield movement towards target (player self) for all shields
		for ( int i = 0; i < shieldObjs.Length; i++ )
		{
			// Assumes InitializeBonus ran with the prefab loaded; otherwise the slots are null and
			// this throws.
			shieldObjs[i].Reset(shieldTime, shieldDist);
		}

		shieldAnim.Play(ANIM_ENTRY, 0, 0);

		// Called without a null check, unlike PlayerWeapon, so a HUD with no subscriber throws
		// here.
		PanelHUD.OnBonusActivatedEvent(type, duration);

		// Play SFX
		AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.PLAYER_BONUS, "ShieldOn", true, 0.5f, 0, 0, shieldTime + 0.3f);
	}

	public override void DeactivateBonus ()
	{
		// Coroutines cannot start on an inactive object, so nothing happens when the bonus is
		// already hidden.
		if ( gameObject.activeSelf )
		{
			_activeBonus = false;

			// Play exit animation
			shieldAnim.Play(ANIM_EXIT, 0, 0);

			// Vanish !
			StopCoroutine("DelayedDeactivate");
			// Stopping first means a repeated call restarts the exit timer rather than running two
			// exits.
			StartCoroutine("DelayedDeactivate");
		}
	}

	private IEnumerator DelayedDeactivate ()
	{
		// Set shield exit
		for ( int i = 0; i < shieldObjs.Length; i++ )
		{
			shieldObjs[i].Exit(EXIT_TIME, EXIT_DIST);
		}

		// Play SFX
		AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.PLAYER_BONUS, "ShieldDeactivate", false, 0, 0.25f);

		// Active stays true until the shields have had EXIT_TIME to move out.
		yield return new WaitForSeconds(EXIT_TIME);

		// Disable bonus
		Active = false;
	}

	void OnTriggerEnter2D ( Collider2D other )
	{
		// Kill target with high damage
		UnitController enemy = other.GetComponent<UnitController>();

		if ( enemy != null )
		{
			// Damage is flat per trigger call, not scaled by delta time, so contact lasting
			// several steps deals it repeatedly.
			enemy.DamageUnit(300f);
		}
	}

	void OnTriggerStay2D ( Collider2D other )
	{
		// Kill target with high damage
		UnitController enemy = other.GetComponent<UnitController>();
		
		if ( enemy != null )
		{
			enemy.DamageUnit(300f);
		}
	}
}
