// Part of the Player, the stand-in for the engine player: the race scene that every track name
// loads (one placeholder course) and the Race UI prefab, built in code and wired as the scripts expect.
using System.Linq;
using UnityEngine;
using static Player.Build;

namespace Player
{
	static class Race
	{
		/// <summary>Gates 200 apart along z; the race ends at the last.</summary>
		public const int Gates = 15;

		public static void RegisterPrefabs()
		{
			Engine.RegisterPrefab("Prefabs/Race UI", RaceUI);
		}

		public static void Scene()
		{
			var track = new GameObject("Track") { tag = "Track" };
			// The car starts at the origin facing +z, the way to the first gate.
			track.AddComponent<Track>().startPoint = new Vector3(0f, 0.5f, 0f);
			for (int i = 1; i <= Gates; i++) Obj("Waypoint " + i, track).transform.localPosition = new Vector3(0f, 0f, 200f * i);

			var road = new GameObject("Road") { layer = 9 };
			var box = road.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, -0.5f, 1550f);
			// The whole course is this one box collider, spanning z from -100 to 3200, which runs
			// past the last gate at 3000 (15 × 200).
			box.size = new Vector3(40f, 1f, 3300f);

			MainCamera(Vector3.zero);
			Camera.main.gameObject.AddComponent<CameraControl>();
			Audio();
			Generator("Traffic Forward", new Vector3(10f, 0f, 450f), 0f, false);
			Generator("Traffic Backward", new Vector3(-10f, 0f, 3100f), 180f, true);

			var lamp = new GameObject("Lamp");
			lamp.AddComponent<Light>();
			var flicker = lamp.AddComponent<FlickeringLight>();
			flicker.minWaitTime = 0.05f;
			flicker.maxWaitTime = 0.5f;
		}

		static void Generator(string name, Vector3 position, float turn, bool backward)
		{
			var go = new GameObject(name);
			go.transform.localPosition = position;
			go.transform.localRotation = Quaternion.Euler(0f, turn, 0f);
			var generator = go.AddComponent<TrafficCarGenerator>();
			generator.trafficCarPrefabs = new[] { "Aversa", "Boxer", "Dart", "Anzio" }.Select(car => Resources.Load("Prefabs/" + car) as GameObject).ToArray();
			generator.minSpawnTime = 3f;
			generator.maxSpawnTime = 6f;
			generator.continious = true;
			generator.backward = backward;
		}

		static GameObject RaceUI()
		{
			var ui = new GameObject("Race UI") { tag = "RaceUI" };
			ui.AddComponent<UIRoot>();
			var gui = ui.AddComponent<RaceGUIController>();
			gui.timeLabel = Label(ui, "Time");
			gui.tenthsLabel = Label(ui, "Tenths");
			gui.countdownLabel = Label(ui, "Countdown");
			gui.speedometer = Add<UIPanel>(ui, "Speedometer");
			Label(gui.speedometer.gameObject, "MPH");
			gui.pedal = Pedal(ui, "Pedal");
			gui.left = Pedal(ui, "Left");
			gui.right = Pedal(ui, "Right");

			var end = Add<RaceEndPanel>(ui, "End Panel");
			gui.endPanel = end.gameObject.AddComponent<UIPanel>();
			Button(ui, "Pause", end, "Pause");
			Sprite(ui, "Menu", "menu").gameObject.AddComponent<LoadSceneOnClick>().sceneName = "Garage";

			var panel = end.gameObject;
			end.yourTimeLabel = Label(panel, "Your Time");
			end.bronzeLabel = Label(panel, "Bronze Time");
			end.silverLabel = Label(panel, "Silver Time");
			end.goldLabel = Label(panel, "Gold Time");
			end.bronzeSprite = Sprite(panel, "Bronze", "bronze");
			end.silverSprite = Sprite(panel, "Silver", "silver");
			end.goldSprite = Sprite(panel, "Gold", "gold");
			end.bronzeCheckbox = Checkbox(panel, "Bronze Checkbox");
			end.silverCheckbox = Checkbox(panel, "Silver Checkbox");
			end.goldCheckbox = Checkbox(panel, "Gold Checkbox");
			Sprite(panel, "Gold Flame").gameObject.AddComponent<GoldMedalAnimator>();
			end.winningsAmountLabel = Label(panel, "Winnings");
			end.bonusAmountLabel = Label(panel, "Bonus");
			end.totalAmountLabel = Label(panel, "Total");
			end.garageBtn = Button(panel, "Garage", end, "ToGarage");
			end.retryBtn = Button(panel, "Retry", end, "Retry");
			end.videoBtn = Button(panel, "Video", end, "Video");
			return ui;
		}

		static UISprite Pedal(GameObject parent, string name)
		{
			var sprite = Sprite(parent, name, name.ToLower());
			sprite.gameObject.AddComponent<PedalControl>();
			return sprite;
		}
	}
}
