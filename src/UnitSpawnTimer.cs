using UnityEngine;

// Controls the spawn timing of a unit type
// --------------------------------------------------------------------
public class UnitSpawnTimer
{
	public UnitManager.UnitType type; // Type of unit

	public float min; // Randomized min
	public float max; // Randomized max
	public float initial; // Initial min
	public float decrement; // Lerp Decrement
	public float decrementInitial; // Lerp Decrement Initial

	public float timer; // Time before next spawn
	public int num; // Number to spawn
	public int levelMin; // Min level
	public int levelMax; // Max level
	private bool active; // Active spawning level
	
	public void LevelTimer(int level)
	{
		// Both ends are inclusive; outside the range the timer is frozen and never fires.
		active = level >= levelMin && level <= levelMax;
	}

	// Advance the timer, returns true when a spawn is due
	public bool UpdateTimer(float dt)
	{
		// Decrement Timer
		if (active)
		{
			this.timer -= dt;
			// Stays true on later calls until ResetTimer sets a new positive time.
			if (this.timer <= 0)
                return true;
		}
		return false;
	}

	// Restart the timer for a new level
	public void RestartTimer(int level)
	{
		this.timer = this.initial;
		LevelTimer(level);
	}

	// Set a new randomized time before the next spawn
	public void ResetTimer(int dec)
	{
		// Each dec cuts the delay by decrement; e.g. a range of 4 to 6, dec 3, decrement 0.5 and
		// decrementInitial 1 gives 3.5 to 5.5, and it can go negative.
		this.timer = Random.Range(this.min, this.max) - dec * this.decrement + this.decrementInitial;
	}
}
