// Stand-in for Unity's built-in components and assets (UnityEngine): they keep the state the
// scripts set and read, and play, draw or light nothing. Physics2D answers geometric queries over
// the active colliders; it simulates nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds; a placeholder clip lasts one second unless its prefab says otherwise.</summary>
		public float length = 1f;
	}

	public class Renderer : Component
	{
		public int sortingOrder;
		public Material sharedMaterial;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public float startWidth, endWidth;
		public readonly Vector3[] positions = new Vector3[2];
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float spotAngle = 30f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	/// <summary>Remembers every state it was told to play, newest last.</summary>
	public class Animator : Behaviour
	{
		public readonly List<string> played = new List<string>();
		public bool playback = true;
		public void Play(string state, int layer = -1, float normalizedTime = 0f) { played.Add(state); }
		public void CrossFade(string state, float duration, int layer = -1, float normalizedTime = 0f) { played.Add(state); }
		public void StopPlayback() { playback = false; }
	}

	/// <summary>Plays nothing; isPlaying holds from Play until Stop, or for a clip that does not loop,
	/// until its length has passed in unscaled time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool mute, loop;
		bool playing;
		float startedAt;

		public bool isPlaying { get { return playing && clip != null && (loop || Time.unscaledTime - startedAt < clip.length); } }
		public void Play() { playing = clip != null; startedAt = Time.unscaledTime; }
		public void Stop() { playing = false; }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 center;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
	}

	public static class Physics2D
	{
		/// <summary>The nearest active box on the masked layers crossed by the ray, or an empty hit.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			float nearest = float.MaxValue;
			foreach (BoxCollider2D box in Colliders(layerMask))
			{
				Vector2 o = ToLocal(box, origin), d = Quaternion.Inverse(box.transform.rotation) * (Vector3)direction.normalized;
				float enter = 0, exit = distance;
				if (!Slab(o.x, d.x, box.size.x / 2, ref enter, ref exit) || !Slab(o.y, d.y, box.size.y / 2, ref enter, ref exit)) continue;
				if (enter < nearest)
				{
					nearest = enter;
					best = new RaycastHit2D { collider = box, point = origin + direction.normalized * enter, distance = enter };
				}
			}
			return best;
		}

		/// <summary>With a distance of zero, every active box on the masked layers that the circle touches.</summary>
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			foreach (BoxCollider2D box in Colliders(layerMask))
			{
				Vector2 o = ToLocal(box, origin);
				float dx = Math.Max(Math.Abs(o.x) - box.size.x / 2, 0), dy = Math.Max(Math.Abs(o.y) - box.size.y / 2, 0);
				if (dx * dx + dy * dy <= radius * radius) hits.Add(new RaycastHit2D { collider = box, point = box.transform.position });
			}
			return hits.ToArray();
		}

		static IEnumerable<BoxCollider2D> Colliders(int layerMask)
		{
			return Engine.AllObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled && !c.destroyed);
		}

		static Vector2 ToLocal(BoxCollider2D box, Vector2 p)
		{
			return Quaternion.Inverse(box.transform.rotation) * ((Vector3)p - box.transform.position) - (Vector3)box.center;
		}

		static bool Slab(float o, float d, float half, ref float enter, ref float exit)
		{
			if (Math.Abs(d) < 1e-6f) return Math.Abs(o) <= half;
			float t1 = (-half - o) / d, t2 = (half - o) / d;
			enter = Math.Max(enter, Math.Min(t1, t2));
			exit = Math.Min(exit, Math.Max(t1, t2));
			return enter <= exit;
		}
	}
}
