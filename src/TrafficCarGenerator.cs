/*
 * Spawns traffic cars at this object's position: one at start, then more after random waits while
 * continious is set. Each car gets CarControl, optionally reversed waypoints, NpcControl, a random
 * body color and speed. Each car is destroyed 120 s after it spawns.
 */
using UnityEngine;
using System.Collections;

public class TrafficCarGenerator : MonoBehaviour {
	public GameObject[] trafficCarPrefabs;

	public float minSpawnTime;
	public float maxSpawnTime;

	public bool continious;
	public bool backward;

	Color[] colors = new Color[]{
		new Color(0.3f, 0.1f, 0.1f),
		new Color(0.1f, 0.3f, 0.1f),
		new Color(0.1f, 0.1f, 0.3f),
		Color.black,
		Color.white,
		Color.grey
	};

	
	void Start() {
		StartCoroutine(SpawnCarCoroutine());
	}
	
	IEnumerator SpawnCarCoroutine() {
		SpawnCar();

		// The flag is checked only after each spawn, so clearing it during a wait still allows one
		// more car.
		while(continious) {
			yield return new WaitForSeconds(Random.Range(minSpawnTime, maxSpawnTime));
			
			SpawnCar();
		}

		yield return 0;
	}


	void SpawnCar() {
		// The int overload excludes the upper bound, so the index stays within the array.
		GameObject newCar = Instantiate(trafficCarPrefabs[Random.Range(0, trafficCarPrefabs.Length)]);

		foreach(Transform tran in newCar.transform) {
			tran.localScale = new Vector3(1.9f, 1.9f, 1.9f);
		}

		newCar.AddComponent<CarControl>();

		if(backward) {
			newCar.GetComponent<CarControl>().ReverseWaypoints();
		}

		newCar.GetComponent<Rigidbody>().useGravity = false;
		newCar.GetComponent<Rigidbody>().isKinematic = true;

		// Set before NpcControl is added and overwritten with 2.5 to 2.8 at the end.
		newCar.GetComponent<Car>().topSpeed = 4;
		newCar.name = "Traffic Car";

		//any changes go before adding ai

		newCar.AddComponent<NpcControl>();
		
		// Parenting lets local values place the car 0.5 above this object with its rotation;
		// unparenting keeps that world pose.
		newCar.transform.parent = transform;
		newCar.transform.localPosition = new Vector3(0, 0.5f, 0);
		newCar.transform.localRotation = Quaternion.identity;
		newCar.transform.parent = null;

		foreach(Transform tran in newCar.transform.FindChild("Car")) {
			if(tran.name.Contains("Body")) {
				tran.GetComponent<MeshRenderer>().material.color = colors[Random.Range(0, colors.Length)];
			}
		}

		newCar.GetComponent<Car>().topSpeed = Random.Range(2.5f, 2.8f);

		Destroy(newCar, 120);
	}
}
