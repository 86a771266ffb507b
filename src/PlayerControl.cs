/*
 * Drives the player's car on each physics step. Keyboard keys or the on-screen flags choose
 * between accelerate, brake or rest and set the steering, then CarControl avoids obstacles, moves
 * and follows the track. Hitting waypoints trims the queue, and when one waypoint remains the race
 * ends and the car brakes to a stop.
 */
using UnityEngine;

[RequireComponent (typeof (CarControl))]
public class PlayerControl : MonoBehaviour {

	/// <summary>
	/// These are static so PedalControl can set them without a reference, and each stays true until
	/// a release passes false.
	/// </summary>
	public static bool PEDAL_PRESSED = false ;
	public static bool RIGHT_PRESSED = false;
	public static bool LEFT_PRESSED = false;
	private bool m_raceOver = false;

	private Camera mainCamera;

	// Use this for initialization
	void Start () {
		mainCamera = Camera.main;
		AudioController.Get ().StartEngineSound (gameObject);
	}

	void FixedUpdate () {
		HandleMovement ();
		gameObject.GetComponent<CarControl>().FrontObastacleAvoidance();
		gameObject.GetComponent<CarControl>().RightObastacleAvoidance();
		gameObject.GetComponent<CarControl>().LeftObastacleAvoidance();
		gameObject.GetComponent<CarControl>().ApplyMovement();
		gameObject.GetComponent<CarControl>().FollowTrack();
		gameObject.GetComponent<CarControl>().RotateWheels();
	}

	private void HandleMovement() {

		// After the finish, every step brakes and cancels sideways movement, and input is ignored.
		if (m_raceOver) {
			gameObject.GetComponent<CarControl>().Brake();
			gameObject.GetComponent<CarControl>().LateralRest();
			return;
		}

		if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey (KeyCode.W) || PEDAL_PRESSED) {
			gameObject.GetComponent<CarControl>().Accelerate();
		}else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey (KeyCode.S)){
			gameObject.GetComponent<CarControl>().Brake();
		}else {
			gameObject.GetComponent<CarControl>().Rest();
		}

		// Steering works while the car moves forward or while accelerate is held, and a stopped
		// car with no accelerate input gets CompleteStop instead.
		if (gameObject.GetComponent<CarControl>().currentSpeed > 0.0f || 
		    (gameObject.GetComponent<CarControl>().currentSpeed <= 0.0f &&
		 (Input.GetKey(KeyCode.UpArrow) || Input.GetKey (KeyCode.W) || PEDAL_PRESSED))) {
			if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey (KeyCode.D) || RIGHT_PRESSED) {
				gameObject.GetComponent<CarControl>().MoveRight();
			}else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey (KeyCode.A) || LEFT_PRESSED) {
				gameObject.GetComponent<CarControl>().MoveLeft();
			}else {
				gameObject.GetComponent<CarControl>().LateralRest();
			}
		}else {
			gameObject.GetComponent<CarControl>().CompleteStop();
		}

	}


	void OnTriggerEnter(Collider other) {
		
		if (other.transform.parent == GameObject.FindWithTag("Track").transform && gameObject.GetComponent<CarControl>().waypoints.Contains(other.transform)) {
			gameObject.GetComponent<CarControl>().hitFirstNearDirectionWaypoint = true;
			// Waypoints before the hit one are dropped, and the hit one stays at the head.
			while (other.transform != gameObject.GetComponent<CarControl>().waypoints.Peek()) {
				gameObject.GetComponent<CarControl>().waypoints.Dequeue();
			}

			// For example, with a queue of A, B, C, hitting C dequeues A and B and leaves a count
			// of one, so the race ends.
			if (gameObject.GetComponent<CarControl>().waypoints.Count == 1) {
				m_raceOver = true;
				GameObject.FindGameObjectWithTag("RaceUI").GetComponent<RaceGUIController>().EndRace();
			}
		}

	}

}
