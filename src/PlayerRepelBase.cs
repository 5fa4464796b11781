/*
 * A bonus that centers itself at the world origin, plays its Activate animation and marks itself
 * active. Deactivation only clears the bonus flag and leaves the object shown.
 */
using UnityEngine;

public class PlayerRepelBase : PlayerBonus
{
	// Animator
	private const string ANIM_ACTIVE = "Activate";

	// COmponents
	public Animator anim;

	public override void ActivateBonus() {
		// Position
		trans.position = Vector3.zero;

		// Animations
		anim.Play(ANIM_ACTIVE, 0, 0f);

		// Ok
		_activeBonus = true;
		Active = true;
	}

	public override void DeactivateBonus() {
		_activeBonus = false;
	}
}
