// Part of the Player, the stand-in for the engine player: the Garage scene and the prefabs it
// loads, built in code with each object named and each field and button wired as the scripts expect.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.Build;

namespace Player
{
	static class Garage
	{
		static readonly (string category, string item, int price, string improvement, float amount, Color color)[] items =
		{
			("Performance", "Turbo", 3000, "Acceleration", 1f, default),
			("Performance", "Engine Tune", 4000, "Top Speed", 1f, default),
			("Handling", "Sport Tyres", 2000, "Handling", 1f, default),
			("Handling", "Race Suspension", 5000, "Handling", 2f, default),
			("Paint", "Red Paint", 1000, "Color", 0f, Color.red),
			("Paint", "Blue Paint", 1000, "Color", 0f, Color.blue),
			("Cars", "Aversa", 20000, "Car", 0f, default),
			("Cars", "Anzio", 40000, "Car", 0f, default),
		};

		static readonly string[] coinPacks = { "50000", "150000", "400000", "600000", "800000", "1000000", "1500000", "2500000" };

		/// <summary>
		/// Each prefab is built once here and kept as an asset outside the scene, so Resources.Load
		/// gives back this built object rather than a prefab file authored in the Unity editor;
		/// these must be registered before Scene runs, since RacePanel loads the Track Button while
		/// the scene is built.
		/// </summary>
		public static void RegisterPrefabs()
		{
			Engine.RegisterPrefab("Prefabs/Aversa", () => Car("Aversa", 6, 7, 6));
			Engine.RegisterPrefab("Prefabs/Boxer", () => Car("Boxer", 5, 6, 7));
			Engine.RegisterPrefab("Prefabs/Dart", () => Car("Dart", 7, 5, 6));
			Engine.RegisterPrefab("Prefabs/Anzio", () => Car("Anzio", 8, 8, 7));
			Engine.RegisterPrefab("Prefabs/Loading", () =>
			{
				var loading = Sprite(null, "Loading", "loading");
				loading.alpha = 0f;
				return loading.gameObject;
			});
			Engine.RegisterPrefab("Prefabs/Track Button", TrackButton);
		}

		/// <summary>A car: stats in the stat bars' 0 to 10 range, a box 10 long, a model with Body parts and spinning wheels.</summary>
		static GameObject Car(string name, float acceleration, float topSpeed, float handling)
		{
			var go = new GameObject(name);
			var car = go.AddComponent<Car>();
			car.acceleration = acceleration;
			car.topSpeed = topSpeed;
			car.handling = handling;
			go.AddComponent<Rigidbody>();
			var box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 1.5f, 0f);
			box.size = new Vector3(5f, 3f, 10f);
			var model = Obj("Car", go);
			foreach (string part in new[] { "Body", "Body Roof", "Windows" }) Obj(part, model).AddComponent<MeshRenderer>();
			foreach (string wheel in new[] { "Wheel FL", "Wheel FR", "Wheel RL", "Wheel RR" }) Obj(wheel, model).AddComponent<TweenRotation>().enabled = false;
			return go;
		}

		static GameObject TrackButton()
		{
			var go = new GameObject("Track Button");
			var button = Button(go, "Button", text: string.Empty);
			button.gameObject.AddComponent<UIDragScrollView>();
			foreach (string label in new[] { "Name Label", "Difficulty Label", "Time Label" }) Label(button.gameObject, label);
			foreach (string sprite in new[] { "Image", "Bronze", "Silver", "Gold" }) Sprite(button.gameObject, sprite, sprite.ToLower());
			Label(Obj("Unlock", go), "Label");
			return go;
		}

		public static void Scene()
		{
			Audio();
			MainCamera(Constants.GARAGE_MAIN_CAM_POS);
			var carPosition = Obj("Car Position", Obj("Turn Platform", Obj("Garage")));
			var menu = new GameObject("MenuControl").AddComponent<MenuControl>();
			var select = new GameObject("CarSelectControl").AddComponent<CarSelectControl>();
			var root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();

			var info = Add<CarInfoPanel>(root, "Car Info Panel");
			info.nameLabel = Label(info.gameObject, "Name Label");
			info.accelerationPanel = Stat(info.gameObject, "Acceleration");
			info.topSpeedPanel = Stat(info.gameObject, "Top Speed");
			info.handlingPanel = Stat(info.gameObject, "Handling");
			info.moneyLabel = Label(root, "Money Label");
			info.inTweenCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			info.outTweenCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			info.quickRaceBtn = Button(root, "Quick Race", menu, "QuickRace");
			info.careerBtn = Button(root, "Career", menu, "Career");
			info.selectCarBtn = Button(root, "Select Car", menu, "SelectStartCar");
			info.raceBtn = Button(root, "Race", menu, "Race");
			info.shopBtn = Button(root, "Shop", menu, "Shop");
			info.backBtn = Button(root, "Back", menu, "Back");
			info.mainMenuBtn = Button(root, "Main Menu", menu, "MainMenu");
			info.leftButton = Button(root, "Left Arrow", select, "ChangeCarLeft");
			info.rightButton = Button(root, "Right Arrow", select, "ChangeCarRight");

			select.carPosition = carPosition;
			select.carInfoPanel = info;
			select.menuControl = menu;
			select.cars = new List<string>();
			select.leftButton = info.leftButton.gameObject;
			select.rightButton = info.rightButton.gameObject;

			menu.carSelectControl = select;
			menu.carInfoPanel = info;
			menu.shopPanel = ShopPanel(root);
			menu.racePanel = RacePanel(root);
			info.shopPanel = menu.shopPanel.gameObject;
			info.racePanel = menu.racePanel.gameObject;
			info.settingsBtn = Button(root, "Settings", SettingsPanel(root), "Show");

			var purchaser = Add<Purchaser>(root, "Coin Packs");
			purchaser.moneyLabel = info.moneyLabel;
			foreach (string coins in coinPacks)
			{
				Button(purchaser.gameObject, "Coins " + coins, purchaser, "BuyConsumable", typeof(Purchaser).GetField("coin_package_" + coins).GetValue(null));
			}
			Button(purchaser.gameObject, "Restore", purchaser, "RestorePurchases");

			Sprite(root, "Logo", "logo_00000").gameObject.AddComponent<LogoAnimator>();
		}

		/// <summary>A stat bar: an Upgrade and a Current bar, stretched on x to the value.</summary>
		static GameObject Stat(GameObject parent, string name)
		{
			var stat = Obj(name, parent);
			Sprite(Obj("Upgrade", stat), "Bar", "bar upgrade");
			Sprite(Obj("Current", stat), "Bar", "bar");
			return stat;
		}

		static ShopPanel ShopPanel(GameObject root)
		{
			var shop = Add<ShopPanel>(root, "Shop Panel");
			shop.paintPurchaseClip = new AudioClip { name = "Paint" };
			shop.upgradePurchaseClip = new AudioClip { name = "Upgrade" };
			shop.carPurchaseClip = new AudioClip { name = "Car" };
			shop.categoryButtonsPanel = Obj("Category Buttons", shop.gameObject);
			shop.categoryPanel = Obj("Category Panels", shop.gameObject);
			Label(shop.categoryPanel, "Name Label");
			Button(shop.categoryPanel, "Buy", shop, "Buy");
			var buttons = new List<GameObject>();
			var panels = new List<GameObject>();
			foreach (string category in items.Select(i => i.category).Distinct())
			{
				var button = Obj(category, shop.categoryButtonsPanel);
				Button(button, "Button", text: category);
				Label(Obj("Unlock", button), "Label");
				buttons.Add(button);

				var panel = Obj(category, shop.categoryPanel);
				panel.SetActive(false);
				var list = Obj("Items", panel);
				foreach (var entry in items.Where(i => i.category == category))
				{
					var go = Obj(entry.item, list);
					go.AddComponent<UISprite>().spriteName = "item";
					var item = go.AddComponent<ShopItem>();
					go.AddComponent<UIToggle>().onChange.Add(new EventDelegate(item, "OnValueChange"));
					item.price = entry.price;
					item.improvements = new[] { new ShopItem.Improvement { improvement = entry.improvement, amount = entry.amount, color = entry.color } };
					Label(go, "Name Label", entry.item);
					Label(go, "Price Label");
					item.purchased = Sprite(go, "Purchased", "tick").gameObject;
				}
				panels.Add(panel);
			}
			shop.buttons = buttons.ToArray();
			shop.panels = panels.ToArray();
			return shop;
		}

		static RacePanel RacePanel(GameObject root)
		{
			var race = Add<RacePanel>(root, "Race Panel");
			race.trackButtonsPanel = Obj("Track Buttons", race.gameObject);
			Add<UIScrollView>(race.trackButtonsPanel, "Tracks");
			race.trackButtonPrefab = Resources.Load("Prefabs/Track Button") as GameObject;
			var panel = race.trackPanel = Obj("Track Panel", race.gameObject);
			foreach (string label in new[] { "Name Label", "Cash Label", "Best Time Label" }) Label(panel, label);
			Sprite(panel, "Image");
			foreach (string medal in new[] { "Bronze", "Silver", "Gold" })
			{
				var row = Obj(medal, panel);
				Label(row, "Time Label");
				Label(row, "Cash Label");
				Checkbox(row, "Checkbox");
			}
			Button(panel, "Race", race, "Race");
			return race;
		}

		static SettingsPanel SettingsPanel(GameObject root)
		{
			var panel = Add<UIPanel>(root, "Settings Panel");
			panel.alpha = 0f;
			var settings = panel.gameObject.AddComponent<SettingsPanel>();
			settings.volumeSlider = Add<UISlider>(panel.gameObject, "Volume");
			settings.volumeSlider.onChange.Add(new EventDelegate(settings, "VolumeSliderChange"));
			Button(panel.gameObject, "Hide", settings, "Hide");
			Button(panel.gameObject, "Gain Money", settings, "GainMoney");
			Button(panel.gameObject, "Reset", settings, "Reset");
			Button(panel.gameObject, "Privacy Policy", settings, "PrivacyPolicy");
			return settings;
		}
	}
}
