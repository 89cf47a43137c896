/*
 * Holds static tables for the eras, indexed by era number, and the edition flags that choose which
 * store page to open. The per-era arrays are parallel, so the same index must describe the same
 * era in each.
 */
using UnityEngine;

// The game's catalogue of eras and levels, and its edition.
public class LevelSelection {
	
	public static bool isLite = false;
	public static bool isAmazon = false;
	
	public static int buildNumber = 1;
	public static int era_unlock_price = 100;
	
	/// <summary>
	/// These counts match the lengths of the LevelNumbers rows: 4, 1 and 0.
	/// </summary>
	public static int[] LevelCount = {4, 1, 0};
	public static int[] LevelsUnlocked = {2, 1, 0};
	public static int[] LevelsNew = {0, 1, 0};
	public static string[] LevelButton = {"steam", "diesel", "maglev"};
	public static string[] LevelPath = {"Steam_", "Diesel_", "Maglev_"};
	public static int[][] LevelNumbers = {new int[] {1, 2, 3, 4}, new int[] {1}, new int[0]};
	/// <summary>
	/// Only era 0's fourth level has a nonzero value, 4.
	/// </summary>
	public static int[][] LevelStarsNeeded = {new int[] {0, 0, 0, 4}, new int[] {0}, new int[0]};
	
	// The full game's page in the store of this edition.
	public static string getUrlCurrent() {
		if (isAmazon) return "http://www.amazon.com/gp/mas/dl/android?p=com.studio.traincrisis";
		return "market://details?id=com.studio.traincrisis";
	}
	
	public static void goToAppStore() {
		Application.OpenURL(getUrlCurrent());
	}
	
	public static string getEraFilename(int era) {
		// Era 1 gives "diesel.unity3d". An era outside 0–2 throws IndexOutOfRangeException.
		return LevelButton[era] + ".unity3d";
	}
}
