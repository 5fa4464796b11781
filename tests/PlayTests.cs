/*
 * Drives whole runs through the booted scene: run start, timed waves and level ups, turning by key
 * and touch, beam reach and damage, the three bonuses, pooled spawns, death through results,
 * pausing, player swaps, and the spawn timer and music intensity rules. Most tests boot, call
 * Game.Play, then step the engine and read private fields by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using GameState = GameManager.GameState;
using UnitType = UnitManager.UnitType;

public class PlayTests
{
	[Fact]
	public void StartingARunResetsScoreUnitsAndPlayer()
	{
		Game.Boot();
		// Sets a score and a live enemy in the menu so the test can see the run start clear both.
		ScoreManager.Instance.Score = 7;
		Units.At(0, 3).Active = true;
		Game.Play();
		Assert.Equal(GameState.GAME, GameManager.State);
		Assert.Equal(0, ScoreManager.Instance.Score);
		Assert.Empty(Units.Active);
		Assert.True(Game.Player.Active);
		// The idle head turn is the second-to-last clip, because another clip follows it when the
		// run starts.
		Assert.Equal("HeadTurn_Idle", Game.Player.anim.played[Game.Player.anim.played.Count - 2]);
		Assert.True(Game.Panel("PanelHUD").activeSelf);
		Assert.False(Game.Panel("PanelMenu").activeSelf);
		Assert.Equal("0", Game.Panel("PanelHUD").GetComponent<PanelHUD>().labelScore.text);
		Assert.Equal("EnemyAmbient1", Units.Source("ENEMY_AMBIENT").clip.name);
		// By 1.5 s into the run the menu music has stopped and the enemy ambience plays.
		Engine.Run(1.5f);
		Assert.False(Units.Source("Music").isPlaying);
		Assert.True(Units.Source("ENEMY_AMBIENT").isPlaying);
	}

	[Fact]
	public void WavesSpawnAtTheRingAndTheLevelRises()
	{
		Game.Boot();
		Game.Play();
		// Within 2 s the first wave brings one small enemy on the spawn ring, about 5 units from
		// the centre.
		Game.RunUntil(() => UnitManager.Instance.UnitCount > 0, 2f);
		UnitController first = Units.Active.Single();
		// Pooled unit names begin with the unit type, so the first two underscore-separated parts
		// are rejoined and compared.
		Assert.Equal(UnitType.ENEMY_SMALL.ToString(), first.name.Split('_')[0] + "_" + first.name.Split('_')[1]);
		Assert.InRange(first.Position.magnitude, 4.9f, 5f);
		Animator background = BackgroundManager.Instance.anim;
		background.played.Clear();
		// Within 12 s the bonus enemy appears at a corner about (±5, ±3.25). The lightning side
		// follows the sign of its y: top when y is positive.
		Game.RunUntil(() => Units.Pools[UnitType.ENEMY_BONUS][0].Active, 12f);
		Vector2 corner = Units.Pools[UnitType.ENEMY_BONUS][0].Position;
		Assert.Equal(5f, System.Math.Abs(corner.x), 1);
		Assert.Equal(3.25f, System.Math.Abs(corner.y), 1);
		Assert.Equal(corner.y > 0 ? "Lightning_Top" : "Lightning_Bottom", background.played.Single());
		// By then the level has risen once and the music intensity has gone to 1.
		Assert.Equal(1, Game.Get<int>(UnitManager.Instance, "level"));
		Assert.Equal(1, Game.Get<int>(AudioManager.Instance, "_audioMusicIntensity"));
		Assert.True(UnitManager.Instance.GameTime > 12f);
	}

	[Fact]
	public void KeysAndTouchesTurnThePlayerAndTheBeamStopsAtAnEnemy()
	{
		Game.Boot();
		Game.Play();
		PlayerController player = Game.Player;
		EnemyController enemy = Units.At(0, 3);
		Engine.Step();
		// The beam ends half a unit past the enemy's near edge (y = 3 - 0.25).
		Assert.InRange(player.weapon.weaponCollider.size.y, 3.2f, 3.25f);
		// The drawn line stops 0.5 short of the collider's end: a collider of 3.25 puts the line
		// end at 2.75, the enemy's near edge.
		Assert.Equal(player.weapon.weaponCollider.size.y - 0.5f, player.weapon.weaponRenderer.positions[1].y);
		// Once the enemy is back in its pool, the beam returns to full DIST_WEAPON length on the
		// next step.
		enemy.ResetUnit();
		Engine.Step();
		Assert.Equal(PlayerController.DIST_WEAPON, player.weapon.weaponCollider.size.y);

		var events = new List<string>();
		// Each rotate event records its left and right flags. Left held, release, touch and lift
		// give left on, all off, right on, all off.
		System.Action<bool, bool> record = (left, right) => events.Add(left + "," + right);
		PlayerController.OnPlayerRotateEvent += record;
		Input.SetKey(KeyCode.LeftArrow, true);
		Engine.Run(0.5f);
		float left = player.transform.up.x;
		Assert.True(left < -0.1f);
		Assert.Equal("HeadTurn_Left", player.anim.played.Last());
		Input.SetKey(KeyCode.LeftArrow, false);
		Engine.Step();
		Assert.Equal("HeadTurn_Idle", player.anim.played.Last());

		// With the platform set to Android, a touch at x 1000 turns the player right, raising up.x
		// above its left-turn value.
		Application.platform = RuntimePlatform.Android;
		Input.touches.Add(new Touch { position = new Vector2(1000, 300) });
		Engine.Run(0.5f);
		Assert.True(player.transform.up.x > left);
		Assert.Equal("HeadTurn_Right", player.anim.played.Last());
		Input.touches.Clear();
		Engine.Step();
		PlayerController.OnPlayerRotateEvent -= record;
		Assert.Equal(new[] { "True,False", "False,False", "False,True", "False,False" }, events);
	}

	[Fact]
	public void TheBeamKillsAnEnemyForItsScore()
	{
		Game.Boot();
		Game.Play();
		// One trigger enter brings this enemy to 3 − 5/30 ≈ 2.833 health, a 1/30 s share of the
		// weapon's 5 damage taken from 3.
		EnemyController enemy = Units.At(0, 3, UnitType.ENEMY_SWARM_MEDIUM);
		Assert.Equal(1, UnitManager.Instance.UnitCount);
		GameObject beam = Game.Player.weapon.gameObject;
		Collider2D collider = enemy.GetComponent<BoxCollider2D>();
		beam.SendMessage("OnTriggerEnter2D", collider);
		Assert.Equal(3f - 5f / 30f, enemy.Health, 3);
		// Sends a trigger stay each step until the enemy drops out, which must happen within 1 s.
		// The kill is worth 2 points.
		Game.RunUntil(() => { beam.SendMessage("OnTriggerStay2D", collider); return !enemy.Active; }, 1f);
		Assert.Equal(2, ScoreManager.Instance.Score);
		Assert.Equal("2", Game.Panel("PanelHUD").GetComponent<PanelHUD>().labelScore.text);
		Assert.Equal(0, UnitManager.Instance.UnitCount);
		// A stay against the dead enemy adds nothing, so each kill scores once.
		beam.SendMessage("OnTriggerStay2D", collider);
		Assert.Equal(2, ScoreManager.Instance.Score);
	}

	[Fact]
	public void RepelUpgradeAndShield()
	{
		Game.Boot();
		Game.Play();
		EnemyController near = Units.At(0, 3), far = Units.At(0, -9);
		// After 0.67 s of repel the enemy that started 3 out sits at 6.5, while the one that
		// started 9 out is at about 8.3.
		UnitManager.Instance.ActivateBonus(PlayerBonus.BonusType.REPEL);
		Engine.Run(0.67f);
		Assert.Equal(6.5f, near.Position.magnitude, 2);
		Assert.InRange(far.Position.magnitude, 8.2f, 8.4f);

		PlayerWeapon weapon = Game.Player.weapon;
		// Upgrade sets damage to 50 and time to 0.1 at once. Time is back to 1 within 5 s, but
		// damage stays 50 until it falls to 5 within the next 2 s.
		UnitManager.Instance.ActivateBonus(PlayerBonus.BonusType.UPGRADE);
		Assert.Equal(50f, weapon.Damage);
		Assert.Equal(0.1f, Time.timeScale);
		Engine.Run(5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(50f, weapon.Damage);
		Game.RunUntil(() => weapon.Damage == 5f, 2f);
		Engine.Run(1f);
		// Once the upgrade ends, the beam material shows the weapon texture again, with its x
		// scale equal to the beam size / 7.5 × scrollMax.
		Material beam = weapon.weaponRenderer.sharedMaterial;
		Assert.Same(weapon.weaponTexture, beam.mainTexture);
		Assert.Equal(Game.Get<float>(weapon, "_size") / 7.5f * weapon.scrollMax, beam.mainTextureScale.x, 3);

		// Shield turns on four active shield pieces and a 400-wide HUD bar, which shrinks to
		// 300–399 within 0.5 s.
		UnitManager.Instance.ActivateBonus(PlayerBonus.BonusType.SHIELD);
		GameObject shield = Game.Find("UnitManager/Units/Shield");
		Assert.True(shield.activeSelf);
		Assert.Equal(4, Game.Children(shield).Count(s => s.activeInHierarchy && s.GetComponent<PlayerShield>() != null));
		Assert.Equal(400, Game.Panel("PanelHUD").GetComponent<PanelHUD>().widgetBonus.width);
		Engine.Run(0.5f);
		Assert.InRange(Game.Panel("PanelHUD").GetComponent<PanelHUD>().widgetBonus.width, 300, 399);
		// An enemy 1.2 units out that enters the shield's trigger is removed at once.
		EnemyController touching = Units.At(0, 1.2f);
		shield.SendMessage("OnTriggerEnter2D", touching.GetComponent<BoxCollider2D>());
		Assert.False(touching.Active);
	}

	[Fact]
	public void ShieldStaysForItsDurationThenLeavesAfterItsExit()
	{
		Game.Boot();
		Game.Play();
		UnitManager.Instance.ActivateBonus(PlayerBonus.BonusType.SHIELD);
		PlayerShieldBase shield = Game.Find("UnitManager/Units/Shield").GetComponent<PlayerShieldBase>();
		// Timing starts only after the bonus slow-down ends. From then the shield's bonus flag
		// stays on for 5.8 to 5.9 s.
		Game.RunUntil(() => Time.timeScale == 1f, 2f);
		float since = Time.time;
		Game.RunUntil(() => !Game.Get<bool>(shield, "_activeBonus"), 7f);
		Assert.InRange(Time.time - since, 5.8f, 5.9f);
		// When the flag drops, the shield plays Exit but stays active for another 0.9 to 1.1 s.
		Assert.True(shield.Active);
		Assert.Equal("Exit", shield.shieldAnim.played.Last());
		Engine.Run(0.9f);
		Assert.True(shield.Active);
		Engine.Run(0.2f);
		Assert.False(shield.Active);
	}

	[Fact]
	public void SplitAndSwarmSpawnsTakeFreePooledUnits()
	{
		Game.Boot();
		Game.Play();
		// Asks for 8 split units 0.5 from (3, 0), but the pool holds only 6. All 6 are placed at
		// that radius and a NOT ENOUGH warning is logged.
		UnitManager.Instance.SpawnSplitUnit(UnitType.ENEMY_SPLIT_SMALL, new Vector2(3, 0), 0.5f, 8);
		List<UnitController> split = Units.Pools[UnitType.ENEMY_SPLIT_SMALL];
		Assert.All(split, u => Assert.InRange((u.Position - new Vector2(3, 0)).magnitude, 0.49f, 0.51f));
		Assert.All(split, u => Assert.True(u.Active));
		Assert.Contains("Warning: NOT ENOUGH: ENEMY_SPLIT_SMALL", Debug.Lines);
		UnitManager.Instance.SpawnSplitUnit(UnitType.ENEMY_SPLIT_MEDIUM, new Vector2(1, 1), new Vector3(1, 0, 0));
		Assert.Equal(new Vector2(1, 1).x, Units.Pools[UnitType.ENEMY_SPLIT_MEDIUM][0].Position.x);
		// The swarm pool yields 8 units and then null. The count is 6 split small + 1 split medium
		// + 8 swarm = 15.
		for (int i = 0; i < 8; i++) Assert.NotNull(Units.At(-2, i));
		Assert.Null(Units.At(-2, 9));
		Assert.Equal(6 + 1 + 8, UnitManager.Instance.UnitCount);
	}

	[Fact]
	public void DeathRunsToResultsAndEndgame()
	{
		Game.Boot();
		Game.Play();
		ScoreManager.Instance.Score = 4;
		EnemyController centre = Units.At(0, 0.3f), away = Units.At(0, 4);
		// An enemy touching the player ends the run at once with time stopped. Within 1 s the game
		// is in DEATH, a screenshot exists and time runs again.
		Game.Player.gameObject.SendMessage("OnTriggerEnter2D", centre.GetComponent<BoxCollider2D>());
		Assert.Equal(GameState.GAME_OVER, GameManager.State);
		Assert.Equal(0f, Time.timeScale);
		string shot = Path.Combine(Application.persistentDataPath, SocialManager.SCREENSHOT_NAME);
		Game.RunUntil(() => GameManager.State == GameState.DEATH, 1f);
		Assert.True(File.Exists(shot));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("None", Game.Player.anim.played.Last());
		Assert.True(Game.Panel("PanelDeath").activeSelf);
		// Half a second into DEATH, the enemy that killed the player is gone, the other remains,
		// and the death widget is 256 to 300 wide.
		Engine.Run(0.5f);
		Assert.False(centre.Active);
		Assert.True(away.Active);
		Assert.InRange(Game.Panel("PanelDeath").GetComponent<PanelDeath>().widgetCenter.width, 256, 300);
		Game.RunUntil(() => GameManager.State == GameState.RESULTS, 2f);
		Assert.True(Game.Panel("PanelResults").activeSelf);

		// ENDGAME clears every unit and returns to the menu with a bright top flash. Starting
		// again resets the score and hides the vignette.
		GameManager.Instance.AttemptChangeState(GameState.ENDGAME);
		Engine.Run(0.5f);
		Assert.Empty(Units.Active);
		Assert.False(Game.Panel("PanelDeath").activeSelf);
		Assert.True(Game.Panel("PanelMenu").activeSelf);
		Assert.Equal("Lightning_Top", BackgroundManager.Instance.anim.played.Last());
		Assert.InRange(PanelVignette.Instance.widgetFlash.alpha, 0.8f, 1f);

		GameManager.Instance.AttemptChangeState(GameState.GAME);
		Assert.Equal(0, ScoreManager.Instance.Score);
		Assert.False(Game.Panel("PanelVignette").activeSelf);
		Assert.True(Game.Player.weapon.gameObject.activeSelf);
	}

	[Fact]
	public void PauseFreezesTheRunAndResumeKeepsIt()
	{
		Game.Boot();
		Game.Play();
		Engine.Run(2f);
		EnemyController enemy = Units.At(0, 4);
		ScoreManager.Instance.Score = 3;
		// The application pause message puts the game into PAUSED: time stops, ambience goes
		// silent and the pause panel shows. A further second moves no enemy.
		Game.Find("GameManager").SendMessage("OnApplicationPause", true);
		Assert.Equal(GameState.PAUSED, GameManager.State);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, Units.Source("ENEMY_AMBIENT").volume);
		Assert.True(Game.Panel("PanelPause").activeSelf);
		Vector2 at = enemy.Position;
		Engine.Run(1f);
		Assert.Equal(at.y, enemy.Position.y);
		Assert.Equal(0.6f, PanelBackdrop.Instance.spriteBkg.GetComponent<UIWidget>().alpha, 2);

		// Resuming restores time, volume, score and the enemy, which moves down again on the next
		// step.
		GameManager.Instance.AttemptChangeState(GameState.GAME);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(3, ScoreManager.Instance.Score);
		Assert.True(enemy.Active);
		Assert.Equal(1f, Units.Source("ENEMY_AMBIENT").volume);
		Engine.Step();
		Assert.True(enemy.Position.y < at.y);
	}

	[Fact]
	public void ChangingAndHidingThePlayer()
	{
		Game.Boot();
		// In settings the player sits at x 100. After the swap to Player3 it stays there with a
		// single player object, and back in the menu it returns to x 0.
		UIManager.Instance.AttemptUITransition(UIManager.UIState.SETTINGS);
		Assert.Equal(100f, Game.Player.transform.localPosition.x);
		PanelSettings.OnPlayerChangedEvent(3);
		Engine.Run(0.2f);
		Assert.Equal("Player3", Game.Player.name);
		Assert.Equal(100f, Game.Player.transform.localPosition.x);
		Assert.Single(Game.Children(Game.Find("UnitManager/Units")), g => g.GetComponent<PlayerController>() != null);
		UIManager.Instance.AttemptUITransition(UIManager.UIState.MENU);
		Assert.Equal(0f, Game.Player.transform.localPosition.x);
	}

	[Fact]
	public void SpawnTimerFiresOnlyInItsLevelRangeAndResetsWithTheLevelFactor()
	{
		// A fixed 4 s interval with a 1 s first delay, live only for levels 3 to 5. At level 2,
		// even 5 s fires nothing; at level 5 it fires after 1 s.
		var timer = new UnitSpawnTimer { min = 4f, max = 4f, initial = 1f, decrement = 0.5f, decrementInitial = 1f, levelMin = 3, levelMax = 5 };
		timer.RestartTimer(2);
		Assert.False(timer.UpdateTimer(5f));
		timer.LevelTimer(5);
		Assert.False(timer.UpdateTimer(0.5f));
		Assert.True(timer.UpdateTimer(0.5f));
		// ResetTimer(3) leaves 3.5 s, less than the 4 s interval. Level 6 is out of range, so 10 s
		// fires nothing.
		timer.ResetTimer(3);
		Assert.Equal(3.5f, timer.timer);
		timer.LevelTimer(6);
		Assert.False(timer.UpdateTimer(10f));
	}

	[Fact]
	public void LevelWrapsAtEighteenButTheSpawnFactorKeepsGrowing()
	{
		Game.Boot();
		Game.Play();
		// Both level timers are set near zero so the level rises almost every step. The level
		// wraps from 17 to 0, while levelDec has reached 14.
		foreach (string timer in new[] { "timeLevel", "timerLevel" })
			typeof(UnitManager).GetField(timer, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(UnitManager.Instance, 0.01f);
		Game.RunUntil(() => Game.Get<int>(UnitManager.Instance, "level") == 0 && Game.Get<int>(UnitManager.Instance, "levelDec") > 0, 2f);
		Assert.Equal(14, Game.Get<int>(UnitManager.Instance, "levelDec"));
		Assert.Contains("LEVEL UP: 17", Debug.Lines);
	}

	[Fact]
	public void MusicIntensityFollowsTheUnitCountAtMostEveryTwoSeconds()
	{
		Game.Boot();
		// In the menu, so that no timed spawn changes the count meanwhile.
		var levels = new List<int>();
		System.Action<int, float> record = (level, delay) => levels.Add(level);
		UnitManager.OnMusicIntensityChangedEvent += record;
		// Each count is set after 2.1 s so every change clears the two-second gap. 7 gives 1, 8
		// and 11 give 2, 12 and 14 give 3, 15 gives 4, and 0 gives 0.
		foreach (int count in new[] { 7, 8, 11, 12, 14, 15, 0 })
		{
			Engine.Run(2.1f);
			UnitManager.Instance.UnitCount = count;
		}
		// Two changes inside the gap raise no event, and the negative count is stored as 0.
		UnitManager.Instance.UnitCount = 20;
		UnitManager.Instance.UnitCount = -3;
		UnitManager.OnMusicIntensityChangedEvent -= record;
		Assert.Equal(new[] { 1, 2, 2, 3, 3, 4, 0 }, levels);
		Assert.Equal(0, UnitManager.Instance.UnitCount);
	}
}
