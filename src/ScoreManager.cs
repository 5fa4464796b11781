using UnityEngine;
using System;

// Manages scoring and score display
public class ScoreManager : MonoBehaviour
{
	#region Static Public Properties
	
	// Global instance of ScoreManager
	public static ScoreManager Instance
	{
		get
		{ 
			return _instance; 
		}
	}
	
	#endregion
    public static Action<int> OnScoreChangedEvent;

    #region Public Properties
    // Get and set score within manager
	public int Score
	{
		get
		{
			return _score;
		} 
		set
		{
			_score = value;
            // Subscribers are told the new total on every set, including a reset to zero and a set
            // to the same value.
            if (OnScoreChangedEvent != null)
            {
                OnScoreChangedEvent (_score);
            }
		}
	}

	public float ExperienceRate
	{
		get
		{
			return _experienceRate;
		}
		
		set
		{
			_experienceRate = value;
		}
	}
    #endregion
	
	#region Private Data Members
	// Current Score
	private int _score;
	
	private float _experienceRate;
	
	// Global static instance
	private static ScoreManager _instance;
	#endregion
	
	#region Methods
	#region MonoBehaviour Methods
	// Unity's built-in Awake method
	void Awake()
	{
		// Set the static instance pointer
		_instance = this;
		
		// Reset the score earned factor bonus
		_experienceRate = 1;
				
		// Add the Event handlers
        GameManager.OnGameStateChangedEvent += OnGameStateChanged;
        // Subscribed in Awake so kills are counted as soon as the object exists; OnDestroy must
        // remove both handlers or the static events keep this instance alive.
        EnemyController.OnEnemyDestroyedEvent += OnEnemyDestroyed;
    }
	
	// Called when destroyed
	void OnDestroy()
	{	
		// Remove the Event handlers
        GameManager.OnGameStateChangedEvent -= OnGameStateChanged;
        EnemyController.OnEnemyDestroyedEvent -= OnEnemyDestroyed;
    }
	#endregion

	#region Private Methods
	void OnGameStateChanged( GameManager.GameState prevState, GameManager.GameState newState ) 
	{
		switch(newState)
		{
		// Game is Starting/Restarting
		case GameManager.GameState.GAME:
			// Resuming from PAUSED keeps the current score, while any other entry into GAME starts
			// a fresh run at zero.
			if (prevState != GameManager.GameState.PAUSED)
            {
				Score = 0;
            }
			break;
						
		// Player died and the game will end
		case GameManager.GameState.ENDGAME:
			break;
		}
	}

    void OnEnemyDestroyed(EnemyController enemy)
    {
        // Goes through the Score property so OnScoreChangedEvent fires for every kill.
        Score += enemy.score;
    }
    #endregion
	#endregion
}
