using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class RaceTests : Dump
{
	static void QuickRace() { Fresh("Dock", () => PlayerPrefs.SetString(Constants.SELECTED_CAR_FOR_RACE, Constants.QUICK_RACE_CAR_ID)); }
	static GameObject PlayerCar { get { return GameObject.FindWithTag("PlayerCar"); } }
	static CarControl Control { get { return PlayerCar.GetComponent<CarControl>(); } }

	[Fact]
	public void RaceStartsWithGatesRaceUIAnzioCameraSoundCountdownThenControl()
	{
		QuickRace();
		var gate = GameObject.Find("Track/Waypoint 3");
		Assert.Equal(8, gate.layer);
		Assert.True(gate.GetComponent<BoxCollider>().isTrigger);
		Assert.NotNull(GameObject.FindWithTag("RaceUI").GetComponent<RaceGUIController>());
		Assert.Equal("Anzio", PlayerCar.name);
		Assert.Equal(GameObject.Find("Track").transform.childCount, Control.waypoints.Count);
		Assert.True(AudioController.Get().engineAudioSource != null);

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
		Do("wait 1.05");
		Assert.Equal("00:01.", Text("Race UI/Time"));
	}

	[Fact]
	public void CareerRaceCarComesFromTheSavedCar()
	{
		Fresh("Bridge", () => SavedCar("car-1", "Dart", 9f, Color.red, "BRIDGE"));
		var car = PlayerCar.GetComponent<Car>();
		Assert.Equal("Dart", car.name);
		Assert.Equal("car-1", car.id);
		Assert.Equal(9f, car.topSpeed);
		Assert.Equal(Color.red, car.transform.Find("Car/Body").GetComponent<MeshRenderer>().material.color);
	}

	[Fact]
	public void DrivingByKeysAndPedalsFollowsTheGatesOnTheRoad()
	{
		QuickRace();
		Do("wait 4.2", "key UpArrow down", "wait 1");
		float speed = Control.currentSpeed;
		Assert.True(speed > 0.5f);
		Assert.True(PlayerCar.transform.position.z > 20f);
		Assert.Equal(0.333f, PlayerCar.transform.position.y, 2);
		Assert.True(PlayerCar.GetComponentsInChildren<TweenRotation>().All(wheel => wheel.enabled && wheel.duration < 1f));
		Assert.True(int.Parse(Text("Race UI/Speedometer/MPH")) > 0);
		Assert.True(AudioController.Get().engineAudioSource.pitch > 1f);

		Do("key D down", "wait 0.5", "key D up");
		Assert.True(PlayerCar.transform.position.x > 5f);
		Do("press Race UI/Left", "wait 0.5", "release Race UI/Left");
		Assert.True(PlayerCar.transform.position.x < 2f, PlayerCar.transform.position.ToString());

		speed = Control.currentSpeed;
		Do("key UpArrow up", "key S down", "wait 0.2", "key S up");
		Assert.True(Control.currentSpeed < speed);
		Do("press Race UI/Pedal", "wait 3");
		Assert.True(Control.hitFirstNearDirectionWaypoint, PlayerCar.transform.position.ToString() + Control.currentSpeed);
		Assert.True(Control.waypoints.Count < GameObject.Find("Track").transform.childCount);
	}

	[Fact]
	public void TrafficSpawnsBothWaysDrivesItselfAndGoesAfter120Seconds()
	{
		QuickRace();
		Do("wait 0.5");
		var cars = Engine.Roots().Where(o => o.name == "Traffic Car").ToList();
		var forward = cars.Single(c => c.transform.position.x > 0);
		var backward = cars.Single(c => c.transform.position.x < 0);
		float forwardZ = forward.transform.position.z, backwardZ = backward.transform.position.z;
		Do("wait 1");
		Assert.True(forward.transform.position.z > forwardZ + 30f);
		Assert.True(backward.transform.position.z < backwardZ - 30f);
		Assert.True(backward.GetComponent<CarControl>().backwards);
		Do("wait 120");
		Assert.True(forward == null && backward == null);
		Assert.NotEmpty(Engine.Roots().Where(o => o.name == "Traffic Car").ToList());
	}

	[Fact]
	public void CareerRaceEndPaysCountsKeepsBestTimeAndGarageReselectsTheCar()
	{
		Fresh("Bridge", () => SavedCar("car-1", "Boxer", 6f, Color.white, "BRIDGE"));
		Do("wait 4.2", "press Race UI/Pedal", "wait 30");
		string time = Text("Race UI/End Panel/Your Time");
		Assert.Equal(time, PlayerPrefs.GetString("BRIDGE" + Constants.BEST_TIME));
		Assert.True(Constants.compareTimes(time, "00:23.3") && !Constants.compareTimes(time, "00:17.9"));
		Assert.Equal(1000, Money);
		Assert.Equal("$1000", Text("Race UI/End Panel/Total"));
		Assert.Equal(1, PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES));
		Assert.True(Get<UIToggle>("Race UI/End Panel/Bronze Checkbox").value);
		Assert.False(Get<UIToggle>("Race UI/End Panel/Silver Checkbox").value);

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
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("00:00.", Text("Race UI/Time"));
		Do("click Race UI/Pause", "wait 1.05");
		Assert.Equal("00:01.", Text("Race UI/Time"));

		Do("click Race UI/End Panel/Retry", "wait 1");
		Assert.Equal(2, Log.Count(line => line == "[scene Dock]"));

		Fresh("Bridge", () => SavedCar("car-1", "Boxer", 6f, Color.white, "BRIDGE"));
		Do("wait 4.2", "key W down", "wait 30", "click Race UI/End Panel/Video", "wait 1");
		Assert.Equal(21000, Money);
		Assert.Equal("Garage", Application.loadedLevelName);
	}

	[Fact]
	public void LampFlickersMedalCyclesAndMenuLoadsGarage()
	{
		QuickRace();
		var lamp = GameObject.Find("Lamp").GetComponent<Light>();
		var states = Enumerable.Range(0, 100).Select(i => { Engine.Frame(); return lamp.enabled; }).ToList();
		Assert.Contains(true, states);
		Assert.Contains(false, states);
		string flame = Get<UISprite>("Race UI/End Panel/Gold Flame").spriteName;
		Do("wait 0.1");
		Assert.NotEqual(flame, Get<UISprite>("Race UI/End Panel/Gold Flame").spriteName);
		Do("click Race UI/Menu", "wait 1");
		Assert.Equal("Garage", Application.loadedLevelName);
	}
}
