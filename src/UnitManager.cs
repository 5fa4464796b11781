/*
 * Runs the enemy side of a run. On the load-game state it reads level JSON to build per-type spawn
 * timers and a pool of pre-created units, loads the player prefab and the bonus objects, then
 * moves to the menu state. While the state is GAME, Update advances a level clock and the spawn
 * timers, and pulls inactive units from the pools. The live unit count feeds a rate-limited music
 * intensity event. Bonuses and player death run as coroutines that change Time.timeScale for a
 * short time and act on enemies found by circle casts around the origin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class UnitManager : MonoBehaviour {

	/// <summary>
	/// Radius around the origin on which regular units spawn; bonus units use it as the horizontal
	/// offset, with DIST_SPAWN_HEIGHT as the vertical one.
	/// </summary>
	public const float DIST_SPAWN = 5f;
	public const float DIST_SPAWN_HEIGHT = 3.25f;

	//EVENTS
	public static System.Action<int,float> OnMusicIntensityChangedEvent;

	//ENUM
	public enum UnitType {
		ENEMY_SMALL = 0,
		ENEMY_MEDIUM,
		ENEMY_LARGE,
		ENEMY_SPLIT_SMALL,
		ENEMY_SPLIT_MEDIUM,
		ENEMY_SPLIT_LARGE,
		ENEMY_SWARM_SMALL,
		ENEMY_SWARM_MEDIUM,
		ENEMY_SWARM_LARGE,
		ENEMY_SWARM_XLARGE,
		ENEMY_BOSS,
		ENEMY_BONUS
	}
	
	//CONST
	private const int MUSIC_INTENSITY_1 = 8;
	private const int MUSIC_INTENSITY_2 = 12;
	private const int MUSIC_INTENSITY_3 = 15;
	private const int MUSIC_INTENSITY_4 = 20;
	private const float REPEL_RADIUS = 6.5f;
	private const float REPEL_TIME = 0.65f;
	/// <summary>
	/// When level reaches 18 it wraps to 0 and levelDec drops by 4, so levelDec keeps rising by 14
	/// per full cycle.
	/// </summary>
	private const int LEVEL_MAX = 18;
	private const float MUSIC_TIME = 2f;
	/// <summary>
	/// Passed as the layer mask to every CircleCastAll; each hit's collider must carry an
	/// EnemyController, because the GetComponent result is used directly.
	/// </summary>
	private const int ENEMY_LAYER_MASK = 2048;
	
	//BASE
	private float deltaTime;
	/// <summary>
	/// Range for the random timerState draw in ResetTimers; read from the "timeState" pair,
	/// defaulting to 10–15.
	/// </summary>
	private float timeStateMin;
	private float timeStateMax;
	/// <summary>
	/// Seconds between level steps, from "timeLevel", with a default of 10.
	/// </summary>
	private float timeLevel;
	private float timeLevelDecrement;
	
	private float timerState;
	private float timerLevel;
	private float timerLevelDecrement;
	private float timerGame;
	/// <summary>
	/// Time.time of the last music event. ResetUnits sets it to 0 so the next count change can fire
	/// at once.
	/// </summary>
	private float timeMusic;
	private int unitCount;
	/// <summary>
	/// level wraps and is passed to LevelTimer and RestartTimer; levelDec never returns to zero
	/// within a run and goes to ResetTimer after each spawn.
	/// </summary>
	private int level;
	private int levelDec;
	
	//REFERENCES
	private static UnitManager _instance;
	private PlayerController player;
	private Dictionary<PlayerBonus.BonusType, PlayerBonus> bonusDict;
	/// <summary>
	/// Pool per unit type. Only types with "num" &gt; 0 get an entry, and the spawn methods index
	/// it directly, so every type with a timer or split or swarm use needs an entry.
	/// </summary>
	private Dictionary<UnitType, List<UnitController>> unitDict;
	private List<UnitSpawnTimer> unitTimers;
	/// <summary>
	/// Last bonus started by ActivateBonus; ResetTimers undoes its effect and sets it back to NULL.
	/// </summary>
	private PlayerBonus.BonusType bonusActive;
	
	//ACCESSORS
	public static UnitManager Instance { get { return _instance; } }
	public float GameTime { get { return timerGame; } }
	public int UnitCount {
		get { return unitCount; }
		set {
			unitCount = value;
			if (unitCount < 0) {
				unitCount = 0;
			}
			// The event fires at most once per MUSIC_TIME of Time.time, so changes inside that 2 s
			// window go unreported. The level is 0 for no units, 1 below 8, 2 below 12, 3 below
			// 15, and 4 otherwise; for example, 13 units give level 3.
			if (Time.time - timeMusic >= MUSIC_TIME) {
				if (unitCount == 0) {
					OnMusicIntensityChangedEvent(0, 3f);
				} else if (unitCount < MUSIC_INTENSITY_1) {
					OnMusicIntensityChangedEvent(1, 3f);
				} else if (unitCount < MUSIC_INTENSITY_2) {
					OnMusicIntensityChangedEvent(2, 3f);
				} else if (unitCount < MUSIC_INTENSITY_3) {
					OnMusicIntensityChangedEvent(3, 3f);
				} else {
					OnMusicIntensityChangedEvent(4, 3f);
				}
				timeMusic = Time.time;
			}
		}
	}
	
	//BACKEND
	void Awake() {
		// Singleton assignment and event subscriptions; OnDestroy removes the same three handlers.
		_instance = this;
		//EVENTS
		GameManager.OnGameStateChangedEvent += OnGameStateChanged;
		PanelSettings.OnPlayerChangedEvent += OnPlayerChanged;
		EnemyController.OnEnemyDestroyedEvent += OnEnemyDestroyed;
		Shader.WarmupAllShaders();
	}
	
	void OnDestroy() {
		//EVENTS
		GameManager.OnGameStateChangedEvent -= OnGameStateChanged;
		PanelSettings.OnPlayerChangedEvent -= OnPlayerChanged;
		EnemyController.OnEnemyDestroyedEvent -= OnEnemyDestroyed;
	}
	
	//CALLBACKS
	private void OnGameStateChanged(GameManager.GameState prevState, GameManager.GameState newState) {
		switch (newState) {
			case GameManager.GameState.LOAD_GAME:
				StartCoroutine("DelayedInit");
				break;
			case GameManager.GameState.GAME:
				// Resuming from PAUSED skips this, so a paused run keeps its units, timers and
				// ambient track.
				if (prevState != GameManager.GameState.PAUSED) {
					AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.ENEMY_AMBIENT, "EnemyAmbient1", true, 1f, 0f, 0.5f, 0f);
					ResetUnits();
				}
				break;
		}
	}
	
	private void OnPlayerChanged(int index) {
		// Stopping first means only the newest player reload runs when changes come quickly.
		StopCoroutine("DelayedInitPlayer");
		StartCoroutine("DelayedInitPlayer", index);
	}
	
	private void OnEnemyDestroyed(EnemyController enemy) {
		// Goes through the setter, so the count clamps at zero and may update music.
		UnitCount--;
	}
	
	//CORE
	//INIT
	private IEnumerator DelayedInit() {
		//INIT LEVEL
		yield return StartCoroutine(DelayedInitLevel());
		//PLAYER
		yield return StartCoroutine(DelayedInitPlayer(GameManager.SaveData.PlayerSelected));
		//BONUS
		yield return StartCoroutine(DelayedInitPlayerBonus());
		//UNLOAD
		Resources.UnloadUnusedAssets();
		//GAME STATE
		GameManager.Instance.AttemptChangeState(GameManager.GameState.MENU);
	}
	
	/// <summary>
	/// Prefab path is the "pathUnit" config string with the index appended, so a path P and index 2
	/// load "P2". The old player's x position carries over, while y and z reset to zero. If the
	/// prefab is missing, the method logs an error and leaves player null.
	/// </summary>
	private IEnumerator DelayedInitPlayer(int index) {
		//LOAD VARIABLES
		TextAsset json = Resources.Load("Config/Player", typeof(TextAsset)) as TextAsset;
		var data = Json.Deserialize(json.text) as Dictionary<string, object>;
		Transform parent = transform.FindChild("Units");
		string pathUnit = System.Convert.ToString(data["pathUnit"]) + index;
		Vector3 spawnPos = Vector3.zero;
		//CLEAN UP
		if (player != null) {
			spawnPos.x = player.transform.localPosition.x;
			Destroy(player.gameObject);
			player = null;
		}
		//PLAYER
		GameObject baseObj = (GameObject) Resources.Load(pathUnit, typeof(GameObject));
		if (baseObj != null) {
			GameObject newObj = Instantiate(baseObj, spawnPos, Quaternion.identity) as GameObject;
			newObj.name = baseObj.name;
			newObj.transform.parent = parent;
			player = newObj.GetComponent<PlayerController>();
		} else {
			Debug.LogError("No Player To Load!");
			yield break;
		}
		yield return 0;
	}
	
	/// <summary>
	/// Rebuilds bonusDict on each call. Each id in the "bonus" list is appended to "pathBonus", and
	/// the result is keyed by the component's type, so two bonuses with the same type make
	/// Dictionary.Add throw. It stops at the first missing prefab and keeps the bonuses already
	/// added.
	/// </summary>
	private IEnumerator DelayedInitPlayerBonus() {
		//LOAD VARIABLES
		TextAsset json = Resources.Load("Config/Player", typeof(TextAsset)) as TextAsset;
		var data = Json.Deserialize(json.text) as Dictionary<string, object>;
		Transform parent = transform.FindChild("Units");
		string pathBonus = System.Convert.ToString(data["pathBonus"]);
		Vector3 spawnPos = transform.position;
		PlayerBonus bonus = null;
		List<object> bonusData = data.ContainsKey("bonus") ? (data["bonus"] as List<object>) : null;
		//RESET VARIABLES IN CASES OF RELOADING
		bonusDict = new Dictionary<PlayerBonus.BonusType, PlayerBonus>();
		//BONUSES
		if (bonusData != null) {
			for (int i = 0; i < bonusData.Count; i++) {
				string id = System.Convert.ToString(bonusData[i]);
				GameObject baseObj = (GameObject) Resources.Load(pathBonus + id, typeof(GameObject));
				if (baseObj != null) {
					GameObject newObj = Instantiate(baseObj, spawnPos, Quaternion.identity) as GameObject;
					newObj.name = baseObj.name;
					newObj.transform.parent = parent;
					bonus = newObj.GetComponent<PlayerBonus>();
					if (bonus != null) {
						bonusDict.Add(bonus.type, bonus);
					}
				} else {
					Debug.LogError("Error loading bonus - " + pathBonus + id);
					yield break;
				}
			}
			yield return 0;
		}
	}
	
	/// <summary>
	/// Reloading destroys the previous pool and clears the timers before rebuilding both from
	/// Config/Level. Pooled units are created at (-100, 100), away from the spawn radius of 5
	/// around the origin.
	/// </summary>
	private IEnumerator DelayedInitLevel() {
		//LOAD VARIABLES
		TextAsset json = Resources.Load("Config/Level", typeof(TextAsset)) as TextAsset;
		var data = Json.Deserialize(json.text) as Dictionary<string, object>;
		List<object> listData;
		Dictionary<string, object> dictData;
		UnitType type;
		List<UnitController> unitList;
		UnitSpawnTimer spawnTimer;
		string id;
		int num;
		GameObject baseObj;
		GameObject newObj;
		string unitsPath = System.Convert.ToString(data["unitsPath"]);
		string vfxPath = System.Convert.ToString(data["vfxPath"]);
		Vector3 spawnPos = new Vector3(-100f, 100f);
		unitList = null;
		Transform parent = transform.FindChild("Units");
		//CLEAN UP
		if (unitTimers != null) {
			unitTimers.Clear();
		} else {
			unitTimers = new List<UnitSpawnTimer>();
		}
		if (unitDict != null) {
			foreach(KeyValuePair<UnitType, List<UnitController>> kvp in unitDict) {
				unitList = kvp.Value;
				for (int i = 0; i < unitList.Count; i++) {
					Destroy(unitList[i].gameObject);
				}
			}
			unitList = null;
			unitDict.Clear();
		} else {
			unitDict = new Dictionary<UnitType, List<UnitController>>();
		}
		//CREATE ALL UNITS
		if (data != null) {
			//LEVEL DATA
			timeLevel = data.ContainsKey("timeLevel") ? (float)((double) data["timeLevel"]) : 10f;
			//TIME STATE
			listData = data.ContainsKey("timeState") ? (data["timeState"] as List<object>) : null;
			if (listData != null) {
				// Only the first two entries are read, as min then max.
				timeStateMin = (float)((double) listData[0]);
				timeStateMax = (float)((double) listData[1]);
			} else {
				timeStateMin = 10f;
				timeStateMax = 15f;
			}
			//READ DATA
			listData = data.ContainsKey("units") ? (data["units"] as List<object>) : null;
			if (listData != null) {
				for (int i = 0; i < listData.Count; i++) {
					dictData = listData[i] as Dictionary<string, object>;
					if (dictData != null) {
						unitList = new List<UnitController>();
						//UNIT TIMER
						type = (UnitType) (dictData.ContainsKey("type") ? (int) System.Enum.Parse(typeof(UnitType), System.Convert.ToString(dictData["type"])) : 0);
						spawnTimer = new UnitSpawnTimer();
						spawnTimer.type = type;
						spawnTimer.min = dictData.ContainsKey("min") ? (float) ((double) dictData["min"]) : 5f;
						spawnTimer.max = dictData.ContainsKey("max") ? (float) ((double) dictData["max"])  : 10f;
						// Without "ini", the first spawn delay defaults to the timer's max.
						spawnTimer.initial = dictData.ContainsKey("ini") ? (float) ((double) dictData["ini"])  : spawnTimer.max;
						spawnTimer.decrement = dictData.ContainsKey("dec") ? (float) ((double) dictData["dec"])  : 0.1f;
						spawnTimer.decrementInitial = dictData.ContainsKey("decIni") ? (float) ((double) dictData["decIni"])  : 0f;
						spawnTimer.levelMin = dictData.ContainsKey("levelMin") ? (int) ((long) dictData["levelMin"])  : 0;
						spawnTimer.levelMax = dictData.ContainsKey("levelMax") ? (int) ((long) dictData["levelMax"])  : 999;
						//SPAWN 1 AT A TIME
						spawnTimer.num = 1;
						// Timers are kept only when min and max are both positive. A type with
						// zero timing can still be pooled for split or swarm spawns.
						if (spawnTimer.min > 0f && spawnTimer.max > 0f) {
							unitTimers.Add(spawnTimer);
						}
						//UNIT PRELOAD
						id = dictData.ContainsKey("id") ? System.Convert.ToString(dictData["id"]) : string.Empty;
						num = dictData.ContainsKey("num") ? (int) ((long) dictData["num"])  : 0;
						// The pool entry is added even when the prefab fails to load, leaving an
						// empty list whose spawns log "NOT ENOUGH". A repeated type in "units"
						// makes Add throw.
						if (num > 0) {
							baseObj = (GameObject) Resources.Load(unitsPath + id, typeof(GameObject));
							if (baseObj != null) {
								for (int j = 0; j < num; j++) {
									newObj = Instantiate(baseObj, spawnPos, Quaternion.identity) as GameObject;
									// Names such as "ENEMY_SMALL_0" come from the enum name plus
									// the copy index.
									newObj.name = type + "_" + j;
									newObj.transform.parent = parent;
									unitList.Add(newObj.GetComponent<UnitController>());
								}
							}
							unitDict.Add(type, unitList);
						}
					}
				}
			} else {
				Debug.LogError("No Unit Data!");
				yield break;
			}
			//VFX
			EffectsManager.Instance.InitializeEffects(data.ContainsKey("vfx") ? (data["vfx"] as List<object>) : null, vfxPath);
		} else {
			Debug.LogError("No Level Data!");
			yield break;
		}
	}

	//CORE QUEUE
	public void ActivateBonus(PlayerBonus.BonusType type) {
		bonusActive = type;
		StopCoroutine("DelayedBonus");
		StartCoroutine("DelayedBonus", type);
	}
	
	/// <summary>
	/// REPEL pushes every enemy within 6.5 of the origin and returns without slowing time. UPGRADE
	/// slows time and damages enemies within radius 1. SHIELD and all other types fall through to
	/// the shared block below. WaitForSeconds uses scaled time, so 0.14 s at a time scale of 0.1
	/// lasts about 1.4 s of real time.
	/// </summary>
	private IEnumerator DelayedBonus(PlayerBonus.BonusType type) {
		RaycastHit2D[] hit = null;
		AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_BONUS_ALT, "Activate", false);
		switch (type) {
			case PlayerBonus.BonusType.REPEL:
				AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_BONUS, "Repel", false);
				if (bonusDict.ContainsKey(type)) {
					bonusDict[type].ActivateBonus();
				}
				// Zero direction and zero distance make the cast an overlap test of the circle
				// centred at the origin.
				hit = Physics2D.CircleCastAll(Vector3.zero, REPEL_RADIUS, Vector2.zero, 0f, ENEMY_LAYER_MASK);
				for (int i = 0; i < hit.Length; i++) {
					hit[i].collider.GetComponent<EnemyController>().RepelUnit(REPEL_RADIUS, REPEL_TIME, true);
				}
				yield break;
			case PlayerBonus.BonusType.UPGRADE:
				Time.timeScale = 0.1f;
				player.weapon.BonusWeapon(true, false);
				hit = Physics2D.CircleCastAll(Vector3.zero, 1f, Vector2.zero, 0f, ENEMY_LAYER_MASK);
				for (int i = 0; i < hit.Length; i++) {
					hit[i].collider.GetComponent<EnemyController>().DamageUnit(300);
				}
				yield return new WaitForSeconds(0.14f);
				Time.timeScale = 1f;
				yield break;
			case PlayerBonus.BonusType.SHIELD:
				AudioManager.Instance.PlayAudio(AudioManager.SFXType.PLAYER_BONUS, "Shield", false);
				break;
		}
		Time.timeScale = 0.1f;
		if (bonusDict.ContainsKey(type)) {
			bonusDict[type].ActivateBonus();
		}
		hit = Physics2D.CircleCastAll(Vector3.zero, 1f, Vector2.zero, 0f, ENEMY_LAYER_MASK);
		for (int i = 0; i < hit.Length; i++) {
			hit[i].collider.GetComponent<EnemyController>().DamageUnit(300);
		}
		yield return new WaitForSeconds(0.15f);
		Time.timeScale = 1f;
	}
	
	//CORE
	void Update() {
		if (GameManager.State != GameManager.GameState.GAME) {
			return;
		}
		deltaTime = Time.deltaTime;
		timerGame += deltaTime;
		//LEVEL
		timerLevel -= deltaTime;
		if (timerLevel <= 0) {
			level++;
			levelDec++;
			if (level >= LEVEL_MAX) {
				level = 0;
				levelDec -= 4;
			}
			timerLevel = timeLevel;
			//PRINT
			Debug.Log("LEVEL UP: " + levelDec);
			//MUSIC
			if (level == 0) {
				AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.ENEMY_AMBIENT, "EnemyAmbient1", true, 0.5f, 0f, 0.5f, 0f);
			} else if (level == 5) {
				AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.ENEMY_AMBIENT, "EnemyAmbient2", true, 0.5f, 0f, 0.5f, 0f);
			} else if (level == 12) {
				AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.ENEMY_AMBIENT, "EnemyAmbient3", true, 0.5f, 0f, 0.5f, 0f);
			}
			//PROCESS LEVEL DOWN
			for (int i = 0; i < unitTimers.Count; i++) {
				unitTimers[i].LevelTimer(level);
			}
		}
		//PROCESS SPAWN
		for (int i = 0; i < unitTimers.Count; i++) {
			// UpdateTimer reports when a spawn is due; the timer is then reset using levelDec
			// rather than the wrapped level.
			if (unitTimers[i].UpdateTimer(deltaTime)) {
				SpawnUnit(unitTimers[i].type, unitTimers[i].num);
				unitTimers[i].ResetTimer(levelDec);
			}
		}
	}
	
	public void ActivatePlayerDeath() {
		StartCoroutine("DelayedPlayerDeath");
	}
	
	/// <summary>
	/// Game over stops time, yet the yields that wait frames still run. The 2 s wait starts only
	/// after timeScale is back at 1. The loop then polls each frame until the state becomes
	/// ENDGAME, then resets units without resetting the player.
	/// </summary>
	private IEnumerator DelayedPlayerDeath() {
		//SET GAMEOVER
		GameManager.Instance.AttemptChangeState(GameManager.GameState.GAME_OVER);
		//STOP TIME
		Time.timeScale = 0f;
		//SFX
		AudioManager.Instance.PlayAudio(AudioManager.SFXType.UI, "Failure", false);
		AudioManager.Instance.FadeAudio(AudioManager.SFXType.PLAYER_BONUS, 0.25f);
		//REMOVE PLAYER UNIT
		player.EndUnit();
		//FADE MUSIC
		AudioManager.Instance.FadeAudio(AudioManager.SFXType.ENEMY_AMBIENT, 0.5f);
		OnMusicIntensityChangedEvent(0, 0.75f);
		yield return StartCoroutine(SocialManager.DelayedCaptureScreenshot());
		//INIT GAME OVER
		yield return 0;
		//SCREEN CLEAR
		RaycastHit2D[] hit = Physics2D.CircleCastAll(Vector3.zero, 0.6f, Vector2.zero, 0f, ENEMY_LAYER_MASK);
		for (int i = 0; i < hit.Length; i++) {
			hit[i].collider.GetComponent<EnemyController>().EndUnit(0.4f);
		}
		//START TIME
		Time.timeScale = 1f;
		//REMOVE PLAYER UNIT
		player.DestroyUnit();
		//SFX
		AudioManager.Instance.PlayAudioQueued(AudioManager.SFXType.UI, "GameOver", false, 0f, 0f, 0.25f, 0.5f);
		GameManager.Instance.AttemptChangeState(GameManager.GameState.DEATH);
		//WAIT FOR QUEUE
		yield return new WaitForSeconds(2f);
		//SHOW POPUP
		GameManager.Instance.AttemptChangeState(GameManager.GameState.RESULTS);
		//WAIT FOR NEW STATE
		while (GameManager.State != GameManager.GameState.ENDGAME) {
			yield return 0;
		}
		//END GAME
		ResetUnits(false);
		yield return new WaitForSeconds(0.4f);
		BackgroundManager.Instance.PlayFullFlash(UIManager.UIState.RESULTS);
	}
	
	//CORE SPAWN / POOLING
	private void ResetUnits(bool newGame = true) {
		if (newGame) {
			player.ResetUnit();
		} else {
			AudioManager.Instance.FadeAudio(AudioManager.SFXType.ENEMY_AMBIENT, 2f);
		}
		ResetTimers();
		timeMusic = 0f;
		UnitCount = 0;
		List<UnitController> list = null;
		foreach(KeyValuePair<UnitType, List<UnitController>> kvp in unitDict) {
			list = kvp.Value;
			for (int i = 0; i < list.Count; i++) {
				list[i].ResetUnit();
			}
		}
	}
	
	private void ResetTimers() {
		timerState = Random.Range(timeStateMin, timeStateMax);
		timerLevel = timeLevel;
		timerGame = 0;
		level = 0;
		levelDec = 0;
		// NULL and REPEL need no undo; UPGRADE turns the weapon bonus off; other types deactivate
		// their bonus object.
		switch (bonusActive) {
			case PlayerBonus.BonusType.NULL:
			case PlayerBonus.BonusType.REPEL:
				break;
			case PlayerBonus.BonusType.UPGRADE:
				player.weapon.BonusWeapon(false, true);
				break;
			default:
				if (bonusDict.ContainsKey(bonusActive)) {
					bonusDict[bonusActive].DeactivateBonus();
				}
				break;
		}
		bonusActive = PlayerBonus.BonusType.NULL;
		//RESET UNIT TIMERS
		for (int i = 0; i < unitTimers.Count; i++) {
			// Timers restart from level 0 because level was just cleared above.
			unitTimers[i].RestartTimer(level);
		}
	}
	
	/// <summary>
	/// Takes the first inactive pooled unit for each spawn. When the pool runs out, it logs a
	/// warning and skips the rest of that batch. Regular units spawn on the circle of radius 5.
	/// Bonus units spawn at one of four corners, such as (-5, 3.25), and the flash gets true for
	/// the upper ones.
	/// </summary>
	private void SpawnUnit(UnitType type, int num) {
		UnitController _unit = null;
		for (int i = 0; i < num; i++) {
			_unit = unitDict[type].Find(x => !x.Active);
			if (_unit != null) {
				if (type != UnitType.ENEMY_BONUS) {
					_unit.SpawnUnit(Random.insideUnitCircle.normalized * DIST_SPAWN);
				} else {
					Vector3 pos = new Vector3(Random.Range(0, 2) == 0 ? -DIST_SPAWN : DIST_SPAWN, Random.Range(0, 2) == 0 ? -DIST_SPAWN_HEIGHT : DIST_SPAWN_HEIGHT);
					_unit.SpawnUnit(pos);
					BackgroundManager.Instance.PlayBackgroundFlash(pos.y > 0);
				}
				UnitCount++;
			} else {
				Debug.LogWarning("NOT ENOUGH: " + type);
				break;
			}
		}
	}
	
	/// <summary>
	/// The move direction is the outward direction of basePos plus random jitter of up to 0.95,
	/// then normalized. For example, basePos (2,0) with jitter (0,0.5) gives about (0.89, 0.45),
	/// and an offset of 0.5 spawns near (2.45, 0.22). Pooled units of these types must be
	/// EnemyController for the cast to succeed.
	/// </summary>
	public void SpawnSplitUnit(UnitType type, Vector2 basePos, float offset, int num) {
		UnitController _unit = null;
		Vector2 vectorSpawn;
		Vector2 vectorMove;
		for (int i = 0; i < num; i++) {
			_unit = unitDict[type].Find(x => !x.Active);
			if (_unit != null) {
				vectorMove = (basePos.normalized + Random.insideUnitCircle * 0.95f).normalized;
				vectorSpawn = basePos + vectorMove * offset;
				(_unit as EnemyController).SpawnUnitSplit(vectorSpawn, vectorMove);
				UnitCount++;
			} else {
				Debug.LogWarning("NOT ENOUGH: " + type);
				break;
			}
		}
	}
	
	/// <summary>
	/// Single-unit form with a caller-given direction and no offset.
	/// </summary>
	public void SpawnSplitUnit(UnitType type, Vector2 pos, Vector3 dir) {
		UnitController _unit = null;
		_unit = unitDict[type].Find(x => !x.Active);
		if (_unit != null) {
			(_unit as EnemyController).SpawnUnitSplit(pos, dir);
			UnitCount++;
		} else {
			Debug.LogWarning("NOT ENOUGH: " + type);
		}
	}
	
	/// <summary>
	/// Returns null without logging when the pool is exhausted, so callers must check the result.
	/// </summary>
	public UnitController SpawnSwarmUnit(UnitType type, Vector2 pos) {
		UnitController _unit = null;
		_unit = unitDict[type].Find(x => !x.Active);
		if (_unit != null) {
			_unit.SpawnUnit(pos);
			UnitCount++;
		}
		return _unit;
	}
}
