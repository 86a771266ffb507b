/*
 * Runs the track-selection menu. Load builds one button per track id from values stored in
 * PlayerPrefs, and each button calls ButtonPressed with its id. ButtonPressed shows the track's
 * detail panel, buys the track if the player can afford it, or flashes the price red. The chosen
 * id is kept in raceToLoadId until Race stores it with the selected car and loads the scene named
 * after the track, sometimes after a rewarded ad. Tracks are unlocked by name in a comma-separated
 * PlayerPrefs string, while the other per-track values are keyed by id plus a suffix.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;

public class RacePanel : MonoBehaviour {
	public GameObject trackButtonsPanel, trackPanel, trackButtonPrefab;
	/// <summary>
	/// True while the button list is on screen and false while the detail panel is. Set by the two
	/// transition methods.
	/// </summary>
	public bool buttonsOut = true;
	/// <summary>
	/// Set by ButtonPressed when a track is opened or bought. Race reads it, so Race must come
	/// after a track has been chosen.
	/// </summary>
	private string raceToLoadId = string.Empty;

	public void Load () {
		trackButtonsPanel.transform.localPosition = Vector3.zero;
		// The detail panel waits 500 units to the right and slides in over the list when a track
		// is chosen.
		trackPanel.transform.localPosition = new Vector3(500, 0, 0);
		int i = 0;
		foreach(string trackId in Constants.TRACK_IDS) {
			GameObject trackButton = NGUITools.AddChild(trackButtonsPanel.transform.FindChild("Tracks").gameObject, trackButtonPrefab);
			trackButton.transform.FindChild("Button").GetComponent<UIDragScrollView>().scrollView = trackButtonsPanel.transform.FindChild("Tracks").GetComponent<UIScrollView>();
			// Buttons stack downward 100 units apart, with the first at the top.
			trackButton.transform.localPosition = new Vector3(0,i * -100, 0);
			string name = PlayerPrefs.GetString(trackId + Constants.TRACK_NAME);
			int unlockAmnt = PlayerPrefs.GetInt (trackId + Constants.UNLOCK_NUM);
			int trackWinnings = PlayerPrefs.GetInt (trackId + Constants.TRACK_WINNINGS);
			string bronzeTime = PlayerPrefs.GetString (trackId + Constants.BRONZE_TIME);
			string silverTime = PlayerPrefs.GetString (trackId + Constants.SILVER_TIME);
			string goldTime = PlayerPrefs.GetString(trackId + Constants.GOLD_TIME);
			// A track never raced has no best-time key and shows the placeholder "--:--.-".
			string bestTime = PlayerPrefs.HasKey(trackId + Constants.BEST_TIME) ? PlayerPrefs.GetString (trackId + Constants.BEST_TIME) : "--:--.-";
			
			string m = string.Empty;
			// Adds one "$" per started 50 of winnings: 120 gives three, and 0 gives an empty
			// string.
			for(int j = 0; j < trackWinnings; j+= 50) {
				m += "$";
			}
			trackButton.transform.FindChild ("Unlock/Label").GetComponent<UILabel>().text = "$" + unlockAmnt;
			// An unlock amount of 0, which is also what GetInt returns for a missing key, means
			// the track needs no purchase. Otherwise the lock shows until the name appears in the
			// unlocked list.
			if(unlockAmnt == 0) {
				trackButton.transform.FindChild("Unlock").gameObject.SetActive(false);
			} else {
				List<string> unlockedTracks = PlayerPrefs.GetString(Constants.UNLOCKED_TRACKS).Split(new char[]{','}).ToList();
				trackButton.transform.FindChild("Unlock").gameObject.SetActive(!unlockedTracks.Contains(name));
			}
			
			// ButtonPressed finds the button again by this name under Tracks, so track names must
			// be distinct.
			trackButton.name = name;
			trackButton.transform.FindChild ("Button/Name Label").GetComponent<UILabel>().text = name;
			trackButton.transform.FindChild ("Button/Difficulty Label").GetComponent<UILabel>().text = string.Empty;
			trackButton.transform.FindChild ("Button/Time Label").GetComponent<UILabel>().text = "Best Time: " + bestTime;
			
			trackButton.transform.FindChild ("Button/Image").GetComponent<UISprite>().spriteName = name;
			// Each medal sprite is drawn white when Constants.compareTimes holds for the best time
			// against that medal's time, and tinted UNACHIEVED otherwise.
			trackButton.transform.FindChild ("Button/Bronze").GetComponent<UISprite>().color = Constants.compareTimes(bestTime, bronzeTime) ? Color.white : Constants.UNACHIEVED;
			trackButton.transform.FindChild ("Button/Silver").GetComponent<UISprite>().color = Constants.compareTimes(bestTime, silverTime) ? Color.white : Constants.UNACHIEVED;
			trackButton.transform.FindChild ("Button/Gold").GetComponent<UISprite>().color = Constants.compareTimes(bestTime, goldTime) ? Color.white : Constants.UNACHIEVED;
			
			// Clearing first keeps a button from holding more than one handler. The track id rides
			// along as the delegate's parameter and arrives in ButtonPressed as obj.
			trackButton.transform.FindChild ("Button").GetComponent<UIButton>().onClick.Clear();
			EventDelegate ed = new EventDelegate(this, "ButtonPressed");
			ed.parameters[0] = new EventDelegate.Parameter(trackId);
			EventDelegate.Add(trackButton.transform.FindChild("Button").GetComponent<UIButton>().onClick, ed);
			i++;
		}
		trackButtonsPanel.transform.FindChild("Tracks").GetComponent<UIScrollView>().ResetPosition();
	}

	public void ButtonPressed (object obj) {
		// The same keys as in Load are read again, so the panel shows current values, including a
		// best time set since the list was built.
		List<string> unlockedTracks = PlayerPrefs.GetString(Constants.UNLOCKED_TRACKS).Split(new char[]{','}).ToList();
		string name = PlayerPrefs.GetString(obj.ToString() + Constants.TRACK_NAME);
		int unlockAmnt = PlayerPrefs.GetInt(obj.ToString () + Constants.UNLOCK_NUM);
		int baseWinnings = PlayerPrefs.GetInt(obj.ToString() + Constants.TRACK_WINNINGS);
		int bronzeWinnings = PlayerPrefs.GetInt (obj.ToString() + Constants.BRONZE_WINNINGS);
		int silverWinnings = PlayerPrefs.GetInt (obj.ToString() + Constants.SILVER_WINNINGS);
		int goldWinnings = PlayerPrefs.GetInt (obj.ToString() + Constants.GOLD_WINNINGS);
		string bronzeTime = PlayerPrefs.GetString (obj.ToString() + Constants.BRONZE_TIME);
		string silverTime = PlayerPrefs.GetString (obj.ToString() + Constants.SILVER_TIME);
		string goldTime = PlayerPrefs.GetString(obj.ToString() + Constants.GOLD_TIME);
		string bestTime = PlayerPrefs.HasKey(obj.ToString() + Constants.BEST_TIME) ? PlayerPrefs.GetString (obj.ToString() + Constants.BEST_TIME) : "--:--.-";
		// Unlocked tracks open at once. The panel checkboxes use the same compareTimes test as the
		// button medals.
		if(unlockedTracks.Contains(name)) {
			trackPanel.transform.FindChild("Name Label").GetComponent<UILabel>().text = name;
			trackPanel.transform.FindChild("Cash Label").GetComponent<UILabel>().text = "$" + baseWinnings;
			trackPanel.transform.FindChild ("Image").GetComponent<UISprite>().spriteName = name;
			trackPanel.transform.FindChild ("Best Time Label").GetComponent<UILabel>().text = bestTime;
			
			trackPanel.transform.FindChild("Bronze/Time Label").GetComponent<UILabel>().text = bronzeTime;	
			trackPanel.transform.FindChild("Bronze/Cash Label").GetComponent<UILabel>().text = "$" + bronzeWinnings;
			trackPanel.transform.FindChild("Bronze/Checkbox").GetComponent<UIToggle>().value = Constants.compareTimes(bestTime, bronzeTime);
			
			trackPanel.transform.FindChild("Silver/Time Label").GetComponent<UILabel>().text = silverTime;
			trackPanel.transform.FindChild("Silver/Cash Label").GetComponent<UILabel>().text = "$" + silverWinnings;
			trackPanel.transform.FindChild("Silver/Checkbox").GetComponent<UIToggle>().value = Constants.compareTimes(bestTime, silverTime);
			
			trackPanel.transform.FindChild("Gold/Time Label").GetComponent<UILabel>().text = goldTime;
			trackPanel.transform.FindChild("Gold/Cash Label").GetComponent<UILabel>().text = "$" + goldWinnings;
			trackPanel.transform.FindChild("Gold/Checkbox").GetComponent<UIToggle>().value = Constants.compareTimes(bestTime, goldTime);
			raceToLoadId = obj.ToString();
			TransitionToTrackPanel ();
		} else {
			int playerMoney = PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
			GameObject button = trackButtonsPanel.transform.FindChild ("Tracks/" + name).gameObject;
			// Buying deducts the price: 800 money and a 500 unlock leaves 300. It then appends the
			// name to the list, without a leading comma when the list is empty, and opens the
			// panel as above.
			if (playerMoney >= unlockAmnt) {
				button.transform.FindChild("Unlock").gameObject.SetActive(false);
				PlayerPrefs.SetInt(Constants.PLAYER_MONEY,playerMoney - unlockAmnt);
				CarInfoPanel.Get().moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
				string tracks = PlayerPrefs.GetString(Constants.UNLOCKED_TRACKS);
				
				if(tracks == string.Empty) {
					tracks = name;
				} else {
					tracks = tracks + "," + name;
				}
				
				PlayerPrefs.SetString(Constants.UNLOCKED_TRACKS, tracks);
				
				trackPanel.transform.FindChild("Name Label").GetComponent<UILabel>().text = name;
				trackPanel.transform.FindChild("Cash Label").GetComponent<UILabel>().text = "$" + baseWinnings;
				trackPanel.transform.FindChild ("Image").GetComponent<UISprite>().spriteName = name;
				trackPanel.transform.FindChild ("Best Time Label").GetComponent<UILabel>().text = bestTime;
				
				trackPanel.transform.FindChild("Bronze/Time Label").GetComponent<UILabel>().text = bronzeTime;	
				trackPanel.transform.FindChild("Bronze/Cash Label").GetComponent<UILabel>().text = "$" + bronzeWinnings;
				trackPanel.transform.FindChild("Silver/Time Label").GetComponent<UILabel>().text = silverTime;
				trackPanel.transform.FindChild("Silver/Cash Label").GetComponent<UILabel>().text = "$" + silverWinnings;
				trackPanel.transform.FindChild("Gold/Time Label").GetComponent<UILabel>().text = goldTime;
				trackPanel.transform.FindChild("Gold/Cash Label").GetComponent<UILabel>().text = "$" + goldWinnings;
				trackPanel.transform.FindChild("Bronze/Checkbox").GetComponent<UIToggle>().value = Constants.compareTimes(bestTime, bronzeTime);
				trackPanel.transform.FindChild("Silver/Checkbox").GetComponent<UIToggle>().value = Constants.compareTimes(bestTime, silverTime);
				trackPanel.transform.FindChild("Gold/Checkbox").GetComponent<UIToggle>().value = Constants.compareTimes(bestTime, goldTime);
				raceToLoadId = obj.ToString();
				button.transform.FindChild("Unlock").gameObject.SetActive(false);
				TransitionToTrackPanel();
			} else {
				// With too little money, the price label flashes red and tweens back over 0.5 s to
				// its earlier colour. The three-argument Color sets alpha to 1.
				Color col = new Color (button.transform.FindChild ("Unlock/Label").GetComponent<UILabel>().color.r,
				                       button.transform.FindChild ("Unlock/Label").GetComponent<UILabel>().color.g,
				                       button.transform.FindChild ("Unlock/Label").GetComponent<UILabel>().color.b);
				button.transform.FindChild ("Unlock/Label").GetComponent<UILabel>().color = Color.red;
				TweenColor.Begin(button.transform.FindChild ("Unlock/Label").gameObject, .5f, col);
			}
		}
	}
	
	public void TransitionnToButtons () {
		TweenPosition.Begin(trackButtonsPanel, .3f, Vector3.zero);
		TweenPosition.Begin(trackPanel, .3f, new Vector3(500,0,0));
		// The old buttons are destroyed and Load rebuilds the list, so locks and medals reflect
		// purchases and new best times.
		foreach(Transform tran in trackButtonsPanel.transform.FindChild ("Tracks")) {
			Destroy(tran.gameObject);
		}
		Load ();
		buttonsOut = true;
	}
	
	public void TransitionToTrackPanel () {
		TweenPosition.Begin(trackButtonsPanel, .3f, new Vector3(500,0,0));
		TweenPosition.Begin(trackPanel, .3f, Vector3.zero);
		buttonsOut = false;

	}

	public void Race() {
		PlayerPrefs.SetString(Constants.SELECTED_CAR_FOR_RACE, CarSelectControl.Get().GetSelectedCar().id);
		PlayerPrefs.SetString(Constants.SELECTED_TRACK_ID, raceToLoadId);
		Constants.ADD_COUNT++;
		// Every TRANSITIONS_TO_AD-th race tries a rewarded video; with a value of 3 that is races
		// 3, 6 and 9. If no video is ready, the scene loads at once.
		if(Constants.ADD_COUNT % Constants.TRANSITIONS_TO_AD == 0) {
			if (Advertisement.IsReady("rewardedVideo"))
			{
				ShowOptions options = new ShowOptions();
				options.resultCallback = HandleRaceAdResults;
				// The scene load then waits for HandleRaceAdResults.
				Advertisement.Show("rewardedVideo", options);
			} else {
				Constants.TransitionScene(PlayerPrefs.GetString (raceToLoadId + Constants.TRACK_NAME));
			}
		} else {
			Constants.TransitionScene(PlayerPrefs.GetString (raceToLoadId + Constants.TRACK_NAME));
		}
	}

	/// <summary>
	/// Passed to Advertisement.Show as the result callback. Only a fully watched ad adds 5000
	/// money, and every outcome then loads the track scene whose name is stored under the chosen
	/// id.
	/// </summary>
	private void HandleRaceAdResults (ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 5000);
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
		Constants.TransitionScene(PlayerPrefs.GetString (raceToLoadId + Constants.TRACK_NAME));
	}
}
