/*
 * Holds the shared game settings and the PlayerPrefs key names. On first use of the class it seeds
 * PlayerPrefs with each track's display name, unlock price, winnings and medal times. Per-item
 * keys are built by joining an ID and a suffix constant, so "DOCK" + TRACK_NAME gives "DOCK_NAME"
 * and a car GUID + CAR_NAME gives that car's name key. compareTimes ranks "MM:ss.d" time strings,
 * and the improvement checks read the comma-joined lists stored under those keys. TransitionScene
 * fades in a loading overlay before it switches scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

// This is used exclusively as a way of getting all playerpref initialized, it should be used as a static value for references to playerpref alone.
public class Constants {

	// Ads
	public static int ADD_COUNT = 0;
	/// <summary>
	/// MenuControl increments ADD_COUNT on each quick race and tries an ad whenever the count is a
	/// multiple of this value, so with 8 that is the 8th, 16th and 24th quick race. ADD_COUNT is a
	/// plain static field that starts at 0, so it is not saved between launches.
	/// </summary>
	public static int TRANSITIONS_TO_AD = 8;

	// Cam
	public static Vector3 GARAGE_MAIN_CAM_POS = new Vector3(0, 4.0f, -9.0f);
	public static Vector3 GARAGE_MAIN_CAM_ROT = new Vector3(21.0f, 0, 0);
	public static Vector3 GARAGE_INSPECT_CAM_POS = new Vector3(4.2f, 3.1f, -4.0f);
	public static Vector3 GARAGE_INSPECT_CAM_ROT = new Vector3(17.5f, -19.5f, -2.5f);
	
	// Album value colors
	public static Color BRONZE_COLOR = new Color (0.40f, 0.20f, 0.08f);
	public static Color SILVER_COLOR = new Color (0.78f, 0.78f, 0.78f);
	public static Color GOLD_COLOR = new Color (0.95f, 0.74f, 0.06f);
	/// <summary>
	/// White at 10% alpha, so a sprite tinted with it shows as nearly transparent.
	/// </summary>
	public static Color UNACHIEVED = new Color(1, 1, 1, 0.1f);

	// Quick Race.
	public static string QUICK_RACE_TRACK = "DOCK";
	/// <summary>
	/// Quick race stores this as SELECTED_CAR_FOR_RACE in place of a GUID, so car lookups for that
	/// race use keys such as "_" + CAR_NAME, giving "__CAR_NAME".
	/// </summary>
	public static string QUICK_RACE_CAR_ID = "_";
	public static List<string> QUICK_RACE_CARS = new List<string>{"Aversa"}; // First unlocked car.
	
	// Data to be used for first race only.
	public static List<string> FIRST_CARS = new List<string> { "Boxer", "Dart" };

	// Config
	public static string VOLUME = "VOLUME";
	
	// Player Stats
	public static string PLAYER_MONEY = "PLAYER_MONEY";
	public static string PLAYER_CAR_IDS = "PLAYER_CAR_IDS"; // Comma delimited string list.
	public static string PLAYER_NUM_RACES = "PLAYER_NUM_RACES";
	/// <summary>
	/// Holds a car's GUID, not its name; CareerCoroutine turns it back into a name through id +
	/// CAR_NAME.
	/// </summary>
	public static string SELECTED_CAR_FOR_RACE = "SELECTED_CAR_FOR_RACE";
	public static string SELECTED_TRACK_ID = "SELECTED_TRACK_ID";
	
	// Player Car Stats
	public static string CAR_NAME = "_CAR_NAME";
	/// <summary>
	/// These suffixes are appended to a car GUID. The improvement list's value is comma-joined, and
	/// HasImprovement splits it.
	/// </summary>
	public static string CAR_IMPROVEMENT_LIST = "_CAR_IMPROVEMENTS";
	public static string CAR_ACCEL = "_CAR_ACCEL";
	public static string CAR_TOP_SPEED = "_CAR_TOP_SPEED";
	public static string CAR_HANDLING = "_CAR_HANDLING";
	public static string CAR_COLOR_R = "_CAR_COLOR_R";
	public static string CAR_COLOR_G = "_CAR_COLOR_G";
	public static string CAR_COLOR_B = "_CAR_COLOR_B";

	// Track Stats
	public static string UNLOCKED_TRACKS = "UNLOCKED_TRACKS";
	/// <summary>
	/// These are the prefixes for the track keys seeded in the static constructor. BEACH is seeded
	/// there but does not appear in this list.
	/// </summary>
	public static List<string> TRACK_IDS = new List<string>{"BRIDGE", "INDUSTRIAL", "FOREST_TOWN", "DESERT", "CITY", "DOCK", "METROPOLIS", "DAM", "MOUNTAINSIDE"};
	
	// Track Basic Info
	public static string TRACK_NAME = "_NAME";
	public static string BEST_TIME = "_BEST_TIME";

	// Track STORE Info
	public static string UNLOCK_NUM = "_UNLOCK_NUM";
	public static string TRACK_WINNINGS = "_WINNINGS";
	/// <summary>
	/// Unlike the underscore suffixes, these three are appended bare, so the keys read
	/// "DOCKBRONZE_WINNINGS" and so on.
	/// </summary>
	public static string BRONZE_WINNINGS = "BRONZE_WINNINGS";
	public static string SILVER_WINNINGS = "SILVER_WINNINGS";
	public static string GOLD_WINNINGS = "GOLD_WINNINGS";

	// Track ACHIEVEMENT INFO
	public static string BRONZE_TIME = "_BRONZE";
	public static string SILVER_TIME = "_SILVER";
	public static string GOLD_TIME = "_GOLD";
	
	// Store
	public static string COMPLETE_CAREER_RACE = "CAREER_RACE";

	// BEACH WAS REMOVED IN THIS VERSION
	static Constants() {
		// The static constructor runs once per session, before any member of Constants is first
		// used. It writes these values every time, so the stored values are replaced on each
		// launch by what is written here.
		PlayerPrefs.SetString("BEACH" + TRACK_NAME, "Beach");
		PlayerPrefs.SetInt("BEACH" + UNLOCK_NUM, 0);
		PlayerPrefs.SetInt("BEACH" + TRACK_WINNINGS, 500);
		PlayerPrefs.SetInt("BEACH" + BRONZE_WINNINGS, 500);
		PlayerPrefs.SetInt("BEACH" + SILVER_WINNINGS, 1000);
		PlayerPrefs.SetInt("BEACH" + GOLD_WINNINGS, 1500);
		PlayerPrefs.SetString("BEACH" + BRONZE_TIME, "00:30.0");
		PlayerPrefs.SetString("BEACH" + SILVER_TIME, "00:25.0");
		PlayerPrefs.SetString("BEACH" + GOLD_TIME, "00:10.0");
		
		// For every track seeded here, TRACK_WINNINGS equals the bronze amount, silver is bronze +
		// 500 and gold is bronze + 1000; for DESERT that gives 1250, 1250, 1750 and 2250.
		PlayerPrefs.SetString("DESERT" + TRACK_NAME, "Desert");
		PlayerPrefs.SetInt("DESERT" + UNLOCK_NUM, 7500);
		PlayerPrefs.SetInt("DESERT" + TRACK_WINNINGS, 1250);
		PlayerPrefs.SetInt("DESERT" + BRONZE_WINNINGS, 1250);
		PlayerPrefs.SetInt("DESERT" + SILVER_WINNINGS, 1750);
		PlayerPrefs.SetInt("DESERT" + GOLD_WINNINGS, 2250);
		PlayerPrefs.SetString("DESERT" + BRONZE_TIME, "00:21.7");
		PlayerPrefs.SetString("DESERT" + SILVER_TIME, "00:16.5");
		PlayerPrefs.SetString("DESERT" + GOLD_TIME, "00:14.9");

		PlayerPrefs.SetString("BRIDGE" + TRACK_NAME, "Bridge");
		PlayerPrefs.SetInt("BRIDGE" + UNLOCK_NUM, 0);
		PlayerPrefs.SetInt("BRIDGE" + TRACK_WINNINGS, 500);
		PlayerPrefs.SetInt("BRIDGE" + BRONZE_WINNINGS, 500);
		PlayerPrefs.SetInt("BRIDGE" + SILVER_WINNINGS, 1000);
		PlayerPrefs.SetInt("BRIDGE" + GOLD_WINNINGS, 1500);
		PlayerPrefs.SetString("BRIDGE" + BRONZE_TIME, "00:23.3");
		PlayerPrefs.SetString("BRIDGE" + SILVER_TIME, "00:17.9");
		PlayerPrefs.SetString("BRIDGE" + GOLD_TIME, "00:12.7");

		PlayerPrefs.SetString("DOCK" + TRACK_NAME, "Dock");
		PlayerPrefs.SetInt("DOCK" + UNLOCK_NUM, 15000);
		PlayerPrefs.SetInt("DOCK" + TRACK_WINNINGS, 1750);
		PlayerPrefs.SetInt("DOCK" + BRONZE_WINNINGS, 1750);
		PlayerPrefs.SetInt("DOCK" + SILVER_WINNINGS, 2250);
		PlayerPrefs.SetInt("DOCK" + GOLD_WINNINGS, 2750);
		PlayerPrefs.SetString("DOCK" + BRONZE_TIME, "00:23.3");
		PlayerPrefs.SetString("DOCK" + SILVER_TIME, "00:20.1");
		PlayerPrefs.SetString("DOCK" + GOLD_TIME, "00:18.3");

		PlayerPrefs.SetString("FOREST_TOWN" + TRACK_NAME, "Forest Town");
		PlayerPrefs.SetInt("FOREST_TOWN" + UNLOCK_NUM, 5000);
		PlayerPrefs.SetInt("FOREST_TOWN" + TRACK_WINNINGS, 1000);
		PlayerPrefs.SetInt("FOREST_TOWN" + BRONZE_WINNINGS, 1000);
		PlayerPrefs.SetInt("FOREST_TOWN" + SILVER_WINNINGS, 1500);
		PlayerPrefs.SetInt("FOREST_TOWN" + GOLD_WINNINGS, 2000);
		PlayerPrefs.SetString("FOREST_TOWN" + BRONZE_TIME, "00:13.2");
		PlayerPrefs.SetString("FOREST_TOWN" + SILVER_TIME, "00:10.1");
		PlayerPrefs.SetString("FOREST_TOWN" + GOLD_TIME, "00:8.7");

		PlayerPrefs.SetString("INDUSTRIAL" + TRACK_NAME, "Industrial");
		PlayerPrefs.SetInt("INDUSTRIAL" + UNLOCK_NUM, 2500);
		PlayerPrefs.SetInt("INDUSTRIAL" + TRACK_WINNINGS, 750);
		PlayerPrefs.SetInt("INDUSTRIAL" + BRONZE_WINNINGS, 750);
		PlayerPrefs.SetInt("INDUSTRIAL" + SILVER_WINNINGS, 1250);
		PlayerPrefs.SetInt("INDUSTRIAL" + GOLD_WINNINGS, 1750);
		PlayerPrefs.SetString("INDUSTRIAL" + BRONZE_TIME, "00:18.9");
		PlayerPrefs.SetString("INDUSTRIAL" + SILVER_TIME, "00:15.1");
		PlayerPrefs.SetString("INDUSTRIAL" + GOLD_TIME, "00:11.3");
		
		PlayerPrefs.SetString("DAM" + TRACK_NAME, "Dam");
		PlayerPrefs.SetInt("DAM" + UNLOCK_NUM, 30000);
		PlayerPrefs.SetInt("DAM" + TRACK_WINNINGS, 2500);
		PlayerPrefs.SetInt("DAM" + BRONZE_WINNINGS, 2500);
		PlayerPrefs.SetInt("DAM" + SILVER_WINNINGS, 3000);
		PlayerPrefs.SetInt("DAM" + GOLD_WINNINGS, 3500);
		PlayerPrefs.SetString("DAM" + BRONZE_TIME, "00:31.5");
		PlayerPrefs.SetString("DAM" + SILVER_TIME, "00:28.2");
		PlayerPrefs.SetString("DAM" + GOLD_TIME, "00:24.6");

		PlayerPrefs.SetString("CITY" + TRACK_NAME, "City");
		PlayerPrefs.SetInt("CITY" + UNLOCK_NUM, 10000);
		PlayerPrefs.SetInt("CITY" + TRACK_WINNINGS, 1500);
		PlayerPrefs.SetInt("CITY" + BRONZE_WINNINGS, 1500);
		PlayerPrefs.SetInt("CITY" + SILVER_WINNINGS, 2000);
		PlayerPrefs.SetInt("CITY" + GOLD_WINNINGS, 2500);
		PlayerPrefs.SetString("CITY" + BRONZE_TIME, "00:17.1");
		PlayerPrefs.SetString("CITY" + SILVER_TIME, "00:14.1");
		PlayerPrefs.SetString("CITY" + GOLD_TIME, "00:12.8");

		PlayerPrefs.SetString("METROPOLIS" + TRACK_NAME, "Metropolis");
		PlayerPrefs.SetInt("METROPOLIS" + UNLOCK_NUM, 20000);
		PlayerPrefs.SetInt("METROPOLIS" + TRACK_WINNINGS, 2000);
		PlayerPrefs.SetInt("METROPOLIS" + BRONZE_WINNINGS, 2000);
		PlayerPrefs.SetInt("METROPOLIS" + SILVER_WINNINGS, 2500);
		PlayerPrefs.SetInt("METROPOLIS" + GOLD_WINNINGS, 3000);
		PlayerPrefs.SetString("METROPOLIS" + BRONZE_TIME, "00:21.4");
		PlayerPrefs.SetString("METROPOLIS" + SILVER_TIME, "00:18.0");
		PlayerPrefs.SetString("METROPOLIS" + GOLD_TIME, "00:16.6");
		
		PlayerPrefs.SetString("MOUNTAINSIDE" + TRACK_NAME, "Mountainside");
		PlayerPrefs.SetInt("MOUNTAINSIDE" + UNLOCK_NUM, 40000);
		PlayerPrefs.SetInt("MOUNTAINSIDE" + TRACK_WINNINGS, 2750);
		PlayerPrefs.SetInt("MOUNTAINSIDE" + BRONZE_WINNINGS, 2750);
		PlayerPrefs.SetInt("MOUNTAINSIDE" + SILVER_WINNINGS, 3250);
		PlayerPrefs.SetInt("MOUNTAINSIDE" + GOLD_WINNINGS, 3750);
		PlayerPrefs.SetString("MOUNTAINSIDE" + BRONZE_TIME, "00:32.5");
		PlayerPrefs.SetString("MOUNTAINSIDE" + SILVER_TIME, "00:28.8");
		PlayerPrefs.SetString("MOUNTAINSIDE" + GOLD_TIME, "00:25.0");
		
		// These four keys are built from a bare name plus UNLOCK_NUM rather than a track ID, and
		// each is set to 0.
		PlayerPrefs.SetInt("Handling" + UNLOCK_NUM, 0);
		PlayerPrefs.SetInt("Performance" + UNLOCK_NUM, 0);
		PlayerPrefs.SetInt("Cars" + UNLOCK_NUM, 0);
		PlayerPrefs.SetInt("Paint" + UNLOCK_NUM, 0);
		
		// Sets the default grey of 0.55 under the bare suffix keys, with no car GUID in front.
		// SelectStartCar writes the same 0.55 under each new car's GUID.
		PlayerPrefs.SetFloat(CAR_COLOR_R, 0.55f);
		PlayerPrefs.SetFloat(CAR_COLOR_G, 0.55f);
		PlayerPrefs.SetFloat(CAR_COLOR_B, 0.55f);
	}

	// Performs a comparison of two time strings, returns true if first time is better than second.
	// IMPORTANT: Times must be in format MM:ss.d
	public static bool compareTimes(string first, string second) {
		// "--:--.-" stands for no recorded time. It never beats anything, and any real time beats
		// it. When both arguments are the placeholder, this first check returns false.
		if (first == "--:--.-") {
			return false;
		}
		
		if (second == "--:--.-") {
			return true;
		}
		
		// Splitting on ':' and '.' gives minutes, seconds and tenths, so "00:8.7" becomes ["00",
		// "8", "7"]. Each field is compared as an integer, which makes "8" and "08" equal.
		string[] firstBits = first.Split(new char[] {':', '.'}, StringSplitOptions.RemoveEmptyEntries);
		string[] secondBits = second.Split(new char[] {':', '.'}, StringSplitOptions.RemoveEmptyEntries);
		
		// Compares minutes, then seconds, then tenths, returning at the first field that differs.
		// For "00:17.9" against "00:18.3" the minutes tie and 17 < 18, so the result is true.
		if (int.Parse(firstBits[0], NumberStyles.Any) > int.Parse(secondBits[0], NumberStyles.Any)) {
			return false;
		} else if (int.Parse(firstBits[0], NumberStyles.Any) < int.Parse(secondBits[0], NumberStyles.Any)) {
			return true;
		}
		
		if (int.Parse(firstBits[1], NumberStyles.Any) > int.Parse(secondBits[1], NumberStyles.Any)) {
			return false;
		} else if (int.Parse(firstBits[1], NumberStyles.Any) < int.Parse(secondBits[1], NumberStyles.Any)) {
			return true;
		}
		
		if (int.Parse(firstBits[2], NumberStyles.Any) > int.Parse(secondBits[2], NumberStyles.Any)) {
			return false;
		} else if (int.Parse(firstBits[2], NumberStyles.Any) < int.Parse(secondBits[2], NumberStyles.Any)) {
			return true;
		}
		
		// Identical times fall through to here, so a tie counts as the first time being better.
		return true;
	}

	public static bool IsImprovementPurchased(string itemName, Car selectedCar) {
		// First check in the cars list of played cars
		string[] ownedCars = PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS).Split (',');
		foreach (string id in ownedCars) {
			if (PlayerPrefs.GetString(id + Constants.CAR_NAME) == itemName) {
				return true;
			}
		}
		
		// Next check the selected car's improvement list
		return HasImprovement(selectedCar, itemName);
	}

	/// <summary>
	/// Whether the car's comma-joined improvement list holds the item's whole name.
	/// </summary>
	public static bool HasImprovement(Car car, string itemName) {
		// Split yields whole elements, so "Turbo" does not match inside "Turbo2". The match is
		// exact and case-sensitive.
		return System.Array.IndexOf(PlayerPrefs.GetString(car.id + Constants.CAR_IMPROVEMENT_LIST).Split(','), itemName) >= 0;
	}

	/// <summary>
	/// One of "UI Root" or "Race UI" must exist and carry a UIRoot component. The coroutine runs on
	/// that component, so it stops if that object is destroyed or deactivated before the load.
	/// </summary>
	public static void TransitionScene(string scene) {
		GameObject parent = GameObject.Find("UI Root");
		if(parent == null) {
			parent = GameObject.Find("Race UI");
		}
		parent.GetComponent<UIRoot>().StartCoroutine(TransitionSceneCoroutine(scene));
	}
	
	private static IEnumerator TransitionSceneCoroutine(string scene) {
		// The coroutine gets only the scene name, so it finds the same parent again by name.
		GameObject parent = GameObject.Find("UI Root");
		if(parent == null) {
			parent = GameObject.Find("Race UI");
		}
		// Adding the Loading prefab under the found root places the overlay in that UI hierarchy.
		GameObject loading = NGUITools.AddChild(parent, Resources.Load("Prefabs/Loading") as GameObject);
		// Fades the overlay to full opacity over 0.5 s. The 0.75 s wait lets the fade finish
		// before LoadLevel replaces the scene.
		TweenAlpha.Begin(loading, 0.5f, 1f);
		yield return new WaitForSeconds(0.75f);
		Application.LoadLevel(scene);
	}
}
