using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Pooled enemy that heads for the centre; at zero health it raises OnEnemyDestroyedEvent and goes
/// back to the pool.
/// </summary>
public class EnemyController : UnitController
{
    public static Action<EnemyController> OnEnemyDestroyedEvent;

    public int score;
    public float speed;

    private Vector3 _direction;
    private Vector3 _repelStart;
    private Vector3 _repelTarget;
    private float _repelTime;
    private float _repelTimer;
    private bool _repelStop;

    public override void SpawnUnit(Vector3 pos) {
        base.SpawnUnit(pos);
        _direction = -pos.normalized;
        _repelTimer = 0f;
    }

    /// <summary>
    /// Split children start off along dir and then turn towards the centre.
    /// </summary>
    public void SpawnUnitSplit(Vector3 pos, Vector3 dir) {
        SpawnUnit(pos);
        _direction = dir.normalized;
    }

    public override void UpdateUnit() {
        if (_repelTimer > 0f) {
            _repelTimer -= _deltaTime;
            _transform.position = Vector3.Lerp(_repelStart, _repelTarget, 1f - _repelTimer / _repelTime);
            if (_repelStop) {
                return;
            }
        }
        _direction = Vector3.Lerp(_direction, -_transform.position.normalized, _deltaTime).normalized;
        _transform.position += _direction * speed * _deltaTime;
    }

    /// <summary>
    /// Damage keeps arriving after death, so only a unit still active is counted.
    /// </summary>
    public override void DestroyUnit() {
        if (!_active) {
            return;
        }
        base.DestroyUnit();
        if (OnEnemyDestroyedEvent != null) {
            OnEnemyDestroyedEvent(this);
        }
    }

    /// <summary>
    /// Pushes the unit out along its bearing to radius over time; a stopped unit does not move on its
    /// own meanwhile.
    /// </summary>
    public void RepelUnit(float radius, float time, bool stop) {
        _repelStart = _transform.position;
        _repelTarget = _repelStart.normalized * radius;
        _repelTime = time;
        _repelTimer = time;
        _repelStop = stop;
    }

    /// <summary>
    /// Removes the unit after delay without scoring it.
    /// </summary>
    public void EndUnit(float delay) {
        StartCoroutine(DelayedEnd(delay));
    }

    private IEnumerator DelayedEnd(float delay) {
        yield return new WaitForSeconds(delay);
        Active = false;
    }
}
