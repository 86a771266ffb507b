/*
 * Fades the settings panel in and out, applies and saves the music and engine volume, adds money,
 * wipes saved data and opens the privacy page.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour {
	public UISlider volumeSlider;

	public bool shown;

	void Start() {
		// Restores the saved volume, or 0.75 on first run, and applies it at once.
		// VolumeSliderChange also saves it back.
		if(PlayerPrefs.HasKey(Constants.VOLUME)) {
			volumeSlider.value = PlayerPrefs.GetFloat(Constants.VOLUME);
		} else {
			volumeSlider.value = .75f;
		}
		VolumeSliderChange ();
	}

	public void Show () {
		TweenAlpha.Begin (gameObject, .3f, 1);
		shown = true;
	}

	public void Hide () {
		TweenAlpha.Begin (gameObject, .3f, 0);
		shown = false;
	}

	public void GainMoney () {
		PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 2000000);
	}

	public void Reset () {
		// Deletes every saved key, money and unlocks included, then reloads the Garage scene.
		PlayerPrefs.DeleteAll();
		Constants.TransitionScene("Garage");
	}

	public void VolumeSliderChange () {
		AudioController.Get ().musicAudioSource.volume = volumeSlider.value;
		AudioController.Get ().engineAudioSource.volume = volumeSlider.value;
		PlayerPrefs.SetFloat(Constants.VOLUME, volumeSlider.value);
	}

	public void PrivacyPolicy () {
		Application.OpenURL("http://www.studio.example/privacy-policy.html");
	}
}
