/*
 * Drives a beam weapon built from a line renderer, a box collider, a light and a particle
 * transform. InitializeWeapon copies the material and forces the normal look. After that,
 * Weapon.Update caches the frame time and calls UpdateWeapon, which scrolls the texture each
 * frame. ResizeWeapon stretches the renderer, collider, effect and texture tiling to a given
 * length, and plays or fades the hit sound as contact starts or ends. BonusWeapon(true) raises
 * damage and starts a coroutine that widens the beam over 0.15 seconds, holds for BONUS_DURATION,
 * calls BonusWeapon(false), then narrows it over 0.4 seconds.
 */
using UnityEngine;
using System.Collections;

public class PlayerWeapon : Weapon
{
	public const float BONUS_DURATION = 4.5f;
	/// <summary>
	/// This is a multiplier, not an added amount: BonusWeapon sets _damage to damage times this, so
	/// a damage of 5 becomes 50.
	/// </summary>
	private const float BONUS_DAMAGE = 10;

	// ----------------------
	public float widthRenderer;
	public float widthCollider;
	public float widthRendererBonus;
	public float widthColliderBonus;
	public float offsetRenderer;
	public float offsetRendererBonus;
	public float lightWidth;
	public float lightWidthBonus;
	public float lightIntensity;
	public float lightIntensityBonus;
	public Vector3 lightOffset;
	public Vector3 lightOffsetBonus;
	//----------------
	public float scrollMax; // Speed of texture scrolling on x (while scrolling up only)
	public float scrollMaxBonus;
	public Vector2 scrollSpeed; // Normal Speed of texture scrolling
	public Texture weaponTexture;
	public Texture weaponTextureBonus;
	// ---------------
	public LineRenderer weaponRenderer; // Container game object
	public BoxCollider2D weaponCollider; // Collider to damage enemies & check length
	public Light weaponLight;
	public Transform weaponVFX; // Particle animation at hit position
	// ---------------

	// ----------------
	// Dynamicly set weapon sizes
	private bool weaponHit; // Did the weapon hit something ?
	private Vector3 weaponHitPos; // Position of weapon hit
	/// <summary>
	/// The x value holds the collider width, which the bonus coroutine changes. The collider only
	/// receives it when ResizeWeapon writes the whole size vector.
	/// </summary>
	private Vector2 weaponSize; // Size to change to on collider
	private Vector2 weaponCenter; // Center to change to on collider
	private float scroll; // Temporary speed of texture scrolling on x
	private Vector2 scrollOffset; // Temporary offset of the main texture
	private Vector3 scrollTile; // Temporary tiling of the main texture
	private Material weaponMaterial; // Weapon's material
	// ----------------

	// -------------------- 
	protected float _size; // current size of scaled weapon
	protected float _damage; // Damage to enemies
	// --------------------

	// ----------------------------------
	// Getter & Setters
	// ----------------------------------
	public float Damage {
		get { return _damage; }
		set { _damage = value; }
	}

	// ----------------------
	// INHERITED FUNCTIONS
	// ----------------------
	public override void InitializeWeapon () // On start
	{
		weaponSize.x = widthCollider;
		weaponRenderer.SetWidth(widthRenderer, widthRenderer);
		weaponRenderer.SetPosition(0, new Vector3(0, offsetRenderer));

		weaponVFX.GetComponent<ParticleSystem>().renderer.sortingOrder = 1; // To render on top of everything

		// Reset material
		weaponMaterial = new Material(weaponRenderer.sharedMaterial);
		// Copying the shared material gives this weapon its own instance, so the tiling, offset
		// and texture changes made later do not alter other renderers that use the original asset.
		weaponRenderer.sharedMaterial = weaponMaterial;

		scroll = scrollMax;
		scrollTile.x = _size;
		scrollTile.y = weaponMaterial.mainTextureScale.y;
		scrollOffset.y = weaponMaterial.mainTextureOffset.y;
		weaponMaterial.mainTextureScale = scrollTile;
		weaponMaterial.mainTextureOffset = scrollOffset;

		// The forced reset puts widths, offsets and lights at their normal values and stops any
		// bonus coroutine. It must come after the material copy, because this branch writes the
		// material's texture.
		BonusWeapon(false, true);

		_damage = damage;
	}

	public virtual void ResizeWeapon ( float size, bool hit )
	{
		// Set main length of weapon (scale)
		_size = size;
		// The beam end sits half a unit short of the full length; for example, size 8 puts the
		// line end and the particle effect at y 7.5.
		weaponHitPos.y = _size - 0.5f;
		weaponRenderer.SetPosition(1, weaponHitPos);
		weaponVFX.localPosition = weaponHitPos;

		weaponSize.y = _size;
		// Centering the box at half the length makes it span from the origin up to size; for
		// example, size 8 gives center 4.
		weaponCenter.y = _size / 2;
		weaponCollider.size = weaponSize;
		weaponCollider.center = weaponCenter;

		// Tiling grows with length relative to PlayerController.DIST_WEAPON, so the texture keeps
		// its density as the beam stretches; scroll becomes scrollMaxBonus once the bonus has
		// widened the beam.
		scrollTile.x = _size / PlayerController.DIST_WEAPON * scroll;
		weaponMaterial.mainTextureScale = scrollTile;

		// SFX
		if ( hit && !weaponHit )
		{
			// The weaponHit flag makes the hit sound start once when contact begins and fade once
			// when it ends, instead of repeating every frame.
			weaponHit = true;
			AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_ACTION, "Hit");
		}
		else if ( !hit && weaponHit )
		{
			weaponHit = false;
			AudioManager.Instance.FadeAudio(AudioManager.SFXType.PLAYER_ACTION, 0.25f);
		}
	}

	public override void UpdateWeapon () // On update
	{
		// Scroll texture on top
		scrollOffset += scrollSpeed * _deltaTime;

		// Wrapping each axis by one whole unit keeps the offset bounded, and a tiled texture looks
		// the same after such a shift; for example, 1.02 becomes 0.02.
		if ( scrollOffset.x >= 1 )
		{
			scrollOffset.x--;
		}
		else if ( scrollOffset.x <= -1 )
		{
			scrollOffset.x++;
		}

		if ( scrollOffset.y >= 1 )
		{
			scrollOffset.y--;
		}
		else if ( scrollOffset.y <= -1 )
		{
			scrollOffset.y++;
		}
		
		// Set altered material properties
		weaponMaterial.mainTextureOffset = scrollOffset;
	}

	public virtual void BonusWeapon ( bool bonus, bool force = false )
	{
		if ( bonus )
		{
			// Update damage
			_damage = damage * BONUS_DAMAGE;
			weaponRenderer.SetPosition(0, new Vector3(0, offsetRendererBonus));

			// SFX
			AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.PLAYER_BONUS, "Upgrade", true, 0.25f, 0, 0, 0.05f);

			// Stopping first restarts the grow, hold and shrink sequence from the beginning if the
			// bonus is triggered again while it is running.
			StopCoroutine("DelayedBonusWeapon");
			StartCoroutine("DelayedBonusWeapon");
		}
		else
		{
			// Reset damage
			_damage = damage;

			// Reset material
			weaponMaterial.mainTexture = weaponTexture;
			scroll = scrollMax;
			// A forced reset cuts the bonus sound at once, while the normal end fades it over 0.4
			// seconds.
			AudioManager.Instance.FadeAudio(AudioManager.SFXType.PLAYER_BONUS, force ? 0f : 0.4f);

			// Without force, widths and lights are left as they are, because the coroutine's
			// shrink phase animates them back itself.
			if ( force )
			{
				// Reset size
				weaponSize.x = widthCollider;
				weaponRenderer.SetPosition(0, new Vector3(0, offsetRenderer));
				weaponRenderer.SetWidth(widthRenderer, widthRenderer);

				// Reset lights
				weaponLight.intensity = lightIntensity;
				weaponLight.spotAngle = lightWidth;
				weaponLight.transform.localPosition = lightOffset;

				StopCoroutine("DelayedBonusWeapon");
			}
		}
	}

	private IEnumerator DelayedBonusWeapon ()
	{
		// Setup bonus settings
		float timer = 0.15f;
		// Each diff is a rate per second: the full change divided by the duration, so adding rate
		// times frame time covers the change as timer counts down. For example, a width going from
		// 0.5 to 1.1 gives a rate of 4.
		float diffColl = (widthColliderBonus - widthCollider) / timer;
		float diffRend = (widthRendererBonus - 0.375f - widthRenderer) / timer;
		float diffInt = (lightIntensityBonus - lightIntensity) / timer;
		float diffLightWidth = (lightWidthBonus - lightWidth) / timer;
		float diffRendOffset = (offsetRendererBonus - offsetRenderer) / timer;
		Vector3 rendOffset = new Vector3(0, offsetRenderer);
		Vector3 diffLightPos = (lightOffsetBonus - lightOffset) / timer;

		// The width variable follows the renderer width through both loops, so the shrink phase
		// starts from the value the growth loop reached.
		float width = widthRenderer;

		Transform light = weaponLight.transform;

		while ( timer > 0 )
		{
			// Enlarge weapon
			weaponSize.x += diffColl * _deltaTime;

			width += diffRend * _deltaTime;
			rendOffset.y += diffRendOffset * _deltaTime;
			weaponRenderer.SetWidth(width, width);
			weaponRenderer.SetPosition(0, rendOffset);

			// Update lights
			weaponLight.intensity += diffInt * _deltaTime;
			weaponLight.spotAngle += diffLightWidth * _deltaTime;
			light.localPosition += diffLightPos * _deltaTime;
			
			timer -= _deltaTime;
			yield return 0;
		}

		// The denser tiling only takes effect on the next ResizeWeapon call, which reads scroll.
		scroll = scrollMaxBonus;

		weaponMaterial.mainTexture = weaponTextureBonus;
		weaponRenderer.SetWidth(widthRendererBonus, widthRendererBonus);

		if ( PanelHUD.OnBonusActivatedEvent != null )
		{
			PanelHUD.OnBonusActivatedEvent(PlayerBonus.BonusType.UPGRADE, BONUS_DURATION);
		}

		yield return new WaitForSeconds(BONUS_DURATION);

		// This restores damage, texture, scroll and sound, but not the visuals; the loop below
		// narrows those.
		BonusWeapon(false);

		// Setup default settings
		timer = 0.4f;
		diffColl = (widthCollider - widthColliderBonus) / timer;
		diffRend = (widthRenderer - width) / timer;
		diffRendOffset = (offsetRenderer - offsetRendererBonus) / timer;
		diffInt = (lightIntensity - lightIntensityBonus) / timer;
		diffLightWidth = (lightWidth - lightWidthBonus) / timer;
		diffLightPos = (lightOffset - lightOffsetBonus) / timer;

		while ( timer > 0 )
		{
			// Reduce weapon
			weaponSize.x += diffColl * _deltaTime;

			width += diffRend * _deltaTime;
			rendOffset.y += diffRendOffset * _deltaTime;
			weaponRenderer.SetWidth(width, width);
			weaponRenderer.SetPosition(0, rendOffset);

			// Update lights
			weaponLight.intensity += diffInt * _deltaTime;
			weaponLight.spotAngle += diffLightWidth * _deltaTime;
			light.localPosition += diffLightPos * _deltaTime;
			
			timer -= _deltaTime;
			yield return 0;
		}

		// Reset Settings
		weaponSize.x = widthCollider;
		// Assigning exact values removes the drift left when the last frame carries timer below
		// zero.
		weaponRenderer.SetPosition(0, new Vector3(0, offsetRenderer));
		weaponRenderer.SetWidth(widthRenderer, widthRenderer);

		// Reset lights
		weaponLight.intensity = lightIntensity;
		weaponLight.spotAngle = lightWidth;
		light.localPosition = lightOffset;
	}

	void OnTriggerEnter2D ( Collider2D other )
	{
		// Damage target
		UnitController enemy = other.GetComponent<UnitController>();
		
		if ( enemy != null )
		{
			// Multiplying by frame time turns Damage into a per-second rate while overlapping; for
			// example, 50 at 0.02 seconds per frame deals 1 per call.
			enemy.DamageUnit(Damage * Time.deltaTime);

			// SFX
			if ( enemy.Health <= 0 )
			{
				// Setting the flag lets a later ResizeWeapon call with no hit fade the sound.
				weaponHit = true;
				AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_ACTION, "Hit", false, 1f);
			}
		}
	}

	void OnTriggerStay2D ( Collider2D other )
	{
		// Damage target
		UnitController enemy = other.GetComponent<UnitController>();
		
		if ( enemy != null )
		{
			enemy.DamageUnit(Damage * Time.deltaTime);

			// SFX
			if ( enemy.Health <= 0 )
			{
				// The stay callback repeats the enter logic, so a unit that entered earlier still
				// takes damage on every frame it overlaps.
				weaponHit = true;
				AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_ACTION, "Hit", false, 1f);
			}
		}
	}
}
