using UnityEngine;

/// <summary>
/// Holds the music and engine sound sources; once started, the engine sound follows the player
/// car's speed.
/// </summary>
public class AudioController : MonoBehaviour {
	public AudioSource musicAudioSource;
	public AudioSource engineAudioSource;

	private CarControl m_carControl;

	public static AudioController Get() {
		return GameObject.Find("AudioController").GetComponent<AudioController>();
	}

	public void StartEngineSound(GameObject car) {
		m_carControl = car.GetComponent<CarControl>();
		engineAudioSource.loop = true;
		engineAudioSource.Play();
	}

	void Update() {
		if (m_carControl != null) {
			// Pitch 1 at rest, rising with speed; 3.2 is the speedometer's full scale.
			engineAudioSource.pitch = 1f + m_carControl.currentSpeed / 3.2f;
		}
	}
}
