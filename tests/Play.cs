using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the Player's scenes afresh and sends it the commands a player would type.</summary>
static class Play
{
	public static readonly List<string> Log = new List<string>();
	static bool registered;
	static Dictionary<string, object> saved;

	/// <summary>The saved data itself, so that what Constants sets once a run can be set again.</summary>
	static Dictionary<string, object> Prefs
	{
		get { return (Dictionary<string, object>)typeof(PlayerPrefs).GetField("values", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
	}

	/// <summary>A new run: saved data wiped and set again by Constants, then the scene loaded.</summary>
	public static void Fresh(string scene = "Garage", Action before = null)
	{
		if (!registered)
		{
			Player.Program.Register();
			Engine.log = Log.Add;
			registered = true;
			saved = new Dictionary<string, object>(Prefs);
		}
		PlayerPrefs.DeleteAll();
		foreach (var pair in saved) Prefs[pair.Key] = pair.Value;
		Constants.ADD_COUNT = 0;
		Time.timeScale = 1f;
		foreach (KeyCode key in Enum.GetValues<KeyCode>()) Engine.SetKey(key, false);
		PlayerControl.PEDAL_PRESSED = PlayerControl.LEFT_PRESSED = PlayerControl.RIGHT_PRESSED = false;
		before?.Invoke();
		Log.Clear();
		Application.LoadLevel(scene);
		Engine.Frame();
		Engine.Frame();
	}

	public static void Do(params string[] commands)
	{
		foreach (string command in commands) Player.Program.Execute(command);
	}

	public static T Get<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }
	public static string Text(string path) { return Get<UILabel>(path).text; }
	public static bool Enabled(string path) { return Get<UIButton>(path).isEnabled; }
	public static int Money { get { return PlayerPrefs.GetInt(Constants.PLAYER_MONEY); } }

	/// <summary>A first career: the first car picked (Boxer), money 2500; returns its id.</summary>
	public static string Career()
	{
		Fresh();
		Do("wait 1.5", "click UI Root/Career", "wait 1.5", "click UI Root/Select Car", "wait 1.5");
		return PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS);
	}

	/// <summary>A saved career car, as the garage saves it, chosen for a race on the track.</summary>
	public static void SavedCar(string id, string model, float stat, Color paint, string trackId)
	{
		PlayerPrefs.SetString(Constants.PLAYER_CAR_IDS, id);
		PlayerPrefs.SetString(id + Constants.CAR_NAME, model);
		PlayerPrefs.SetFloat(id + Constants.CAR_ACCEL, stat);
		PlayerPrefs.SetFloat(id + Constants.CAR_TOP_SPEED, stat);
		PlayerPrefs.SetFloat(id + Constants.CAR_HANDLING, stat);
		PlayerPrefs.SetFloat(id + Constants.CAR_COLOR_R, paint.r);
		PlayerPrefs.SetFloat(id + Constants.CAR_COLOR_G, paint.g);
		PlayerPrefs.SetFloat(id + Constants.CAR_COLOR_B, paint.b);
		PlayerPrefs.SetString(Constants.SELECTED_CAR_FOR_RACE, id);
		PlayerPrefs.SetString(Constants.SELECTED_TRACK_ID, trackId);
	}
}
