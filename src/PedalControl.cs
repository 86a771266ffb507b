/*
 * Maps presses on the objects named Pedal, Right and Left to PlayerControl's static input flags.
 */
using UnityEngine;

public class PedalControl : MonoBehaviour {

	void OnPress (bool pressed) {
		if (gameObject.name == "Pedal") {
			PlayerControl.PEDAL_PRESSED = pressed;
		}

		if (gameObject.name == "Right") {
			PlayerControl.RIGHT_PRESSED = pressed;
		}

		if (gameObject.name == "Left") {
			PlayerControl.LEFT_PRESSED = pressed;
		}

	}
}
