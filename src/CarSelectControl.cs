/*
 * Runs the garage car picker. It turns a list of "name,id" entries into car objects under
 * carPosition and shows one at a time. No field holds the selection: it is whichever child is
 * active, found by path from the name before the comma. Awake loads the quick-race cars unless the
 * career-race flag is 1. Start either clears that flag and hands off to the career menu, or shows
 * the info panel after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarSelectControl : MonoBehaviour {
	
	public GameObject carPosition;
	public CarInfoPanel carInfoPanel;
	public MenuControl menuControl;

	public List<string> cars;
	public GameObject rightButton;
	public GameObject leftButton;


	/// <summary>
	/// Looks the object up by name on every call, so a scene without an object named
	/// "CarSelectControl" fails here.
	/// </summary>
	public static CarSelectControl Get()
	{
		return GameObject.Find("CarSelectControl").GetComponent<CarSelectControl>();
	}
	void Awake ()
	{
		// Awake runs before Start, so the cars exist before the delayed coroutine reads them. When
		// the flag is 1, nothing is loaded and cars keeps its assigned value.
		if(PlayerPrefs.GetInt(Constants.COMPLETE_CAREER_RACE) != 1)
		{
			cars = Constants.QUICK_RACE_CARS;
			LoadCars();
		}
	}
	void Start ()
	{
		if(PlayerPrefs.GetInt(Constants.COMPLETE_CAREER_RACE) == 1)
		{
			// The flag is cleared first, so the next load of this scene takes the quick-race path.
			PlayerPrefs.SetInt(Constants.COMPLETE_CAREER_RACE, 0);
			menuControl.CareerFromRace();
		}
		else
		{
			StartCoroutine(ShowCarInfoPanelCoroutine());
		}
	}

	private IEnumerator ShowCarInfoPanelCoroutine()
	{
		yield return new WaitForSeconds(1f);
		SetSelectedCar();
		carInfoPanel.SetPanelIn("main", true);
	}
	public void RemoveCars()
	{
		// Children are collected first so the transform is not changed while it is being
		// enumerated.
		List<GameObject> removeQueue = new List<GameObject>();
		foreach(Transform child in carPosition.transform)
		{
			removeQueue.Add(child.gameObject);
		}
		removeQueue.ForEach(child => {
			Destroy(child);
		});
	}
	public void LoadCars()
	{
		foreach(string car in cars)
		{
			// Each entry is "name,id". For "Boxer,<guid>", prefab "Prefabs/Boxer" is loaded and its
			// stats use keys starting with the guid.
			string carName = car.Split(',')[0];
			string carId = (car.Split(',').Length > 1 ? car.Split(',')[1] : string.Empty);
			GameObject temporaryCarObj = Instantiate(Resources.Load("Prefabs/" + carName) as GameObject);
			temporaryCarObj.name = carName;
			temporaryCarObj.transform.parent = carPosition.transform;
			temporaryCarObj.transform.localPosition = Vector3.zero;
			temporaryCarObj.transform.localRotation = Quaternion.identity;
			temporaryCarObj.SetActive(false);
			temporaryCarObj.GetComponent<Car>().id = carId;

			// A car with no id keeps its prefab's stats. A missing key reads as 0.
			if(carId != string.Empty)
			{
				temporaryCarObj.GetComponent<Car>().handling = PlayerPrefs.GetFloat(carId + Constants.CAR_HANDLING);
				temporaryCarObj.GetComponent<Car>().acceleration = PlayerPrefs.GetFloat(carId + Constants.CAR_ACCEL);
				temporaryCarObj.GetComponent<Car>().topSpeed = PlayerPrefs.GetFloat(carId + Constants.CAR_TOP_SPEED);
				temporaryCarObj.GetComponent<Car>().SetColor(new Color(PlayerPrefs.GetFloat(carId + Constants.CAR_COLOR_R), PlayerPrefs.GetFloat(carId + Constants.CAR_COLOR_G), PlayerPrefs.GetFloat(carId + Constants.CAR_COLOR_B)));

			}
		}
		// Only the first entry starts active, which makes it the initial selection. The arrows are
		// hidden unless there are at least two cars.
		if(cars.Count > 0)
			GameObject.Find("Garage/Turn Platform/Car Position/" + cars[0].Split(',')[0]).SetActive(true);
		rightButton.SetActive(cars.Count > 1);
		leftButton.SetActive(cars.Count > 1);
		SetSelectedCar();
	}
	public void SetSelectedCar()
	{
		// If more than one car were active, the panel would end up showing the last one in list
		// order.
		foreach(string car in cars)
		{
			if(GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).activeSelf)
			{
				carInfoPanel.SetCar(GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).GetComponent<Car>());
			}
		}
	}
	public void SetSelectedCar(string carName)
	{
		foreach(string car in cars)
		{
			GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).SetActive(false);
			// This matches the name, not the id after the comma.
			if(car.Split(',')[0] == carName)
			{
				GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).SetActive(true);
				carInfoPanel.SetCar(GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).GetComponent<Car>());
			}
		}
	}
	public Car GetSelectedCar()
	{
		foreach(string car in cars)
		{
			if(GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).activeSelf)
			{
				return GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).GetComponent<Car>();
			}
		}
		// Null means no listed car is active.
		return null;
	}
	public void ChangeCarRight()
	{
		int i = -1;
		foreach(string car in cars)
		{
			if(GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).activeSelf)
				i = cars.IndexOf(car);
			GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).SetActive(false);
		}
		// This wraps around. With 3 cars and index 2 active, i becomes 0. With none active, i
		// stays -1 and also becomes 0.
		if(i < cars.Count - 1 && i >= 0)
		{
			i ++;
		}
		else
			i = 0;
		if(cars.Count > 0)
		{
			GameObject.Find("Garage/Turn Platform/Car Position/" + cars[i].Split(',')[0]).SetActive(true);
			this.SetSelectedCar();
		}
	}
	public void ChangeCarLeft()
	{
		int i = -1;
		foreach(string car in cars)
		{
			if(GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).activeSelf)
				i = cars.IndexOf(car);
			GameObject.Find("Garage/Turn Platform/Car Position/" + car.Split(',')[0]).SetActive(false);
		}
		// This mirrors ChangeCarRight. With 3 cars and index 0 active, i becomes 2. With none
		// active, -1 also becomes 2.
		if(i <= cars.Count - 1 && i > 0)
		{
			i --;
		}
		else
			i = cars.Count - 1;
		if(cars.Count > 0)
		{
			GameObject.Find("Garage/Turn Platform/Car Position/" + cars[i].Split(',')[0]).SetActive(true);
			this.SetSelectedCar();
		}
	}



}
