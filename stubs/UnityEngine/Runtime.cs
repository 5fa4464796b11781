// Stand-in for Unity's runtime services (UnityEngine): Time, Application, Input, Screen,
// PlayerPrefs, Debug, Resources and Shader, as the game's scripts call them. Values a device would
// give (keys, touches, platform, data folder) are set by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		internal static int FrameRate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 30; } }

		internal static void Advance()
		{
			unscaledDeltaTime = 1f / FrameRate;
			unscaledTime += unscaledDeltaTime;
			deltaTime = unscaledDeltaTime * timeScale;
			time += deltaTime;
		}

		internal static void Reset() { timeScale = 1f; deltaTime = time = unscaledDeltaTime = unscaledTime = 0; }
	}

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		/// <summary>A writable folder; the host may point it elsewhere.</summary>
		public static string persistentDataPath = DefaultDataPath();
		public static int loadedLevel { get; internal set; }
		/// <summary>Stand-in only: set once Quit is called.</summary>
		public static bool quitRequested { get; private set; }
		static readonly List<string> screenshots = new List<string>();

		static string DefaultDataPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "game-data");
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }

		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }

		/// <summary>Written at the end of the frame, as a blank image, relative to persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename) { screenshots.Add(filename); }

		internal static void EndOfFrame()
		{
			foreach (string f in screenshots) File.WriteAllBytes(Path.Combine(persistentDataPath, f), BlankPng);
			screenshots.Clear();
		}

		internal static void Reset()
		{
			targetFrameRate = -1;
			platform = RuntimePlatform.LinuxPlayer;
			quitRequested = false;
			loadedLevel = 0;
			screenshots.Clear();
		}

		// A 1x1 transparent PNG.
		static readonly byte[] BlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
	}

	public enum KeyCode { LeftArrow, RightArrow, Escape }

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static int downFrame;
		/// <summary>Stand-in only: the touches the host sets.</summary>
		public static readonly List<Touch> touches = new List<Touch>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return downFrame == Engine.Frame && down.Contains(key); }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }

		/// <summary>Stand-in only: presses or releases a key; a press counts as down in the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (!pressed) { held.Remove(key); return; }
			if (held.Add(key))
			{
				if (downFrame != Engine.Frame + 1) down.Clear();
				down.Add(key);
				downFrame = Engine.Frame + 1;
			}
		}

		internal static void Reset() { held.Clear(); down.Clear(); touches.Clear(); }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static bool HasKey(string key) { return ints.ContainsKey(key); }
		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		/// <summary>Stand-in only: every line logged, for a host to read.</summary>
		public static readonly List<string> Lines = new List<string>();

		static void Write(string line) { Lines.Add(line); Console.WriteLine(line); }
		public static void Log(object message) { Write(message + ""); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception e) { Write("Exception: " + e); }
	}

	public static class Shader
	{
		public static void WarmupAllShaders() { }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		/// <summary>A TextAsset from path.txt or path.json, a GameObject from path.prefab, and blank
		/// placeholders for audio clips, textures and materials; null when there is no such file.</summary>
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o)) return o;
			string file = Path.Combine(Root, path);
			if (type == typeof(TextAsset))
			{
				string found = File.Exists(file + ".txt") ? file + ".txt" : File.Exists(file + ".json") ? file + ".json" : null;
				o = found == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(found) };
			}
			else if (type == typeof(GameObject))
				o = File.Exists(file + ".prefab") ? Prefab.Load(File.ReadAllText(file + ".prefab")) : null;
			else
			{
				o = (Object)Activator.CreateInstance(type);
				o.name = Path.GetFileName(path);
			}
			return cache[key] = o;
		}

		public static void UnloadUnusedAssets() { }
	}
}
