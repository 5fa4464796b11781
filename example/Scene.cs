// The start does Unity's part for the game's scripts: it builds the objects of the scene the engine
// would load, then the engine stand-in's frame loop runs them. Tests boot the game through it too.
using UnityEngine;

public static class Scene
{
	public static readonly string[] Levels = { "Intro", "Main" };

	/// <summary>Clears the engine and the plug-in stand-ins, then starts the game in the Intro level.</summary>
	public static void Boot()
	{
		Engine.Reset();
		Prime31.PluginStandIns.Reset();
		Engine.Levels = Levels;
		Engine.BuildLevel = Build;
		Engine.Start();
	}

	/// <summary>Intro holds the managers that persist (the audio manager lives under the game
	/// manager, so it persists with it); Main holds the play field's managers. UIManager loads Main.</summary>
	static void Build(int level)
	{
		if (level == 0)
		{
			GameObject game = new GameObject("GameManager");
			game.AddComponent<GameManager>();
			game.AddComponent<AchievementManager>();
			GameObject audio = new GameObject("AudioManager");
			audio.transform.parent = game.transform;
			audio.AddComponent<AudioManager>();

			GameObject ui = new GameObject("UIManager");
			ui.AddComponent<UIRoot>().activeHeight = 720;
			new GameObject("UICamera").transform.parent = ui.transform;
			ui.AddComponent<UIManager>();
		}
		else
		{
			new GameObject("ScoreManager").AddComponent<ScoreManager>();
			GameObject units = new GameObject("UnitManager");
			new GameObject("Units").transform.parent = units.transform;
			units.AddComponent<UnitManager>();
			GameObject effects = new GameObject("EffectsManager");
			new GameObject("VFX").transform.parent = effects.transform;
			effects.AddComponent<EffectsManager>();
			GameObject background = new GameObject("BackgroundManager");
			background.AddComponent<BackgroundManager>().anim = background.AddComponent<Animator>();
		}
	}
}
