using UnityEngine;

/// <summary>
/// Base of the player's bonuses: hidden until activated, and deactivated when an active timer runs
/// out.
/// </summary>
public class PlayerBonus : MonoBehaviour
{
	public enum BonusType {
		NULL,
		REPEL,
		UPGRADE,
		SHIELD
	}

	public BonusType type;
	public float duration;

	protected Transform trans;
	protected float _activeTimer;
	protected bool _activeBonus;
	protected bool _active;

	public bool Active {
		get { return _active; }
		set {
			_active = value;
			gameObject.SetActive(_active);
		}
	}

	void Awake() {
		trans = transform;
		InitializeBonus();
		Active = false;
	}

	void Update() {
		// A bonus without a timer, such as the repel, stays until it is deactivated by hand.
		if (_activeBonus && _activeTimer > 0f) {
			_activeTimer -= Time.deltaTime;
			if (_activeTimer <= 0f) {
				DeactivateBonus();
			}
		}
	}

	public virtual void InitializeBonus() {}

	public virtual void ActivateBonus() {}

	public virtual void DeactivateBonus() {}
}
