/*
 * Loads race scenes through Play.Fresh, Dock as a quick race and Bridge with a saved career car,
 * and checks the countdown, the driving of the player and traffic cars, the end panel's pay and
 * saved times, and the way back to the garage. Driving comes either from commands (wait, key,
 * press, release) or from calling CarControl steps such as Accelerate and Brake directly, so exact
 * speeds can be worked out from the car's real stats. Positions are read after a number of
 * seconds, so most position checks are bounds, not exact values.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class RaceTests
{
	/// <summary>
	/// The selected car is written in the callback that Fresh runs after restoring prefs and before
	/// loading, so Dock starts as a quick race.
	/// </summary>
	static void QuickRace() { Fresh("Dock", () => PlayerPrefs.SetString(Constants.SELECTED_CAR_FOR_RACE, Constants.QUICK_RACE_CAR_ID)); }
	/// <summary>
	/// Found by tag on each use, since every load of a scene makes a new player car.
	/// </summary>
	static GameObject PlayerCar { get { return GameObject.FindWithTag("PlayerCar"); } }
	static CarControl Control { get { return PlayerCar.GetComponent<CarControl>(); } }

	[Fact]
	public void RaceStartsWithGatesRaceUIAnzioCameraSoundCountdownThenControl()
	{
		QuickRace();
		var gate = GameObject.Find("Track/Waypoint 3");
		// Gates are trigger box colliders on layer 8, and at the start the car's waypoint list
		// holds one entry per child of Track.
		Assert.Equal(8, gate.layer);
		Assert.True(gate.GetComponent<BoxCollider>().isTrigger);
		Assert.NotNull(GameObject.FindWithTag("RaceUI").GetComponent<RaceGUIController>());
		Assert.Equal("Anzio", PlayerCar.name);
		Assert.Equal(GameObject.Find("Track").transform.childCount, Control.waypoints.Count);
		Assert.True(AudioController.Get().engineAudioSource != null);

		// By 1.2 seconds the countdown shows 3, the camera sits behind and above the car, and
		// PlayerControl is not yet added; it comes with GO at 4.2 seconds.
		Do("wait 1.2");
		Assert.Equal("3", Text("Race UI/Countdown"));
		Vector3 camera = Camera.main.transform.position;
		Assert.True(camera.z < PlayerCar.transform.position.z && camera.y > PlayerCar.transform.position.y);
		Assert.Null(PlayerCar.GetComponent<PlayerControl>());
		Do("wait 2");
		Assert.Equal("1", Text("Race UI/Countdown"));
		Do("wait 1");
		Assert.Equal("GO!", Text("Race UI/Countdown"));
		Assert.NotNull(PlayerCar.GetComponent<PlayerControl>());
		Assert.True(AudioController.Get().engineAudioSource.isPlaying && AudioController.Get().engineAudioSource.loop);
		// The timer starts at GO, so 1.05 seconds later the time label reads "00:01.".
		Do("wait 1.05");
		Assert.Equal("00:01.", Text("Race UI/Time"));
	}

	[Fact]
	public void CareerRaceCarComesFromTheSavedCar()
	{
		// Bridge builds the saved car: Dart with id car-1, top speed 9 from the saved stat and a
		// red body; with an empty selection it falls back to Anzio, top speed 8.
		Fresh("Bridge", () => SavedCar("car-1", "Dart", 9f, Color.red, "BRIDGE"));
		var car = PlayerCar.GetComponent<Car>();
		Assert.Equal("Dart", car.name);
		Assert.Equal("car-1", car.id);
		Assert.Equal(9f, car.topSpeed);
		Assert.Equal(Color.red, car.transform.Find("Car/Body").GetComponent<MeshRenderer>().material.color);

		Fresh("Bridge", () => PlayerPrefs.SetString(Constants.SELECTED_CAR_FOR_RACE, string.Empty));
		Assert.Equal("Anzio", PlayerCar.name);
		Assert.Equal(8f, PlayerCar.GetComponent<Car>().topSpeed);
	}

	[Fact]
	public void DrivingByKeysAndPedalsFollowsTheGatesOnTheRoad()
	{
		QuickRace();
		// The 4.2-second wait reaches GO, so the held key drives the car.
		Do("wait 4.2", "key UpArrow down", "wait 1");
		float speed = Control.currentSpeed;
		Assert.True(speed > 0.5f);
		Assert.True(PlayerCar.transform.position.z > 20f);
		Assert.Equal(0.333f, PlayerCar.transform.position.y, 2);
		Assert.True(PlayerCar.GetComponentsInChildren<TweenRotation>().All(wheel => wheel.enabled && wheel.duration < 1f));
		Assert.True(int.Parse(Text("Race UI/Speedometer/MPH")) > 0);
		Assert.True(AudioController.Get().engineAudioSource.pitch > 1f);

		// D steers past x 5; the on-screen Left button held for the same time brings the car back
		// under x 2.
		Do("key D down", "wait 0.5", "key D up");
		Assert.True(PlayerCar.transform.position.x > 5f);
		Do("press Race UI/Left", "wait 0.5", "release Race UI/Left");
		Assert.True(PlayerCar.transform.position.x < 2f, PlayerCar.transform.position.ToString());

		speed = Control.currentSpeed;
		Do("key UpArrow up", "key S down", "wait 0.2", "key S up");
		Assert.True(Control.currentSpeed < speed);
		Do("press Race UI/Pedal", "wait 3");
		// With the pedal held for 3 seconds the car passes at least one gate, so its waypoint list
		// gets shorter.
		Assert.True(Control.hitFirstNearDirectionWaypoint, PlayerCar.transform.position.ToString() + Control.currentSpeed);
		int ahead = Control.waypoints.Count;
		Assert.True(ahead < GameObject.Find("Track").transform.childCount);
		// Turning back through the gates passed leaves the gates ahead as they are.
		PlayerCar.transform.position = new Vector3(0f, 0.333f, System.MathF.Floor(PlayerCar.transform.position.z / 200f) * 200f - 205f);
		Do("wait 0.3");
		Assert.Equal(ahead, Control.waypoints.Count);
	}

	[Fact]
	public void TrafficSpawnsBothWaysDrivesItselfAndGoesAfter120Seconds()
	{
		QuickRace();
		Do("wait 0.5");
		var cars = Engine.Roots().Where(o => o.name == "Traffic Car").ToList();
		// Single throws unless exactly one traffic car is on each side of x 0; the one at negative
		// x drives toward lower z.
		var forward = cars.Single(c => c.transform.position.x > 0);
		var backward = cars.Single(c => c.transform.position.x < 0);
		float forwardZ = forward.transform.position.z, backwardZ = backward.transform.position.z;
		Do("wait 2");
		Assert.True(forward.transform.position.z > forwardZ + 30f);
		Assert.True(backward.transform.position.z < backwardZ - 30f);
		Assert.True(backward.GetComponent<CarControl>().backwards);
		// Back through the gate it passed last, the car keeps the gates ahead.
		int ahead = backward.GetComponent<CarControl>().waypoints.Count;
		// Ceiling to the next multiple of 200 above z, plus 5: at z -130, ceiling(-0.65) is 0,
		// giving z 5.
		backward.transform.position = new Vector3(backward.transform.position.x, backward.transform.position.y, System.MathF.Ceiling(backward.transform.position.z / 200f) * 200f + 5f);
		Do("wait 0.3");
		Assert.Equal(ahead, backward.GetComponent<CarControl>().waypoints.Count);
		// After 120 more seconds both first cars are gone, yet new traffic cars still exist.
		Do("wait 120");
		Assert.True(forward == null && backward == null);
		Assert.NotEmpty(Engine.Roots().Where(o => o.name == "Traffic Car").ToList());
	}

	[Fact]
	public void CareerRaceEndPaysCountsKeepsBestTimeAndGarageReselectsTheCar()
	{
		Fresh("Bridge", () => SavedCar("car-1", "Boxer", 6f, Color.white, "BRIDGE"));
		// Boxer with every stat at 6, the pedal held for 30 seconds, finishes Bridge between
		// 00:17.9 and 00:23.3; the time is saved as best, 1000 is paid for bronze only and one
		// race is counted.
		Do("wait 4.2", "press Race UI/Pedal", "wait 30");
		string time = Text("Race UI/End Panel/Your Time");
		Assert.Equal(time, PlayerPrefs.GetString("BRIDGE" + Constants.BEST_TIME));
		Assert.True(Constants.compareTimes(time, "00:23.3") && !Constants.compareTimes(time, "00:17.9"));
		Assert.Equal(1000, Money);
		Assert.Equal("$1000", Text("Race UI/End Panel/Total"));
		Assert.Equal(1, PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES));
		Assert.True(Get<UIToggle>("Race UI/End Panel/Bronze Checkbox").value);
		Assert.False(Get<UIToggle>("Race UI/End Panel/Silver Checkbox").value);

		// Back in the garage the raced car is selected again and COMPLETE_CAREER_RACE is set back
		// to 0.
		Do("click Race UI/End Panel/Garage", "wait 3");
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.Equal("Boxer", Text("UI Root/Car Info Panel/Name Label"));
		Assert.True(Enabled("UI Root/Race"));
		Assert.Equal(0, PlayerPrefs.GetInt(Constants.COMPLETE_CAREER_RACE));
	}

	[Fact]
	public void EndPanelRetryVideoAndPause()
	{
		QuickRace();
		Do("wait 4.2", "click Race UI/Pause", "wait 1");
		// Pause sets timeScale to 0, and the stub's deltaTime is 0.02 times timeScale, so the
		// timer stays at 00:00.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("00:00.", Text("Race UI/Time"));
		Do("click Race UI/Pause", "wait 1.05");
		Assert.Equal("00:01.", Text("Race UI/Time"));

		Do("click Race UI/End Panel/Retry", "wait 1");
		// The Retry load of Dock is the second "[scene Dock]" line after Fresh's own load.
		Assert.Equal(2, Log.Count(line => line == "[scene Dock]"));

		Fresh("Bridge", () => SavedCar("car-1", "Boxer", 6f, Color.white, "BRIDGE"));
		Do("wait 4.2", "key W down", "wait 30", "click Race UI/End Panel/Video", "wait 1");
		// After a 30-second race, Video leaves the balance at 21000 and loads Garage.
		Assert.Equal(21000, Money);
		Assert.Equal("Garage", Application.loadedLevelName);
	}

	[Fact]
	public void LampFlickersMedalCyclesAndMenuLoadsGarage()
	{
		QuickRace();
		var lamp = GameObject.Find("Lamp").GetComponent<Light>();
		// Frames are stepped one at a time, and over 100 of them the lamp must be seen both on and
		// off.
		var states = Enumerable.Range(0, 100).Select(i => { Engine.Frame(); return lamp.enabled; }).ToList();
		Assert.Contains(true, states);
		Assert.Contains(false, states);
		string flame = Get<UISprite>("Race UI/End Panel/Gold Flame").spriteName;
		Do("wait 0.1");
		Assert.NotEqual(flame, Get<UISprite>("Race UI/End Panel/Gold Flame").spriteName);
		Do("click Race UI/Menu", "wait 1");
		Assert.Equal("Garage", Application.loadedLevelName);
	}

	/// <summary>
	/// A plain box collider in the scene, used as an obstacle for the avoidance checks.
	/// </summary>
	static GameObject Box(string name, Vector3 position, Vector3 size)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	[Fact]
	public void SpeedBrakeRestAndLateralMovesKeepToTheirCaps()
	{
		QuickRace();
		var car = PlayerCar.GetComponent<Car>();
		// Before player control the real top speed is 8 × 0.25 = 2; AddPlayerControl makes it 8 ×
		// 0.22 + 1 = 2.76.
		Assert.Equal(8f * 0.25f, car.GetRealTopSpeed());
		Get<Track>("Track").AddPlayerControl();
		float top = car.GetRealTopSpeed(), step = car.GetRealAcceleration(), side = car.GetRealHandling() / 10f;
		Assert.Equal(8f * 0.22f + 1f, top, 4);
		// 300 steps are more than enough to reach the cap, and speed holds at top.
		for (int i = 0; i < 300; i++) Control.Accelerate();
		Assert.Equal(top, Control.currentSpeed, 4);
		Control.Brake();
		// One Brake takes 1% of top: 2.76 - 0.0276 = 2.7324; Rest then takes one acceleration step
		// more.
		Assert.Equal(top - top * 0.01f, Control.currentSpeed, 4);
		Control.Rest();
		Assert.Equal(top - top * 0.01f - step, Control.currentSpeed, 4);
		Control.MoveRight();
		// MoveRight and MoveLeft set the sideways speed to plus or minus handling / 10 instead of
		// adding to it, and LateralRest sets it back to 0.
		Assert.Equal(side, Control.currentLateralSpeed, 4);
		Control.MoveLeft();
		Assert.Equal(-side, Control.currentLateralSpeed, 4);
		Control.LateralRest();
		Assert.Equal(0f, Control.currentLateralSpeed);
		// After CompleteStop a Brake keeps the speed at 0, never below it.
		Control.CompleteStop();
		Control.Brake();
		Assert.Equal(0f, Control.currentSpeed);
	}

	[Fact]
	public void ObstaclesAheadAndBesideCapSpeedAndSteering()
	{
		QuickRace();
		var car = PlayerCar.GetComponent<Car>();
		float top = car.GetRealTopSpeed(), handling = car.GetRealHandling();
		var wall = Box("Wall", new Vector3(0f, 0f, 18f), new Vector3(40f, 10f, 2f));
		Control.FrontObastacleAvoidance();
		for (int i = 0; i < 300; i++) Control.Accelerate();
		// With top 2, the wall caps the speed at 2 - 20/30 × 2, about 0.667.
		Assert.Equal(top - (32f - 12f) / 30f * top, Control.currentSpeed, 3);

		wall.SetActive(false);
		var ahead = Object.Instantiate(Resources.Load("Prefabs/Boxer") as GameObject);
		ahead.transform.position = new Vector3(0f, 0.5f, 28f);
		var aheadControl = ahead.AddComponent<CarControl>();
		for (int i = 0; i < 100; i++) aheadControl.Accelerate();
		Control.FrontObastacleAvoidance();
		Control.CompleteStop();
		for (int i = 0; i < 300; i++) Control.Accelerate();
		// A moving car ahead caps the speed by the difference of the two speeds, not by the full
		// top speed.
		Assert.Equal(top - (32f - 18f) / 30f * (top - aheadControl.currentSpeed), Control.currentSpeed, 3);

		ahead.transform.position = new Vector3(7f, 0.5f, 0f);
		var side = Box("Wall", new Vector3(-4.5f, 0f, 0f), new Vector3(2f, 10f, 40f));
		Control.RightObastacleAvoidance();
		Control.LeftObastacleAvoidance();
		Control.MoveRight();
		// With a car at x 7 and a wall at x -4.5, MoveRight is capped at handling × (1 - 24/25)
		// and MoveLeft is held at 0.
		Assert.Equal(handling - (26f - 2f) / 25f * handling, Control.currentLateralSpeed, 3);
		Control.MoveLeft();
		Assert.Equal(0f, Control.currentLateralSpeed);

		// A car on the left drifting right, toward this one, holds the steering left.
		side.SetActive(false);
		ahead.transform.position = new Vector3(-7f, 0.5f, 0f);
		aheadControl.MoveRight();
		Control.LeftObastacleAvoidance();
		Control.MoveLeft();
		Assert.Equal(0f, Control.currentLateralSpeed);
	}

	[Fact]
	public void EndPanelPaysEachMedalReachedKeepsTheBetterTimeAndPaysNothingInAQuickRace()
	{
		Fresh("Bridge", () =>
		{
			SavedCar("car-1", "Boxer", 6f, Color.white, "BRIDGE");
			PlayerPrefs.SetString("BRIDGE" + Constants.BEST_TIME, "00:11.0");
		});
		// Show is called directly with 00:12.5 against a saved best of 00:11.0; 8 seconds later
		// gold is reached, 3500 is paid in all, and the better saved time is kept.
		Get<RaceEndPanel>("Race UI/End Panel").Show("00:12.5", 0, 12, 5);
		Do("wait 8");
		Assert.Equal(500 + 500 + 1000 + 1500, Money);
		Assert.True(Get<UIToggle>("Race UI/End Panel/Gold Checkbox").value);
		Assert.Equal("00:11.0", PlayerPrefs.GetString("BRIDGE" + Constants.BEST_TIME));

		QuickRace();
		// In a quick race the same call pays nothing, counts no race and leaves the Video button
		// disabled.
		Get<RaceEndPanel>("Race UI/End Panel").Show("00:12.5", 0, 12, 5);
		Do("wait 8");
		Assert.Equal(0, Money);
		Assert.Equal(0, PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES));
		Assert.False(Get<UIButton>("Race UI/End Panel/Video").enabled);
	}
}
