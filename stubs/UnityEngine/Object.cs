// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with Unity's message timing (Awake on an active object, Start before
// the first Update, OnDestroy) driven by Engine's frame loop. It renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;
		public virtual string name { get { return _name; } set { _name = value; } }

		// A destroyed object equals null and is false, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		/// <summary>
		/// Unity's Equals compares the way == does, so a destroyed object equals null there. Here
		/// Equals checks reference identity only, so a destroyed object's Equals(null) is false
		/// even though == null is true.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original) { return Prefab.Instantiate(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Prefab.Instantiate(original, position, rotation);
		}

		/// <summary>Deferred to the end of the frame, as in Unity.</summary>
		public static void Destroy(Object obj) { if (obj != null) Engine.pendingDestroy.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		internal bool inScene;
		internal System.Text.Json.JsonElement? source;
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			transform = new Transform();
			Attach(transform);
			if (inScene) Engine.roots.Add(this);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (inScene) Engine.Wake(this);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		/// <summary>
		/// Unlike Unity, this stub sends no OnEnable or OnDisable. Activating only sends Awake to
		/// components not yet awake, and deactivating only stops coroutines.
		/// </summary>
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (!inScene) return;
			if (!was && activeInHierarchy) Engine.Wake(this);
			// Deactivating stops the coroutines below, as in Unity.
			if (was && !value)
				foreach (MonoBehaviour b in Behaviours()) b.StopAllCoroutines();
		}

		internal IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (Component c in components) if (c is MonoBehaviour && !c.destroyed) yield return (MonoBehaviour)c;
			foreach (Transform child in transform.children.ToList())
				foreach (MonoBehaviour b in child.gameObject.Behaviours()) yield return b;
		}

		/// <summary>
		/// When no component has the method, this stub logs nothing. Unity's SendMessage requires a
		/// receiver by default and logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToList())
				if (c is MonoBehaviour) Engine.Send((MonoBehaviour)c, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.Find(GetType(), methodName, value == null ? 0 : 1);
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, methodName);
			coroutines.Add(c);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList()) c.Stop();
		}
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return _parent; }
			// Keeps the world position and rotation, as Unity's parent setter does.
			set { SetParent(value, true); }
		}

		public void SetParent(Transform value, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (_parent != null) _parent.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			_parent = value;
			if (_parent != null) _parent.children.Add(this);
			else if (gameObject.inScene) Engine.roots.Add(gameObject);
			if (worldPositionStays) { position = pos; rotation = rot; }
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }

		public Vector3 position
		{
			// Transform here has no scale, so a world position is the parent's position plus the
			// parent's rotation applied to the local position; Unity also multiplies by the
			// parent's scale. For example, a child at local (1,0,0) under an unrotated parent at
			// (2,0,0) lands at (3,0,0) here whatever scale the parent would have in Unity.
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
			set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		/// <summary>A child by name, or by a path such as "a/b".</summary>
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}
}
