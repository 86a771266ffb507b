/*
 * Drives the menu scene's flow between the main menu, career car selection, race and shop panels.
 * Each switch that changes cars runs a coroutine that slides carInfoPanel out, removes the
 * displayed cars, waits one second, loads a new car list into carSelectControl and brings a panel
 * mode back in. Player cars come from PlayerPrefs as GUIDs listed in PLAYER_CAR_IDS. Race and Shop
 * record which screen was open, so Back can restore the selected car. Quick race may show a
 * rewarded video before loading the track scene.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;

public class MenuControl : MonoBehaviour
{
	public CarSelectControl carSelectControl;
	public CarInfoPanel carInfoPanel;
	public RacePanel racePanel;
	public ShopPanel shopPanel;
	private string m_selectedPlayerCar = string.Empty;
	private bool m_inShop = false;

	public static MenuControl Get ()
	{
		// Looks up the object by name on every call, so the scene needs a GameObject named
		// "MenuControl" that carries this component.
		return GameObject.Find ("MenuControl").GetComponent<MenuControl> ();
	}
	
	public void QuickRace() {
		PlayerPrefs.SetString(Constants.SELECTED_CAR_FOR_RACE, Constants.QUICK_RACE_CAR_ID);
		
		// In case quick race track changes
		PlayerPrefs.SetString(Constants.SELECTED_TRACK_ID, Constants.QUICK_RACE_TRACK);

		// Every TRANSITIONS_TO_AD-th quick race of the session tries the rewarded video; all
		// others go straight to the track.
		Constants.ADD_COUNT++;
		if (Constants.ADD_COUNT % Constants.TRANSITIONS_TO_AD == 0) { 
			// If no ad is ready, the race starts right away without a reward.
			if (Advertisement.IsReady("rewardedVideo"))
			{
				var options = new ShowOptions { resultCallback = HandleRaceAdResults };
				Advertisement.Show("rewardedVideo", options);
			}
			else {
				Constants.TransitionScene(PlayerPrefs.GetString(Constants.QUICK_RACE_TRACK + Constants.TRACK_NAME));
			}
		}
		else {
			Constants.TransitionScene(PlayerPrefs.GetString(Constants.QUICK_RACE_TRACK + Constants.TRACK_NAME));
		}
	}

	private void HandleRaceAdResults (ShowResult result)
	{
		switch (result) {
			// Only a finished ad adds the 5000 bonus to the saved money.
			case ShowResult.Finished:
				Debug.Log ("The ad was successfully shown.");
				PlayerPrefs.SetInt (Constants.PLAYER_MONEY, PlayerPrefs.GetInt (Constants.PLAYER_MONEY) + 5000);
				break;
			case ShowResult.Skipped:
				Debug.Log ("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				Debug.LogError ("The ad failed to be shown.");
				break;
		}
		
		// The transition runs after every result, so a skipped or failed ad still starts the race.
		Constants.TransitionScene(PlayerPrefs.GetString(Constants.QUICK_RACE_TRACK + Constants.TRACK_NAME));
	}
	
	public void Career() {
		StartCoroutine(CareerCoroutine(false));
	}
	
	public void CareerFromRace() {
		StartCoroutine(CareerCoroutine(true));
	}
	
	private IEnumerator CareerCoroutine(bool fromRace) {
		carInfoPanel.SetPanelOut();
		carSelectControl.RemoveCars();
		yield return new WaitForSeconds(1.0f);
		
		// A stored car-ID list marks a returning player. Without one, the two FIRST_CARS are
		// offered under the "first_career" mode.
		if (PlayerPrefs.HasKey(Constants.PLAYER_CAR_IDS)) {
			LoadPlayerCars();

			// Set selected car from appropriate pref if from race
			if(fromRace) {
				// The saved selection is a GUID, so it is turned into the car's name before
				// SetSelectedCar is called.
				string id = PlayerPrefs.GetString(Constants.SELECTED_CAR_FOR_RACE);
				string carName = PlayerPrefs.GetString(id + Constants.CAR_NAME);
				carSelectControl.SetSelectedCar(carName);
			}

			// The second argument is true only when more than one comma-separated car ID is
			// stored.
			carInfoPanel.SetPanelIn("career", (PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS).Split (',').Length > 1));
		}
		else {
			carSelectControl.cars = Constants.FIRST_CARS;
			carSelectControl.LoadCars();
			
			carInfoPanel.SetPanelIn("first_career", true);
		}
	}
	
	public void SelectStartCar() {
		StartCoroutine (SelectStartCarCoroutine ());
	}
	
	private IEnumerator SelectStartCarCoroutine() {
		string selectedCarName = carSelectControl.GetSelectedCar().name;
		string guid = Guid.NewGuid().ToString();
		// Sets PLAYER_CAR_IDS to the new GUID alone instead of appending to it, and resets money
		// to 2500 and races to 0, which starts a fresh career.
		PlayerPrefs.SetString(Constants.PLAYER_CAR_IDS, guid);
		PlayerPrefs.SetString(guid + Constants.CAR_NAME, selectedCarName);
		PlayerPrefs.SetString(guid + Constants.CAR_IMPROVEMENT_LIST, string.Empty);
		// Copies the chosen car's base stats into that car's GUID-prefixed keys.
		PlayerPrefs.SetFloat(guid + Constants.CAR_ACCEL, carSelectControl.GetSelectedCar().acceleration);
		PlayerPrefs.SetFloat(guid + Constants.CAR_HANDLING, carSelectControl.GetSelectedCar().handling);
		PlayerPrefs.SetFloat(guid + Constants.CAR_TOP_SPEED, carSelectControl.GetSelectedCar().topSpeed);
		PlayerPrefs.SetFloat(guid + Constants.CAR_COLOR_R, 0.55f);
		PlayerPrefs.SetFloat(guid + Constants.CAR_COLOR_G, 0.55f);
		PlayerPrefs.SetFloat(guid + Constants.CAR_COLOR_B, 0.55f);
		PlayerPrefs.SetInt(Constants.PLAYER_NUM_RACES, 0);
		PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 2500);

		carInfoPanel.SetPanelOut();
		carSelectControl.RemoveCars();
		yield return new WaitForSeconds(1.0f);
		
		LoadPlayerCars();
		carInfoPanel.SetPanelIn("career", (PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS).Split (',').Length > 1));
	}
	
	public void LoadPlayerCars() {
		string[] allValues = PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS).Split(',');
		List<string> carValues = new List<string>();
		for (int i = 0; i < allValues.Length; i++) {
			// Each entry pairs name and GUID with a comma, as in "Dart,<guid>", kept in the stored
			// ID order.
			carValues.Add(PlayerPrefs.GetString(allValues[i] + Constants.CAR_NAME) + "," + allValues[i]);
		}
		carSelectControl.cars = carValues;		
		carSelectControl.LoadCars();
	}
	
	public void Race() {
		carInfoPanel.SetPanelIn("race", false);
		// Remembers the car's name so that Back can select it again after the car list is
		// reloaded.
		m_selectedPlayerCar = CarSelectControl.Get().GetSelectedCar().name;
		m_inShop = false;
	}
	
	public void Shop() {
		carInfoPanel.SetPanelIn("shop", false);
		m_inShop = true;
	}
	
	public void Back() {
		// A panel whose x is at most 500 is on screen; with its sub-view open, Back returns to its
		// buttons first.
		if(racePanel.transform.localPosition.x <= 500.0f && !racePanel.buttonsOut) {
			racePanel.TransitionnToButtons();
		}
		else if(shopPanel.transform.localPosition.x <= 500.0f && !shopPanel.buttonsOut) {
			shopPanel.TransitionnToButtons();
		}
		else {
			// Shows the career panel again and reloads the player's cars, because the shop may
			// have changed them.
			carInfoPanel.SetPanelIn("career", (PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS).Split (',').Length > 1));
			StartCoroutine(BackCoroutine());
		}
	}
	
	private IEnumerator BackCoroutine() {
		CarSelectControl.Get().RemoveCars();
		// Each yield moves the next step to the following frame: removal first, then loading, then
		// selection.
		yield return 0;	
		LoadPlayerCars();
		yield return 0;
		if(m_inShop) {
			// Coming from the shop, the car picked in ShopPanel is restored instead of the one
			// saved by Race.
			CarSelectControl.Get().SetSelectedCar(ShopPanel.Get().selectedPlayerCar);
		}
		else {
			CarSelectControl.Get().SetSelectedCar(m_selectedPlayerCar);
		}
	}
	
	public void MainMenu() {
		StartCoroutine(MainMenuCoroutine());
	}
	
	private IEnumerator MainMenuCoroutine() {
		carInfoPanel.SetPanelOut();
		carSelectControl.RemoveCars();
		yield return new WaitForSeconds(1.0f);
		// The main menu shows only the quick-race car list.
		carSelectControl.cars = Constants.QUICK_RACE_CARS;
		carSelectControl.LoadCars();

		carInfoPanel.SetPanelIn("main", true);
	}
}
