// Test helpers: boot the game through the start's scene builder and read its state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives every test class the same entry points. The game keeps its state in statics and
/// singletons, so the assembly runs tests one at a time.
/// </summary>
static class Game
{
	/// <summary>Boots into MENU with a fresh data folder, or the one given (to load a save).</summary>
	public static void Boot(string dataPath = null)
	{
		// Each boot gets its own temporary folder unless a save folder is passed, so a test never
		// reads another test's save.
		Application.persistentDataPath = dataPath ?? NewFolder();
		// A fixed seed makes spawns and waves repeat from run to run.
		UnityEngine.Random.InitState(7);
		Scene.Boot();
		RunUntil(() => GameManager.State == GameManager.GameState.MENU);
	}

	public static string NewFolder()
	{
		string path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	public static void RunUntil(Func<bool> done, float seconds = 10f)
	{
		// Counts 30 steps per simulated second, so the default 10 s allows 300 steps. It stops as
		// soon as the condition holds and fails the test if the condition never does.
		for (int i = 0; i < seconds * 30 && !done(); i++) Engine.Step();
		Assert.True(done(), "condition not met in " + seconds + " s");
	}

	/// <summary>From MENU into a run.</summary>
	public static void Play()
	{
		GameManager.Instance.AttemptChangeState(GameManager.GameState.GAME);
		Engine.Step();
	}

	public static GameObject Find(string path)
	{
		// Splits only at the first slash. "UIManager/UICamera/PanelHUD" takes the root UIManager,
		// then looks up "UICamera/PanelHUD" beneath it.
		string[] parts = path.Split(new[] { '/' }, 2);
		GameObject root = Engine.Roots.First(g => g.name == parts[0]);
		return parts.Length == 1 ? root : root.transform.FindChild(parts[1]).gameObject;
	}

	public static List<GameObject> Children(GameObject parent)
	{
		return Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).gameObject).ToList();
	}

	public static GameObject Panel(string name) { return Find("UIManager/UICamera/" + name); }

	public static PlayerController Player { get { return Get<PlayerController>(UnitManager.Instance, "player"); } }

	public static T Get<T>(object target, string field)
	{
		// Walks up the base types, because reflection on a derived type does not return private
		// fields declared on its bases. The first match wins, and if no type has the field it
		// throws MissingFieldException.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null) return (T)f.GetValue(target);
		}
		throw new MissingFieldException(field);
	}

	public static T Get<T>(Type type, string field)
	{
		// Reads a static field declared on the given type itself, with no walk up the base types.
		return (T)type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
	}
}

static class Units
{
	public static Dictionary<UnitManager.UnitType, List<UnitController>> Pools
	{
		get { return Game.Get<Dictionary<UnitManager.UnitType, List<UnitController>>>(UnitManager.Instance, "unitDict"); }
	}

	public static List<UnitController> Active { get { return Pools.Values.SelectMany(l => l).Where(u => u.Active).ToList(); } }

	/// <summary>A pooled enemy placed at pos through the game's swarm spawn.</summary>
	public static EnemyController At(float x, float y, UnitManager.UnitType type = UnitManager.UnitType.ENEMY_SWARM_SMALL)
	{
		// The cast passes a null from an exhausted pool through as null, which the spawn tests
		// check for.
		return (EnemyController)UnitManager.Instance.SpawnSwarmUnit(type, new Vector2(x, y));
	}

	public static AudioSource Source(string name) { return Game.Find("GameManager/AudioManager/" + name + "_Source").GetComponent<AudioSource>(); }
}
