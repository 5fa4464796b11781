// Runs the game for the seconds of game time given (default 10) and prints its log, then where it got.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
		Scene.Boot();
		Engine.Run(seconds);
		Console.WriteLine("After " + seconds + " s: game state " + GameManager.State + ", UI state " + UIManager.State
			+ ", player " + GameManager.SaveData.PlayerSelected + ", high score " + GameManager.SaveData.HighScore);
		return 0;
	}
}
