/*
 * Sets up a race track whose children act as waypoints. Awake makes each child a trigger on layer
 * 8 facing the next child, then spawns the race UI. Start spawns the player's car from PlayerPrefs
 * data for the selected id, places it at the start and points the main camera at it. The car gets
 * CarControl at spawn, but gets PlayerControl only when AddPlayerControl is called.
 */
using UnityEngine;

public class Track : MonoBehaviour {
	public Vector3 startPoint;
	public Vector3 startRot;

	private GameObject m_playerCar;
		
	void Awake() {
		Transform lastChild = null;
		// Children are visited in hierarchy order and each faces the next, so the last one keeps
		// its own rotation.
		foreach(Transform child in transform) {
			//set waypoint layer
			child.gameObject.layer = 8;

			child.gameObject.AddComponent<BoxCollider>();
			child.gameObject.GetComponent<BoxCollider>().isTrigger = true;
			// The trigger is 1 deep along the waypoint's forward axis, which points at the next
			// waypoint.
			child.gameObject.GetComponent<BoxCollider>().size = new Vector3(50, 50, 1);

			if(lastChild != null) {
				lastChild.LookAt(child);
			}

			lastChild = child;
		}

		//spawn race UI
		GameObject raceUI = Instantiate(Resources.Load("Prefabs/Race UI") as GameObject);
		raceUI.name = "Race UI";
	}

	void Start() {
		string id = PlayerPrefs.GetString(Constants.SELECTED_CAR_FOR_RACE);

		// Empty ids and the quick race id fall back to the Anzio prefab with its prefab stats.
		string name = "Anzio";

		if(id != string.Empty && id != Constants.QUICK_RACE_CAR_ID) {
			name = PlayerPrefs.GetString(id + Constants.CAR_NAME);
		}

		//spawn car
		GameObject newCar = Instantiate(Resources.Load("Prefabs/" + name) as GameObject);
		newCar.name = name;
		newCar.tag = "PlayerCar";

		m_playerCar = newCar;
		m_playerCar.transform.localPosition = startPoint;
		m_playerCar.transform.localRotation = Quaternion.Euler(startRot);

		foreach(Transform tran in m_playerCar.transform) {
			tran.localScale = new Vector3(1.9f, 1.9f, 1.9f);
		}

		m_playerCar.GetComponent<Car>().id = id;

		if(id != string.Empty && id != Constants.QUICK_RACE_CAR_ID) {
			m_playerCar.GetComponent<Car>().handling = PlayerPrefs.GetFloat(id + Constants.CAR_HANDLING);
			m_playerCar.GetComponent<Car>().acceleration = PlayerPrefs.GetFloat(id + Constants.CAR_ACCEL);
			m_playerCar.GetComponent<Car>().topSpeed = PlayerPrefs.GetFloat(id + Constants.CAR_TOP_SPEED);
			m_playerCar.GetComponent<Car>().SetColor(new Color(PlayerPrefs.GetFloat(id + Constants.CAR_COLOR_R), PlayerPrefs.GetFloat(id + Constants.CAR_COLOR_G), PlayerPrefs.GetFloat(id + Constants.CAR_COLOR_B)));
		}

		// Kinematic and gravity-free, so scripts move the car rather than physics forces.
		m_playerCar.AddComponent<CarControl>();
		m_playerCar.GetComponent<Rigidbody>().useGravity = false;
		m_playerCar.GetComponent<Rigidbody>().isKinematic = true;

		//move camera
		Camera.main.GetComponent<CameraControl>().target = m_playerCar.transform;
	}

	/// <summary>
	/// Returns null until Start has run.
	/// </summary>
	public GameObject GetPlayerCar() {
		return m_playerCar;
	}

	public void AddPlayerControl() {
		m_playerCar.AddComponent<PlayerControl>();
	}
}
