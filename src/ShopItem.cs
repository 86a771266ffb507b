/*
 * Shows a shop entry's price. When its toggle turns on, it previews the item's improvements on the
 * selected car through CarInfoPanel, or swaps the displayed car for a car item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShopItem : MonoBehaviour {
	/// <summary>
	/// One effect of the item: the improvement string picks the kind, amount is the stat bonus, and
	/// color is used only for Color.
	/// </summary>
	[System.Serializable]
	public class Improvement {
		public string improvement;
		public float amount;
		public Color color;
	}
	public Improvement[] improvements;
	public int price;
	public GameObject purchased;

	// Use this for initialization
	void Start () {
		transform.FindChild("Price Label").GetComponent<UILabel>().text = "$" + price;
	}

	public void OnValueChange () {
		// Only the toggle turning on does anything. The stat display is reset to the car's base
		// values before each preview, so bonuses from other items do not stack.
		if (GetComponent<UIToggle>().value) {
			// Stat upgrades
			Car car = CarSelectControl.Get().GetSelectedCar();

			if(car == null) {
				return;
			}

			// Preview the improvement only if the car doesn't have it yet
			if(!Constants.HasImprovement(car, transform.FindChild("Name Label").GetComponent<UILabel>().text)) {
				// Reset improvements on the car
				CarInfoPanel.Get().SetAccel(car.acceleration, 0);
				CarInfoPanel.Get().SetTopSpeed(car.topSpeed, 0);
				CarInfoPanel.Get().SetHandling(car.handling, 0);

				foreach(Improvement improvementStat in improvements) {
					if(improvementStat.improvement == "Handling") {
						CarInfoPanel.Get().SetHandling(car.handling, improvementStat.amount);	
					} else if(improvementStat.improvement == "Acceleration") { 
						CarInfoPanel.Get().SetAccel(car.acceleration, improvementStat.amount);
					} else if(improvementStat.improvement == "Color") {
						car.GetComponent<Car>().SetColor(improvementStat.color);
					// Custom car
					} else if(improvementStat.improvement == "Car") {
						StartCoroutine(ShopCarsCoroutine (transform.FindChild("Name Label").GetComponent<UILabel>().text));
					} else {
						// Any improvement string not matched above is treated as top speed.
						CarInfoPanel.Get().SetTopSpeed(car.topSpeed, improvementStat.amount);
					}
				}
			} else {
				// Reset improvements on the car
				CarInfoPanel.Get().SetAccel(car.acceleration, 0);
				CarInfoPanel.Get().SetTopSpeed(car.topSpeed, 0);
				CarInfoPanel.Get().SetHandling(car.handling, 0);
			}
		}
	}

	private IEnumerator ShopCarsCoroutine (string carName) {
		CarSelectControl.Get().RemoveCars();
		// One frame passes between removing the old cars and loading the new list.
		yield return 0;
		CarSelectControl.Get().cars = new List<string> { carName };
		CarSelectControl.Get().LoadCars();
	}
}
