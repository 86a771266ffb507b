/*
 * Drives the in-race HUD. Start hides the HUD, then two coroutines run side by side: one polls the
 * player car's speed, and one plays a 3-2-1-GO countdown. At GO the countdown calls
 * AddPlayerControl on the Track-tagged object and starts the tenths timer, which runs until
 * EndRace sets m_raceOver. EndRace then fades the HUD out and passes the final time, read back
 * from the label text, to the end panel.
 */
using UnityEngine;
using System.Collections;

public class RaceGUIController : MonoBehaviour {

	public UILabel timeLabel;
	public UILabel tenthsLabel;
	public UILabel countdownLabel;
	public UIPanel endPanel;
	public UIPanel speedometer;
	public UISprite pedal;
	public UISprite left;
	public UISprite right;
	/// <summary>
	/// Set only by EndRace. The timer loop checks it before each wait, so at most one more tick is
	/// shown after the race ends.
	/// </summary>
	private bool m_raceOver;
	public AnimationCurve speedCurve;

	// Use this for initialization
	void Start () {
		// Everything starts invisible, and CountdownCoroutine fades it in after one second.
		endPanel.alpha = 0;
		speedometer.alpha = 0;
		timeLabel.color = new Color(1,1,1,0);
		timeLabel.text = "00:00.";
		tenthsLabel.color = new Color(1,1,1,0);
		tenthsLabel.text = "0";
		countdownLabel.color = new Color(1,1,1,0);
		countdownLabel.text = string.Empty;
		countdownLabel.transform.localScale = Vector3.zero;

		StartCoroutine(CountdownCoroutine());
		StartCoroutine(SpeedometerCoroutine());
	}

	private IEnumerator SpeedometerCoroutine () {
		GameObject playerCar = null;
		UILabel mphLabel = speedometer.transform.FindChild("MPH").GetComponent<UILabel>();

		while (true) {
			// Searches by tag until a car tagged PlayerCar exists. A destroyed car compares equal
			// to null, so the search starts again.
			if (playerCar == null) {
				playerCar = GameObject.FindGameObjectWithTag("PlayerCar");
			} else {
				// Speedometer
				float rawSpeedRatio = playerCar.GetComponent<CarControl>().currentSpeed/3.2f;
				// Speed is scaled so that 3.2 reads as 225. For example, a speed of 1.6 gives 0.5
				// and shows 112, since the cast truncates.
				mphLabel.text = ((int) (rawSpeedRatio * 225)).ToString();
			}

			yield return new WaitForSeconds(.1f);
		}
	}

	private IEnumerator CountdownCoroutine () {
		// Wait one second
		yield return new WaitForSeconds(1);

		// Fade in labels
		TweenAlpha.Begin(timeLabel.gameObject, 1, 1);
		TweenAlpha.Begin(tenthsLabel.gameObject, 1, 1);
		TweenAlpha.Begin(speedometer.gameObject, 1, 1);

		// Each digit grows in over 0.4 s and is held until 0.6 s. It then fades and swells to five
		// times its size over the next 0.4 s, so each digit takes one second.
		for(int c = 3; c > 0; c--) {
			countdownLabel.transform.localScale = Vector3.zero;
			countdownLabel.text = c.ToString();
			TweenAlpha.Begin(countdownLabel.gameObject, .4f, 1);
			TweenScale.Begin(countdownLabel.gameObject, .4f, Vector3.one);
			yield return new WaitForSeconds(.6f);
			TweenAlpha.Begin(countdownLabel.gameObject, .3f, 0);
			TweenScale.Begin(countdownLabel.gameObject, .4f, new Vector3(5,5,5));
			yield return new WaitForSeconds(.4f);
		}
		countdownLabel.transform.localScale = Vector3.zero;
		countdownLabel.text = "GO!";
		TweenAlpha.Begin(countdownLabel.gameObject, .4f, 1);
		TweenScale.Begin(countdownLabel.gameObject, .4f, Vector3.one);
		yield return new WaitForSeconds(.1f);
		// Control and the timer start 0.1 s after GO appears, while the label is still growing in.
		GameObject.FindGameObjectWithTag("Track").GetComponent<Track>().AddPlayerControl();
		StartCoroutine(StartTimerCoroutine());
		yield return new WaitForSeconds(.3f);
		TweenAlpha.Begin(countdownLabel.gameObject, .3f, 0);
		TweenScale.Begin(countdownLabel.gameObject, .4f, new Vector3(5,5,5));
		yield return new WaitForSeconds(.4f);
		yield return 0;
	}
	
	private IEnumerator StartTimerCoroutine () {
		int tenths = 0;
		int secs = 0;
		int mins = 0;

		while(!m_raceOver) {
			// The time is the count of 0.1 s waits, carried into seconds at 10 tenths and into
			// minutes at 60 seconds.
			yield return new WaitForSeconds(.1f);
			tenths++;
			if(tenths > 9) {
				tenths = 0;
				secs++;
			}

			if(secs > 59) {
				secs = 0;
				mins++;
			}

			tenthsLabel.text = tenths.ToString();
			timeLabel.text = mins.ToString ("D2") + ":" + secs.ToString("D2") + ".";
		}
	}

	public void EndRace () {
		m_raceOver = true;
		StartCoroutine(EndRaceCoroutine ());
	}

	private IEnumerator EndRaceCoroutine () {
		yield return new WaitForSeconds(1);
		// Fade out time
		TweenPosition.Begin(timeLabel.gameObject, 2, timeLabel.transform.localPosition + new Vector3(0,200,0));
		TweenPosition.Begin(tenthsLabel.gameObject, 2, tenthsLabel.transform.localPosition + new Vector3(0,200,0));
		TweenAlpha.Begin(timeLabel.gameObject, 1, 0);
		TweenAlpha.Begin(tenthsLabel.gameObject, 1, 0);
		TweenAlpha.Begin(speedometer.gameObject, 1, 0);
		TweenAlpha.Begin(pedal.gameObject, 1, 0);
		TweenAlpha.Begin(left.gameObject, 1, 0);
		TweenAlpha.Begin(right.gameObject, 1, 0);
		
		yield return new WaitForSeconds(.4f);
		TweenAlpha.Begin(endPanel.gameObject, .5f, 1);
		// The label holds text like "01:23." with tenths "4". Minutes come from before the colon
		// (1) and seconds from after it with the dot removed (23). The display string passed is
		// "01:23.4".
		endPanel.GetComponent<RaceEndPanel>().Show(timeLabel.text + tenthsLabel.text, int.Parse(timeLabel.text.Split (new char[]{':'})[0]),
		                                           int.Parse(timeLabel.text.Split (new char[]{':'})[1].Replace(".", string.Empty)),
		                                           int.Parse(tenthsLabel.text));
		yield return 0;
	}
}
