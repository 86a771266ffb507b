/*
 * Drives the garage scene through Play's commands (wait, click, slide) and checks the labels,
 * buttons, stat bars and saved PlayerPrefs values that follow. Each test starts from Fresh, or
 * from Career, which is Fresh plus the first career car picked, so saved data from one test never
 * reaches the next. Play turns off parallel runs, since every test shares the static PlayerPrefs
 * and the loaded scene. Several tests write PlayerPrefs directly, such as a balance, to reach a
 * state without playing for it. The last three tests call Constants and Purchaser directly instead
 * of going through the buttons.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

public class GarageTests
{
	const string Info = "UI Root/Car Info Panel/";
	const string Tracks = "UI Root/Race Panel/Track Buttons/Tracks/";
	const string Shop = "UI Root/Shop Panel/";

	/// <summary>
	/// A stat bar's value is the x scale of its Bar object under Car Info Panel, so the tests
	/// compare it with stat values such as 6 or 7 to three decimal places.
	/// </summary>
	static float Bar(string stat, string bar) { return GameObject.Find(Info + stat + "/" + bar + "/Bar").transform.localScale.x; }

	[Fact]
	public void StartShowsTheQuickRaceCarItsStatsTheMainButtonsAndMoney()
	{
		Fresh();
		// The logo sprite is read before and after 1.5 seconds, so the test only needs it to have
		// changed, not to show any given frame.
		string logo = Get<UISprite>("UI Root/Logo").spriteName;
		Do("wait 1.5");
		Assert.NotEqual(logo, Get<UISprite>("UI Root/Logo").spriteName);
		Assert.Equal("Aversa", Text(Info + "Name Label"));
		Assert.True(GameObject.Find("Garage/Turn Platform/Car Position/Aversa").activeSelf);
		// With no career started, the garage shows the quick-race car Aversa: its Current
		// acceleration bar at 6 and its Top Speed Upgrade bar at 7.
		Assert.Equal(6f, Bar("Acceleration", "Current"), 3);
		Assert.Equal(7f, Bar("Top Speed", "Upgrade"), 3);
		Assert.True(Enabled("UI Root/Quick Race") && Enabled("UI Root/Career") && Enabled("UI Root/Settings"));
		Assert.False(Enabled("UI Root/Race"));
		Assert.Equal("$0", Text("UI Root/Money Label"));
	}

	[Fact]
	public void QuickRaceLoadsDockAndEveryEighthTransitionPaysForTheAd()
	{
		Fresh();
		Do("wait 1.5", "click UI Root/Quick Race", "wait 1");
		Assert.Equal("Dock", Application.loadedLevelName);
		// A quick race saves "_" as the selected car, not a career car id, and the track id in
		// capitals (DOCK), while the scene loaded is named Dock.
		Assert.Equal("_", PlayerPrefs.GetString(Constants.SELECTED_CAR_FOR_RACE));
		Assert.Equal("DOCK", PlayerPrefs.GetString(Constants.SELECTED_TRACK_ID));
		Assert.Equal(0, Money);

		Fresh();
		// Fresh sets ADD_COUNT back to 0, so setting 7 makes this the eighth transition; only then
		// does the test expect 5000 added to the balance, and the level still loads.
		Constants.ADD_COUNT = 7;
		Do("wait 1.5", "click UI Root/Quick Race", "wait 1");
		Assert.Equal(5000, Money);
		Assert.Equal("Dock", Application.loadedLevelName);
	}

	[Fact]
	public void FirstCareerPicksAStartCarAndLaterVisitsLoadIt()
	{
		Fresh();
		// On the first Career visit the start-car choice opens on Boxer; Right Arrow goes to Dart
		// and, from Dart, back to Boxer, so the choice wraps round.
		Do("wait 1.5", "click UI Root/Career", "wait 1.5");
		Assert.Equal("Boxer", Text(Info + "Name Label"));
		Do("click UI Root/Right Arrow");
		Assert.Equal("Dart", Text(Info + "Name Label"));
		Do("click UI Root/Right Arrow");
		Assert.Equal("Boxer", Text(Info + "Name Label"));
		Do("click UI Root/Left Arrow", "click UI Root/Select Car", "wait 1.5");

		// With one car owned, PLAYER_CAR_IDS holds a single id, which must parse as a Guid; every
		// key of that car is this id plus a suffix such as CAR_NAME.
		string id = PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS);
		Assert.True(Guid.TryParse(id, out _));
		Assert.Equal("Dart", PlayerPrefs.GetString(id + Constants.CAR_NAME));
		Assert.Equal(7f, PlayerPrefs.GetFloat(id + Constants.CAR_ACCEL));
		Assert.Equal(0.55f, PlayerPrefs.GetFloat(id + Constants.CAR_COLOR_G));
		Assert.Equal(2500, Money);
		Assert.Equal(0, PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES));
		Assert.True(Enabled("UI Root/Race") && Enabled("UI Root/Shop") && Enabled("UI Root/Main Menu"));
		Assert.False(Enabled("UI Root/Select Car"));

		// On a later Career visit the saved car is loaded straight away, with the same id, and no
		// start-car choice is offered.
		Do("click UI Root/Main Menu", "wait 1.5", "click UI Root/Career", "wait 1.5");
		Assert.Equal("Dart", Text(Info + "Name Label"));
		Assert.Equal(id, CarSelectControl.Get().GetSelectedCar().id);
	}

	[Fact]
	public void TracksListBuyOpenRaceAndBack()
	{
		string id = Career();
		// Written before the list opens, so the Bridge entry shows this time and its medal
		// sprites: Silver white for 00:15.0, Gold in the UNACHIEVED colour.
		PlayerPrefs.SetString("BRIDGE" + Constants.BEST_TIME, "00:15.0");
		Do("click UI Root/Race", "wait 1");
		Assert.Equal(9, GameObject.Find(Tracks.TrimEnd('/')).transform.childCount);
		Assert.Equal("Best Time: 00:15.0", Text(Tracks + "Bridge/Button/Time Label"));
		Assert.Equal(Color.white, Get<UISprite>(Tracks + "Bridge/Button/Silver").color);
		Assert.Equal(Constants.UNACHIEVED, Get<UISprite>(Tracks + "Bridge/Button/Gold").color);
		Assert.Equal("$7500", Text(Tracks + "Desert/Unlock/Label"));

		// Desert costs 7500 against a balance of 2500, so the click only turns its price label red
		// and takes nothing.
		Do("click " + Tracks + "Desert/Button");
		Assert.Equal(Color.red, Get<UILabel>(Tracks + "Desert/Unlock/Label").color);
		Assert.Equal(2500, Money);

		// Industrial costs the whole 2500, leaving 0; its name goes into UNLOCKED_TRACKS, its
		// Unlock cover hides and the track panel opens on it.
		Do("click " + Tracks + "Industrial/Button", "wait 0.5");
		Assert.Equal(0, Money);
		Assert.Equal("Industrial", PlayerPrefs.GetString(Constants.UNLOCKED_TRACKS));
		Assert.False(GameObject.Find(Tracks + "Industrial/Unlock").activeSelf);
		Assert.Equal("Industrial", Text("UI Root/Race Panel/Track Panel/Name Label"));
		Assert.Equal("$1250", Text("UI Root/Race Panel/Track Panel/Silver/Cash Label"));

		// The first Back closes the track panel and leaves the track buttons out; the second goes
		// back to the garage buttons, with Race enabled again.
		Do("click UI Root/Back", "wait 0.5");
		Assert.True(Get<RacePanel>("UI Root/Race Panel").buttonsOut);
		Assert.True(Enabled("UI Root/Back"));
		Do("click UI Root/Back", "wait 1");
		Assert.True(Enabled("UI Root/Race"));

		Do("click UI Root/Race", "wait 1", "click " + Tracks + "Industrial/Button", "wait 0.5", "click UI Root/Race Panel/Track Panel/Race", "wait 1");
		Assert.Equal("Industrial", Application.loadedLevelName);
		Assert.Equal(id, PlayerPrefs.GetString(Constants.SELECTED_CAR_FOR_RACE));
		Assert.Equal("INDUSTRIAL", PlayerPrefs.GetString(Constants.SELECTED_TRACK_ID));
	}

	[Fact]
	public void ShopPreviewsBuysAndFlashesWhenShort()
	{
		string id = Career();
		// A balance of 10000 covers Turbo, so the first Buy goes through; opening Performance
		// selects Turbo and previews acceleration 6 against Boxer's current 5.
		PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 10000);
		Do("click UI Root/Shop", "wait 1", "click " + Shop + "Category Buttons/Performance/Button", "wait 1");
		Assert.True(Get<UIToggle>(Shop + "Category Panels/Performance/Items/Turbo").value);
		Assert.Equal(6f, Bar("Acceleration", "Upgrade"), 3);
		Assert.Equal(5f, Bar("Acceleration", "Current"), 3);

		// Buying takes 3000 (10000 to 7000), saves the new acceleration on the car's id, shows
		// Purchased and clears the toggle.
		Do("click " + Shop + "Category Panels/Buy");
		Assert.Equal(7000, Money);
		Assert.Equal(6f, PlayerPrefs.GetFloat(id + Constants.CAR_ACCEL));
		Assert.True(GameObject.Find(Shop + "Category Panels/Performance/Items/Turbo/Purchased").activeSelf);
		Assert.False(Get<UIToggle>(Shop + "Category Panels/Performance/Items/Turbo").value);

		// At balance 0, Buy on Engine Tune only turns its price red; the saved top speed stays at
		// 6.
		PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 0);
		Do("click " + Shop + "Category Panels/Performance/Items/Engine Tune", "click " + Shop + "Category Panels/Buy");
		Assert.Equal(Color.red, Get<UILabel>(Shop + "Category Panels/Performance/Items/Engine Tune/Price Label").color);
		Assert.Equal(6f, PlayerPrefs.GetFloat(id + Constants.CAR_TOP_SPEED));

		PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 100000);
		// The Paint item that is selected when the panel opens is bought without another click;
		// the saved red channel becomes 1 and the garage car's body turns red.
		Do("click UI Root/Back", "wait 1", "click " + Shop + "Category Buttons/Paint/Button", "wait 1", "click " + Shop + "Category Panels/Buy");
		Assert.Equal(1f, PlayerPrefs.GetFloat(id + Constants.CAR_COLOR_R));
		Assert.Equal(Color.red, GameObject.Find("Garage/Turn Platform/Car Position/Boxer/Car/Body").GetComponent<MeshRenderer>().material.color);

		Do("click UI Root/Back", "wait 1", "click " + Shop + "Category Buttons/Cars/Button", "wait 1", "click " + Shop + "Category Panels/Buy");
		// Car ids are joined with commas, so a bought car makes two entries, and the second one
		// holds Aversa's name.
		string[] ids = PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS).Split(',');
		Assert.Equal(2, ids.Length);
		Assert.Equal("Aversa", PlayerPrefs.GetString(ids[1] + Constants.CAR_NAME));
		Assert.True(GameObject.Find(Shop + "Category Panels/Cars/Items/Aversa/Purchased").activeSelf);
	}

	[Fact]
	public void MainMenuAndBackMoveBetweenTheViews()
	{
		Career();
		Do("click UI Root/Shop", "wait 1");
		Assert.True(Enabled("UI Root/Back"));
		Assert.False(Enabled("UI Root/Race"));
		// Back from an opened category returns to the category buttons (buttonsOut); only the
		// second Back returns to the garage view.
		Do("click " + Shop + "Category Buttons/Handling/Button", "wait 1", "click UI Root/Back", "wait 1");
		Assert.True(Get<ShopPanel>("UI Root/Shop Panel").buttonsOut);
		Assert.True(Enabled("UI Root/Back"));
		Do("click UI Root/Back", "wait 1");
		Assert.True(Enabled("UI Root/Race") && Enabled("UI Root/Shop") && Enabled("UI Root/Main Menu"));
		Assert.Equal("Boxer", Text(Info + "Name Label"));
		// Main Menu leaves the career: the quick-race car Aversa is shown again and Race is
		// disabled.
		Do("click UI Root/Main Menu", "wait 1.5");
		Assert.True(Enabled("UI Root/Quick Race") && Enabled("UI Root/Career"));
		Assert.False(Enabled("UI Root/Race"));
		Assert.Equal("Aversa", Text(Info + "Name Label"));
	}

	[Fact]
	public void SettingsShowVolumeMoneyPrivacyAndReset()
	{
		Fresh();
		Do("wait 1.5", "click UI Root/Settings", "wait 0.5");
		// The settings panel is shown and hidden by its alpha, 1 after the click and 0 after Hide.
		Assert.Equal(1f, Get<UIPanel>("UI Root/Settings Panel").alpha);
		// One slider value goes to both the music and the engine source and is saved under VOLUME.
		Do("slide UI Root/Settings Panel/Volume 0.3");
		Assert.Equal(0.3f, AudioController.Get().musicAudioSource.volume);
		Assert.Equal(0.3f, AudioController.Get().engineAudioSource.volume);
		Assert.Equal(0.3f, PlayerPrefs.GetFloat(Constants.VOLUME));
		Do("click UI Root/Settings Panel/Gain Money", "click UI Root/Settings Panel/Privacy Policy");
		Assert.Equal(2000000, Money);
		// Application.OpenURL in the stub only logs the address with an [open url] prefix, which
		// is why the test reads Log.
		Assert.Contains("[open url] http://www.studio.example/privacy-policy.html", Log);
		Do("click UI Root/Settings Panel/Hide", "wait 0.5");
		Assert.Equal(0f, Get<UIPanel>("UI Root/Settings Panel").alpha);

		Do("click UI Root/Settings Panel/Reset", "wait 1");
		// Fresh clears Log before its own load of Garage, so two "[scene Garage]" lines mean Reset
		// loaded the scene once more; the balance key is gone and music volume is back at 0.75.
		Assert.Equal(2, Log.Count(line => line == "[scene Garage]"));
		Assert.False(PlayerPrefs.HasKey(Constants.PLAYER_MONEY));
		Assert.Equal(0.75f, AudioController.Get().musicAudioSource.volume);
	}

	[Fact]
	public void CoinPacksInitialiseAndTheBillingStandInDeclines()
	{
		Fresh();
		Do("wait 0.1");
		// The store controller is kept in Purchaser's private static field, so it is read by
		// reflection; eight products mean every coin pack was added to the builder.
		var controller = (IStoreController)typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Equal(8, controller.products.all.Length);
		// The billing stub declines each purchase, so the log shows OnPurchaseFailed ending in
		// PaymentDeclined, Restore logs that it is not supported, and the balance stays 0.
		Do("click UI Root/Coin Packs/Coins 400000", "click UI Root/Coin Packs/Restore");
		Assert.Contains(Log, line => line.StartsWith("OnPurchaseFailed") && line.EndsWith("PaymentDeclined"));
		Assert.Contains(Log, line => line.StartsWith("RestorePurchases FAIL. Not supported"));
		Assert.Equal(0, Money);
	}

	[Fact]
	public void ProcessPurchaseAddsThePacksCoinsOnly()
	{
		Fresh();
		var purchaser = Get<Purchaser>("UI Root/Coin Packs");
		// ProcessPurchase is called directly with a product built from the pack id: it returns
		// Complete, adds 150000 and updates the money label; an unknown id adds nothing.
		var result = purchaser.ProcessPurchase(new PurchaseEventArgs(new Product(Purchaser.coin_package_150000, ProductType.Consumable)));
		Assert.Equal(PurchaseProcessingResult.Complete, result);
		Assert.Equal(150000, Money);
		Assert.Equal("$150000", Text("UI Root/Money Label"));
		purchaser.ProcessPurchase(new PurchaseEventArgs(new Product("other", ProductType.Consumable)));
		Assert.Equal(150000, Money);
	}

	[Fact]
	public void CompareTimesOrdersByMinutesSecondsThenTenths()
	{
		// compareTimes is true when the first time is no later than the second, ties included
		// (11.9 against 11.9); an unset time "--:--.-" is never the better one.
		Assert.False(Constants.compareTimes("--:--.-", "00:10.0"));
		Assert.True(Constants.compareTimes("59:59.9", "--:--.-"));
		Assert.True(Constants.compareTimes("00:59.9", "01:00.0"));
		Assert.False(Constants.compareTimes("00:12.0", "00:11.9"));
		Assert.True(Constants.compareTimes("00:11.8", "00:11.9"));
		Assert.True(Constants.compareTimes("00:11.9", "00:11.9"));
		// Fields are compared as numbers, so "8.7" with one seconds digit is still later than
		// 08.5.
		Assert.True(Constants.compareTimes("00:08.5", "00:8.7"));
	}

	[Fact]
	public void ImprovementIsPurchasedWhenAnOwnedCarOrTheCarsListHasIt()
	{
		Fresh();
		// Resources.Load gives back the one stored prefab instance, so the id set here is set back
		// to empty at the end, before other tests load Boxer.
		var car = ((GameObject)Resources.Load("Prefabs/Boxer")).GetComponent<Car>();
		car.id = "car";
		PlayerPrefs.SetString(Constants.PLAYER_CAR_IDS, "a,b");
		PlayerPrefs.SetString("b" + Constants.CAR_NAME, "Anzio");
		PlayerPrefs.SetString("car" + Constants.CAR_IMPROVEMENT_LIST, ",Turbo,Red Paint");
		// Anzio counts as purchased because owned car b is named Anzio; Red Paint is found in the
		// car's own list, which starts with a comma; Engine Tune is in neither.
		Assert.True(Constants.IsImprovementPurchased("Anzio", car));
		Assert.True(Constants.IsImprovementPurchased("Red Paint", car));
		Assert.False(Constants.IsImprovementPurchased("Engine Tune", car));
		car.id = string.Empty;
	}
}
