/*
 * Base class for units, holding health, an active switch and a cached transform. Awake sets full
 * health and calls InitializeUnit, and Update calls UpdateUnit only while health is positive and
 * the game is in the GAME state. Subclasses override the virtual hooks. Health at or below zero
 * clamps to zero and calls DestroyUnit.
 */
using UnityEngine;

public class UnitController : MonoBehaviour
{
    public float healthMax;
    protected float _health;
    protected bool _active;
    protected float _deltaTime;
    protected Transform _transform;

    /// <summary>
    /// Setting this also turns the GameObject on or off, which stops Unity's Update on it.
    /// </summary>
    public bool Active {
        get { return _active; }
        set {
            _active = value;
            gameObject.SetActive(_active);
        }
    }

    public float Health {
        get { return _health; }
        set {
            _health = value;
            // Each set at or below zero calls DestroyUnit again, even when health was already 0.
            if (_health <= 0) {
                _health = 0;
                DestroyUnit();
            }
        }
    }

    public Vector2 Position {
        get { return new Vector2(_transform.position.x, _transform.position.y); }
    }

    void Awake() {
        Health = healthMax;
        _transform = transform;

        InitializeUnit();
    }

    void Update() {
        if (_health > 0 && GameManager.State == GameManager.GameState.GAME) {
            // The frame time is cached for subclasses to use in UpdateUnit.
            _deltaTime = Time.deltaTime;

            UpdateUnit();
        }
    }

    public virtual void InitializeUnit() {}

    public virtual void SpawnUnit(Vector3 pos) {
        transform.localPosition = pos;
        Health = healthMax;
        Active = true;
    }

    public virtual void ResetUnit() {
        Active = false;
        Health = healthMax;
    }

    public virtual void UpdateUnit() {}

    public virtual void DamageUnit(float damage) {
        // Goes through the Health setter, so damage that brings health to zero destroys the unit.
        Health -= damage;
    }

    public virtual void DestroyUnit() {
        Active = false;
    }
}
