/*
 * Shows the race result panel. Show resets the labels and hides everything, then a coroutine fades
 * in the player's time. For career races it also credits prize and medal bonuses to PlayerPrefs
 * and animates the amounts counting into the total. Afterwards the buttons become usable: retry
 * and garage may first play a rewarded ad every few transitions, and the video button plays one
 * for a larger reward.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class RaceEndPanel : MonoBehaviour {

	public UILabel yourTimeLabel;
	public UILabel bronzeLabel;
	public UILabel silverLabel;
	public UILabel goldLabel;
	public UISprite bronzeSprite;
	public UISprite silverSprite;
	public UISprite goldSprite;
	public UIToggle bronzeCheckbox;
	public UIToggle silverCheckbox;
	public UIToggle goldCheckbox;
	public UILabel winningsAmountLabel;
	public UILabel bonusAmountLabel;
	public UILabel totalAmountLabel;

	public UIButton garageBtn;
	public UIButton retryBtn;
	public UIButton videoBtn;

	private bool paused;
	
	private string m_timeString = string.Empty;
	/// <summary>
	/// This is the prefix for every per-track key, so medal times, winnings and best time are read
	/// as the track id plus a suffix.
	/// </summary>
	private string m_trackId = string.Empty;

	/// <summary>
	/// Must run before the coroutine starts, because the coroutine reads m_timeString and
	/// m_trackId, which are set here.
	/// </summary>
	public void Show (string timeString, int mins, int secs, int tenths) {

		m_timeString = timeString;
		m_trackId =  PlayerPrefs.GetString(Constants.SELECTED_TRACK_ID);

		yourTimeLabel.alpha = 0;
		yourTimeLabel.text = timeString;
		bronzeLabel.alpha = 0;
		bronzeLabel.text = PlayerPrefs.GetString(m_trackId + Constants.BRONZE_TIME);
		silverLabel.alpha = 0;
		silverLabel.text = PlayerPrefs.GetString(m_trackId + Constants.SILVER_TIME);
		goldLabel.alpha = 0;
		goldLabel.text = PlayerPrefs.GetString(m_trackId + Constants.GOLD_TIME);
		bronzeSprite.alpha = 0;
		silverSprite.alpha = 0;
		goldSprite.alpha = 0;
		// These objects get zero alpha at once from zero-duration tweens, so the later 0.5 second
		// tweens fade them in from nothing.
		TweenAlpha.Begin(bronzeCheckbox.gameObject, 0f, 0);
		TweenAlpha.Begin(silverCheckbox.gameObject, 0f, 0);
		TweenAlpha.Begin(goldCheckbox.gameObject, 0, 0);
		winningsAmountLabel.alpha = 0;
		winningsAmountLabel.text = "$" + PlayerPrefs.GetInt(m_trackId + Constants.TRACK_WINNINGS);
		bonusAmountLabel.alpha = 0;
		bonusAmountLabel.text = "$0";
		totalAmountLabel.alpha = 0;
		totalAmountLabel.text = "$0";

		// The buttons stay disabled until the end of the coroutine, so nothing can be clicked
		// while rewards are shown.
		garageBtn.enabled = false;
		retryBtn.enabled = false;
		videoBtn.enabled = false;
		TweenAlpha.Begin(garageBtn.gameObject, 0f, 0);
		TweenAlpha.Begin(retryBtn.gameObject, 0f, 0);
		TweenAlpha.Begin(videoBtn.gameObject, 0f, 0);

		StartCoroutine(ShowCoroutine());
	}

	IEnumerator ShowCoroutine() {

		// A quick race uses a dedicated car id and shows only the time plus the retry and garage
		// buttons, with no money or records.
		bool quickRace = PlayerPrefs.GetString(Constants.SELECTED_CAR_FOR_RACE) == 
			Constants.QUICK_RACE_CAR_ID;

		yield return new WaitForSeconds(1.0f);
		TweenAlpha.Begin(yourTimeLabel.gameObject, 0.5f, 1);
		
		if (!quickRace) {
			int winnings = PlayerPrefs.GetInt(m_trackId + Constants.TRACK_WINNINGS);
			int bonus = 0;
			// Each medal whose compareTimes check passes adds its own winnings, and the tiers are
			// checked separately, so the bonus can sum all three.
			if (Constants.compareTimes(m_timeString, 
			                           PlayerPrefs.GetString(m_trackId + Constants.BRONZE_TIME))) {
				bonus += PlayerPrefs.GetInt(m_trackId + Constants.BRONZE_WINNINGS);
			}
			if (Constants.compareTimes(m_timeString, 
			                           PlayerPrefs.GetString(m_trackId + Constants.SILVER_TIME))) {
				bonus += PlayerPrefs.GetInt(m_trackId + Constants.SILVER_WINNINGS);
			}
			if (Constants.compareTimes(m_timeString, 
			                           PlayerPrefs.GetString(m_trackId + Constants.GOLD_TIME))) {
				bonus += PlayerPrefs.GetInt(m_trackId + Constants.GOLD_WINNINGS);
			}
			PlayerPrefs.SetInt(Constants.PLAYER_NUM_RACES, 
			                   PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES) + 1);
			// Money is credited here in a single step, and the counting further down only changes
			// labels.
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 
			                   PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + winnings + bonus);

			PlayerPrefs.SetInt(Constants.COMPLETE_CAREER_RACE, 1);

			// The first finish on a track always becomes the best time, and later finishes replace
			// it only when compareTimes passes.
			if (!PlayerPrefs.HasKey(m_trackId + Constants.BEST_TIME)) {
				PlayerPrefs.SetString(m_trackId + Constants.BEST_TIME, m_timeString);
			}else if (Constants.compareTimes(
				m_timeString, PlayerPrefs.GetString(m_trackId + Constants.BEST_TIME))) {
				PlayerPrefs.SetString(m_trackId + Constants.BEST_TIME, m_timeString);
			}

			yield return new WaitForSeconds(1.0f);

			TweenAlpha.Begin(bronzeLabel.gameObject, 0.5f, 1);
			TweenAlpha.Begin(silverLabel.gameObject, 0.5f, 1);
			TweenAlpha.Begin(goldLabel.gameObject, 0.5f, 1);
			TweenAlpha.Begin(bronzeSprite.gameObject, 0.5f, 1);
			TweenAlpha.Begin(silverSprite.gameObject, 0.5f, 1);
			TweenAlpha.Begin(goldSprite.gameObject, 0.5f, 1);
			TweenAlpha.Begin(bronzeCheckbox.gameObject, 0.5f, 1);
			TweenAlpha.Begin(silverCheckbox.gameObject, 0.5f, 1);
			TweenAlpha.Begin(goldCheckbox.gameObject, 0.5f, 1);
			TweenAlpha.Begin(winningsAmountLabel.gameObject, 0.5f, 1);
			TweenAlpha.Begin(bonusAmountLabel.gameObject, 0.5f, 1);
			TweenAlpha.Begin(totalAmountLabel.gameObject, 0.5f, 1);
			
			yield return new WaitForSeconds(1.3f);

			if (Constants.compareTimes(m_timeString, 
			                           PlayerPrefs.GetString(m_trackId + Constants.BRONZE_TIME))) {
				// Each ticked medal overwrites the bonus label, so the label shows the last passed
				// tier's amount while the bonus variable holds the sum.
				bronzeCheckbox.value = true;
				bonusAmountLabel.text = "$" + PlayerPrefs.GetInt(
					m_trackId + Constants.BRONZE_WINNINGS);
				yield return new WaitForSeconds(0.5f);
			}
			if (Constants.compareTimes(m_timeString, 
			                           PlayerPrefs.GetString(m_trackId + Constants.SILVER_TIME))) {
				silverCheckbox.value = true;
				bonusAmountLabel.text = "$" + PlayerPrefs.GetInt(
					m_trackId + Constants.SILVER_WINNINGS);
				yield return new WaitForSeconds(0.5f);
			}
			if (Constants.compareTimes(m_timeString, 
			                   PlayerPrefs.GetString(m_trackId + Constants.GOLD_TIME))) {
				goldCheckbox.value = true;
				bonusAmountLabel.text = "$" + PlayerPrefs.GetInt(
					m_trackId + Constants.GOLD_WINNINGS); 
				yield return new WaitForSeconds(0.5f);
			}
			int total = 0;
			// Counts the winnings into the total by winnings/60 per frame. For example, 1000 gives
			// a step of 16 over 63 frames and ends at 1008.
			for (int i = winnings; i>0; i -= winnings/60) {
				total += winnings/60;
				totalAmountLabel.text = "$" + total;
				winningsAmountLabel.text = "$" + i;
				yield return 0;
			}
			// Snaps the labels to exact values because integer steps overshoot or fall short, so
			// 1008 is shown as 1000.
			totalAmountLabel.text = "$" + winnings;
			winningsAmountLabel.text = "$0";
			// Here the total carries on from the first loop's running value, not from the snapped
			// label.
			for (int i = bonus; i>0; i -= bonus/60) {
				total += bonus/60;
				totalAmountLabel.text = "$" + total;
				bonusAmountLabel.text = "$" + i;
				yield return 0;
			}
			// The final figures are recomputed from winnings and bonus, which discards any
			// rounding left by both loops.
			total = winnings + bonus;
			totalAmountLabel.text = "$" + total;
			bonusAmountLabel.text = "$0";

		}

		// The rewarded video is offered only after career races.
		if (!quickRace) {
			videoBtn.enabled = true;
			TweenAlpha.Begin(videoBtn.gameObject, 0.5f, 1);
		}

		retryBtn.enabled = true;
		garageBtn.enabled = true;
		TweenAlpha.Begin(garageBtn.gameObject, 0.5f, 1);
		TweenAlpha.Begin(retryBtn.gameObject, 0.5f, 1);

	}

	public void Retry() {
		// Time.timeScale is global and survives scene loads, so it is reset to 1 before leaving a
		// paused panel.
		Time.timeScale = 1;
		paused = false;

		Constants.ADD_COUNT++;
		// Every TRANSITIONS_TO_AD-th retry or garage visit tries a rewarded ad, and both buttons
		// share the counter. If the ad is not ready, the scene reloads at once.
		if (Constants.ADD_COUNT % Constants.TRANSITIONS_TO_AD == 0) {
			if (Advertisement.IsReady("rewardedVideo")) {
				ShowOptions options = new ShowOptions {resultCallback = HandleRetryAdResults};
				Advertisement.Show("rewardedVideo", options);
			} else {
				Constants.TransitionScene(Application.loadedLevelName);
			}
		} else {
			Constants.TransitionScene(Application.loadedLevelName);
		}
	}

	/// <summary>
	/// The ad system calls this when the video closes. Only a finished view pays 5000, and every
	/// outcome then reloads the current scene.
	/// </summary>
	private void HandleRetryAdResults(ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 
			                   PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 5000);
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
		
		Constants.TransitionScene(Application.loadedLevelName);
	}

	public void ToGarage() {
		Time.timeScale = 1;
		paused = false;

		Constants.ADD_COUNT++;
		if (Constants.ADD_COUNT % Constants.TRANSITIONS_TO_AD == 0) {
			if (Advertisement.IsReady("rewardedVideo")) {
				ShowOptions options = new ShowOptions {resultCallback = HandleGarageAdResults};
				Advertisement.Show("rewardedVideo", options);
			} else {
				Constants.TransitionScene("Garage");
			}
		} else {
			Constants.TransitionScene("Garage");
		}

	}
	
	/// <summary>
	/// Works like the retry handler but continues to the Garage scene.
	/// </summary>
	private void HandleGarageAdResults(ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 
			                   PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 5000);
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
		Constants.TransitionScene("Garage");
	}

	/// <summary>
	/// If no ad is ready, nothing happens and the panel stays open.
	/// </summary>
	public void Video() {
		if (Advertisement.IsReady("rewardedVideo")) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}
	
	/// <summary>
	/// A finished video pays 20000, and any outcome then resets the time scale and goes to the
	/// Garage.
	/// </summary>
	private void HandleShowResult(ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, 
			                   PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 20000);
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}

		Time.timeScale = 1;
		paused = false;

		Constants.TransitionScene("Garage");

	}

	/// <summary>
	/// Toggles between frozen and normal time, so calling it twice from normal play returns to
	/// speed 1.
	/// </summary>
	public void Pause() {
		if (paused) {
			Time.timeScale = 1;
			paused = false;
		}else {
			Time.timeScale = 0;
			paused = true;
		}
	}

}
