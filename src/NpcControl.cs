/*
 * Drives a computer-controlled car through its CarControl on each physics step. It always
 * accelerates, avoids obstacles only when near the PlayerCar, then moves and follows the track.
 * Its trigger handler trims the waypoint queue as waypoints are hit.
 */
using UnityEngine;

[RequireComponent(typeof(CarControl))]
public class NpcControl : MonoBehaviour {

	private GameObject playerCar;

	void FixedUpdate () {

		if (playerCar == null) {
			playerCar = GameObject.FindGameObjectWithTag("PlayerCar");
		}

		gameObject.GetComponent<CarControl>().Accelerate();

		// Avoidance and wheel rotation run only within 40 units of the player, so a car 50 units
		// away skips them.
		if (Vector3.Distance(gameObject.transform.localPosition, playerCar.transform.localPosition) < 40.0f) {
			gameObject.GetComponent<CarControl>().FrontObastacleAvoidance();
			gameObject.GetComponent<CarControl>().RightObastacleAvoidance();
			gameObject.GetComponent<CarControl>().LeftObastacleAvoidance();
			gameObject.GetComponent<CarControl>().RotateWheels();
		}

		gameObject.GetComponent<CarControl>().ApplyMovement();

		gameObject.GetComponent<CarControl>().FollowTrack();

	}


	void OnTriggerEnter(Collider other) {

		if (other.transform.parent == GameObject.FindWithTag("Track").transform) {
			// The car's facing is flipped when it drives backwards, and a waypoint pointing within
			// 5 degrees of that facing sets the flag.
			if (Vector3.Angle(other.transform.forward, 
			                  gameObject.GetComponent<CarControl>().backwards ? gameObject.transform.forward * -1.0f : 
			                  gameObject.transform.forward) < 5.0f) {
				gameObject.GetComponent<CarControl>().hitFirstNearDirectionWaypoint = true;
			}
			// A waypoint already passed leaves the queue as it is.
			if (!gameObject.GetComponent<CarControl>().waypoints.Contains(other.transform)) {
				return;
			}
			// Going backwards removes the hit waypoint as well, while going forwards leaves it at
			// the head of the queue.
			if (gameObject.GetComponent<CarControl>().backwards) {
				while (other.transform != gameObject.GetComponent<CarControl>().waypoints.Dequeue()) {

				}
			} else {
				while (other.transform != gameObject.GetComponent<CarControl>().waypoints.Peek()) {
					gameObject.GetComponent<CarControl>().waypoints.Dequeue();
				}
			
			}
		}
	}

}
