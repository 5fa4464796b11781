// Stand-in for the part of the Unity engine that runs scripts: the frame loop, messages sent by
// reflection, coroutines, deferred destruction and level loading. A host (example/, tests/) builds
// the scene's objects and calls Step or Run; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		/// <summary>The scene's root objects, for a host to look into.</summary>
		public static IEnumerable<GameObject> Roots { get { return roots; } }
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string levelToLoad;

		/// <summary>The host's scene builder: builds the objects of the level with this index.</summary>
		public static Action<int> BuildLevel;
		public static string[] Levels = new string[0];
		internal static int Frame { get; private set; }

		/// <summary>Runs one frame: time, Start, Update, coroutines, then destruction and level loads.</summary>
		public static void Step()
		{
			Frame++;
			Time.Advance();
			List<MonoBehaviour> live = AllBehaviours().ToList();
			foreach (MonoBehaviour b in live)
				if (!b.started && Runs(b)) { b.started = true; Send(b, "Start", null); }
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b)) Send(b, "Update", null);
			foreach (Coroutine c in coroutines.ToList()) c.Resume();
			coroutines.RemoveAll(c => c.done);
			EndOfFrame();
		}

		/// <summary>Runs the frame loop for this many seconds of unscaled game time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * Time.FrameRate);
			for (int i = 0; i < frames; i++) Step();
		}

		/// <summary>Destroys everything and resets the engine's state, between runs of a host.</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToList()) DestroyNow(go);
			roots.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			levelToLoad = null;
			Frame = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			Resources.cache.Clear();
			Debug.Lines.Clear();
		}

		internal static void LoadLevel(string name) { levelToLoad = name; }

		/// <summary>Builds level 0 and sends nothing more: Unity starts a game this way.</summary>
		public static void Start()
		{
			Application.loadedLevel = 0;
			BuildLevel(0);
		}

		static void EndOfFrame()
		{
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				if (o is GameObject) DestroyNow((GameObject)o);
				else if (o is Component && !o.destroyed) DestroyComponent((Component)o);
			}
			Application.EndOfFrame();
			if (levelToLoad != null)
			{
				int index = Array.IndexOf(Levels, levelToLoad);
				levelToLoad = null;
				foreach (GameObject go in roots.Where(g => !g.keepOnLoad).ToList()) DestroyNow(go);
				Application.loadedLevel = index;
				BuildLevel(index);
				foreach (MonoBehaviour b in AllBehaviours().Where(b => b.awoken).ToList()) Send(b, "OnLevelWasLoaded", index);
			}
		}

		internal static IEnumerable<MonoBehaviour> AllBehaviours()
		{
			return roots.ToList().SelectMany(g => g.Behaviours());
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			var stack = new Stack<Transform>(roots.Select(g => g.transform));
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				yield return t.gameObject;
				foreach (Transform c in t.children) stack.Push(c);
			}
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy; }

		/// <summary>Sends Awake to the components below this object that are active and not yet awake.</summary>
		internal static void Wake(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour b in go.Behaviours().ToList())
				if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake", null); }
		}

		internal static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToList()) DestroyComponent(c);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			roots.Remove(go);
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				b.StopAllCoroutines();
				if (b.awoken) Send(b, "OnDestroy", null);
			}
			c.destroyed = true;
		}

		/// <summary>Calls a message method, private ones too, as Unity does.</summary>
		internal static void Send(MonoBehaviour b, string name, object arg)
		{
			if (b.destroyed) return;
			MethodInfo m = Find(b.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? null : Find(b.GetType(), name, 0));
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[key] = m;
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running coroutine; waits on null or a number (a frame), WaitForSeconds (scaled time)
	/// or another Coroutine (its end).</summary>
	public class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		int frame;
		float resumeAt;
		Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal void Resume()
		{
			if (done || frame == Engine.Frame) return;
			if (waitFor != null && !waitFor.done) return;
			if (Time.time < resumeAt) return;
			Step();
		}

		internal void Step()
		{
			frame = Engine.Frame;
			waitFor = null;
			resumeAt = 0;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { Stop(); return; }
			object current = routine.Current;
			if (current is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)current).seconds;
			else if (current is Coroutine) waitFor = (Coroutine)current;
		}
	}
}
