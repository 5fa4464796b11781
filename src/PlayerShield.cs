/*
 * Animates a shield sprite and its particles. Reset moves the shield out along its up vector and
 * spins it one full turn, then restores its spawn rotation. Exit stops the particles and fades the
 * sprite out. Both spread their change evenly over the given delay in a coroutine, stepping once
 * per frame.
 */
using UnityEngine;
using System.Collections;

public class PlayerShield : MonoBehaviour
{
	// Componentes
	public SpriteRenderer shieldSprite;
	public ParticleSystem shieldVFX;

	// Privados
	private Quaternion spawnRot;

	public void Initialize(Quaternion rot) {
		spawnRot = rot;
	}

	public void Reset(float delay, float dist) {
		StartCoroutine(DelayedReset(delay, dist));
	}

	/// <summary>
	/// The speed and spin are chosen to finish the distance and exactly 360 degrees in delay
	/// seconds: delay 0.5 with dist 2 gives 4 units/s and 720 deg/s.
	/// </summary>
	private IEnumerator DelayedReset(float delay, float dist) {
		// Referências
		Transform t = transform;
		float timer = delay;
		Vector3 speed = t.up * dist / timer;
		Vector3 rot = new Vector3(0f, 0f, 360f) / timer;

		// Posição e resete de VFX
		t.localPosition = Vector3.zero;
		t.localRotation = spawnRot;

		shieldSprite.color = Color.white;
		shieldVFX.Clear();
		shieldVFX.Play();

		while (timer > 0f) {
			float dt = Time.deltaTime;

			// Atualiza timer
			timer -= dt;

			// Atualiza pos
			t.localPosition += speed * dt;
			t.Rotate(rot * dt);

			yield return 0;
		}

		// Frame steps overshoot the timer a little, so the rotation is snapped back to the spawn
		// rotation at the end.
		t.localRotation = spawnRot;
	}

	public void Exit(float delay, float dist) {
		StartCoroutine(DelayedExit(delay, dist));
	}

	private IEnumerator DelayedExit(float delay, float dist) {
		// Referências
		float timer = delay;
		Color color = Color.white;
		// Alpha falls from 1 toward 0 across the delay; with delay 0.25 it drops 4 per second.
		float alphaRate = 1f / delay;

		shieldVFX.Stop();

		while (timer > 0f) {
			float dt = Time.deltaTime;

			// Atualiza timer
			timer -= dt;
			color.a -= alphaRate * dt;
			shieldSprite.color = color;

			yield return 0;
		}

		shieldVFX.Clear();
	}
}
