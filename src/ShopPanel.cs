/*
 * Runs the shop UI, which has a row of category buttons gated by races completed and a panel of
 * items for each category, bought for the selected car. Load sets up the buttons and wires each to
 * ButtonPressed, which slides in the matching category panel. TransitionnToButtons slides back and
 * reloads the player's cars. Purchases, stats, colors, owned cars and money live in PlayerPrefs,
 * keyed by a car id plus a Constants suffix. selectedPlayerCar carries a car name across the
 * reload so that car is reselected.
 */
using UnityEngine;
using System.Collections;

public class ShopPanel : MonoBehaviour {
	public AudioClip paintPurchaseClip;
	public AudioClip upgradePurchaseClip;
	public AudioClip carPurchaseClip;
	public GameObject categoryButtonsPanel;
	public GameObject categoryPanel;

	public GameObject[] panels;

	public GameObject[] buttons;

	/// <summary>
	/// True while the category buttons are shown; both transition methods set it as they start, not
	/// when the tweens finish.
	/// </summary>
	public bool buttonsOut = true;

	/// <summary>
	/// Holds a car name, not an id. It is captured in Load and after a car purchase, and is passed
	/// to SetSelectedCar once the cars are reloaded.
	/// </summary>
	public string selectedPlayerCar = string.Empty;

	/// <summary>
	/// Looks the panel up by scene path on every call; if nothing is there, Find returns null and
	/// GetComponent throws.
	/// </summary>
	public static ShopPanel Get() {
		return GameObject.Find("UI Root/Shop Panel").GetComponent<ShopPanel>();
	}

	public void Load() {
		// Parks the buttons at y -100 and the category panel off to the right at x 500, the same
		// targets TransitionToButtonsCoroutine tweens back to.
		categoryButtonsPanel.transform.localPosition = new Vector3(0, -100, 0);
		categoryPanel.transform.localPosition = new Vector3(500, 0, 0);

		selectedPlayerCar = CarSelectControl.Get().GetSelectedCar().name;

		foreach(GameObject button in buttons) {
			// Each button's race threshold is stored under its own name plus UNLOCK_NUM; an unset
			// key reads as 0, which leaves the button unlocked.
			int raceUnlocker = PlayerPrefs.GetInt(button.name + Constants.UNLOCK_NUM);
			// With a threshold of 5 after 3 races, the label reads "Complete 2 more races to
			// unlock"; a gap of 1 drops the plural s.
			button.transform.FindChild("Unlock/Label").GetComponent<UILabel>().text = "Complete " + (raceUnlocker - PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES)) + " more race" + (raceUnlocker - PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES) > 1 ? "s" : string.Empty) + " to unlock";
			// The button is enabled once the races done reach the threshold, and the Unlock
			// overlay shows in exactly the opposite case.
			button.transform.FindChild("Button").GetComponent<UIButton>().isEnabled = PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES) >= raceUnlocker;
			button.transform.FindChild("Unlock").gameObject.SetActive(PlayerPrefs.GetInt(Constants.PLAYER_NUM_RACES) < raceUnlocker);

			// The button's name is bound as the only argument, so ButtonPressed receives a
			// category that must equal a panel's name.
			EventDelegate eventDelegate = new EventDelegate(this, "ButtonPressed");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(button.name);
			EventDelegate.Add(button.transform.FindChild("Button").GetComponent<UIButton>().onClick, eventDelegate);
		}
	}

	public void ButtonPressed(object obj) {
		TransitionToCategoryPanel(obj.ToString());

		buttonsOut = false;
	}

	public void TransitionnToButtons() {
		StartCoroutine(TransitionToButtonsCoroutine());

		buttonsOut = true;
	}

	/// <summary>
	/// Tweens both panels back over 0.3 s and clears the shown cars. On the next frame it reloads
	/// the player's cars and reselects the remembered one by name.
	/// </summary>
	IEnumerator TransitionToButtonsCoroutine() {
		TweenPosition.Begin(categoryButtonsPanel, 0.3f, new Vector3(0, -100, 0));
		TweenPosition.Begin(categoryPanel, 0.3f, new Vector3(500, 0, 0));

		CarSelectControl.Get().RemoveCars();

		yield return 0;

		MenuControl.Get().LoadPlayerCars();

		CarSelectControl.Get().SetSelectedCar(selectedPlayerCar);
	}

	/// <summary>
	/// Shows only the panel named category; if none matches, every panel is hidden.
	/// </summary>
	public void TransitionToCategoryPanel(string category) {
		TweenPosition.Begin(categoryButtonsPanel, 0.3f, new Vector3(500, -100, 0));
		TweenPosition.Begin(categoryPanel, 0.3f, Vector3.zero);

		Car car = CarSelectControl.Get().GetSelectedCar();

		foreach(GameObject panel in panels) {
			if(panel.name == category) {
				transform.FindChild("Category Panels/Name Label").GetComponent<UILabel>().text = category;
				panel.gameObject.SetActive(true);

				bool first = true;

				// Items already bought for the car get the purchased marker and are untoggled. The
				// first unbought item is toggled on and has OnValueChange run. With items A
				// (bought), B and C, B gets selected.
				foreach(Transform item in panel.transform.FindChild("Items")) {
					string name = item.FindChild("Name Label").GetComponent<UILabel>().text;

					if(Constants.IsImprovementPurchased(name, car)) {
						item.GetComponent<ShopItem>().purchased.SetActive(true);
						item.GetComponent<UIToggle>().value = false;
					}
					else {
						if(first) {
							item.GetComponent<UIToggle>().value = true;
							item.GetComponent<ShopItem>().OnValueChange();
							first = false;
						}

						item.GetComponent<ShopItem>().purchased.SetActive(false);
					}
				}
			}
			else {
				panel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Buys each toggled, unbought item in the visible panel if the stored money covers its price;
	/// otherwise the price label flashes red.
	/// </summary>
	public void Buy() {
		foreach(GameObject panel in panels) {
			if(panel.activeSelf) {
				foreach(Transform item in panel.transform.FindChild("Items")) {
					Car car = CarSelectControl.Get().GetSelectedCar();

					string name = item.transform.FindChild("Name Label").GetComponent<UILabel>().text;

					if(!Constants.IsImprovementPurchased(name, car) && item.GetComponent<UIToggle>().value) {
						int price = item.GetComponent<ShopItem>().price;
						int money = PlayerPrefs.GetInt(Constants.PLAYER_MONEY);

						if(money >= price) {
							// Every improvement on the item is applied and saved, and the price is
							// taken only once, after this loop.
							foreach(ShopItem.Improvement improvement in item.GetComponent<ShopItem>().improvements) {
								// Paint replaces paint: every item name in this panel is cut from
								// the car's list before the new name is appended, so earlier
								// colors stop counting as purchased.
								if(improvement.improvement == "Color") {
									//remove other colors from list

									string improvementList = PlayerPrefs.GetString(car.id + Constants.CAR_IMPROVEMENT_LIST);

									foreach(Transform item2 in panel.transform.FindChild("Items")) {
										string name2 = item2.transform.FindChild("Name Label").GetComponent<UILabel>().text;
										improvementList = improvementList.Replace(name2, string.Empty);
									}

									PlayerPrefs.SetString(car.id + Constants.CAR_IMPROVEMENT_LIST, improvementList);
								}

								// The list is comma-joined and is later split and checked
								// against item names.
								PlayerPrefs.SetString(car.id + Constants.CAR_IMPROVEMENT_LIST, PlayerPrefs.GetString(car.id + Constants.CAR_IMPROVEMENT_LIST) + "," + name);

								if(improvement.improvement == "Handling") {
									NGUITools.PlaySound(upgradePurchaseClip, PlayerPrefs.GetFloat(Constants.VOLUME));

									// A handling of 3 with an amount of 0.5 becomes 3.5.
									CarSelectControl.Get().GetSelectedCar().handling = car.handling + improvement.amount;
									PlayerPrefs.SetFloat(car.id + Constants.CAR_HANDLING, car.handling);
								}
								else if(improvement.improvement == "Acceleration") {
									NGUITools.PlaySound(upgradePurchaseClip, PlayerPrefs.GetFloat(Constants.VOLUME));

									CarSelectControl.Get().GetSelectedCar().acceleration = car.acceleration + improvement.amount;
									PlayerPrefs.SetFloat(car.id + Constants.CAR_ACCEL, car.acceleration);
								}
								else if(improvement.improvement == "Color") {
									NGUITools.PlaySound(paintPurchaseClip, PlayerPrefs.GetFloat(Constants.VOLUME));

									CarSelectControl.Get().GetSelectedCar().SetColor(improvement.color);
									PlayerPrefs.SetFloat(car.id + Constants.CAR_COLOR_R, improvement.color.r);
									PlayerPrefs.SetFloat(car.id + Constants.CAR_COLOR_G, improvement.color.g);
									PlayerPrefs.SetFloat(car.id + Constants.CAR_COLOR_B, improvement.color.b);
								}
								else if(improvement.improvement == "Car") {
									// Adds a new saved car instead of changing this one. The new
									// car gets a fresh GUID appended to the id list, this car's
									// name and stats, an empty improvement list and grey 0.55
									// channels.
									NGUITools.PlaySound(carPurchaseClip, PlayerPrefs.GetFloat(Constants.VOLUME));

									string carName = car.name;
									string id = System.Guid.NewGuid().ToString();

									selectedPlayerCar = carName;

									PlayerPrefs.SetString(Constants.PLAYER_CAR_IDS, PlayerPrefs.GetString(Constants.PLAYER_CAR_IDS) + "," + id);
									PlayerPrefs.SetString(id + Constants.CAR_NAME, carName);
									PlayerPrefs.SetString(id + Constants.CAR_IMPROVEMENT_LIST, string.Empty);

									PlayerPrefs.SetFloat(id + Constants.CAR_ACCEL, car.acceleration);
									PlayerPrefs.SetFloat(id + Constants.CAR_HANDLING, car.handling);
									PlayerPrefs.SetFloat(id + Constants.CAR_TOP_SPEED, car.topSpeed);

									PlayerPrefs.SetFloat(id + Constants.CAR_COLOR_R, 0.55f);
									PlayerPrefs.SetFloat(id + Constants.CAR_COLOR_G, 0.55f);
									PlayerPrefs.SetFloat(id + Constants.CAR_COLOR_B, 0.55f);
								}
								else {
									// Any improvement name not matched above is treated as top
									// speed.
									NGUITools.PlaySound(upgradePurchaseClip, PlayerPrefs.GetFloat(Constants.VOLUME));

									CarSelectControl.Get().GetSelectedCar().topSpeed = car.topSpeed + improvement.amount;
									PlayerPrefs.SetFloat(car.id + Constants.CAR_TOP_SPEED, car.topSpeed);
								}
							}

							PlayerPrefs.SetInt(Constants.PLAYER_MONEY, money - price);

							// Refreshes every marker from the updated list, which also clears the
							// markers of colors removed above.
							foreach(Transform item2 in panel.transform.FindChild("Items")) {
								string name2 = item2.FindChild("Name Label").GetComponent<UILabel>().text;
								if(Constants.HasImprovement(car, name2)) {
									item2.GetComponent<ShopItem>().purchased.SetActive(true);
									item2.GetComponent<UIToggle>().value = false;
								}
								else {
									item2.GetComponent<ShopItem>().purchased.SetActive(false);
								}
							}

							CarInfoPanel.Get().SetCar(CarSelectControl.Get().GetSelectedCar());
							CarInfoPanel.Get().moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
						}
						else {
							// Copies the label's RGB (this constructor sets alpha to 1), turns the
							// label red, then tweens it back over 0.5 s.
							Color color = new Color(item.transform.FindChild("Price Label").GetComponent<UILabel>().color.r, item.transform.FindChild("Price Label").GetComponent<UILabel>().color.g, item.transform.FindChild("Price Label").GetComponent<UILabel>().color.b);
							item.transform.FindChild("Price Label").GetComponent<UILabel>().color = Color.red;
							TweenColor.Begin(item.transform.FindChild("Price Label").gameObject, 0.5f, color);
						}
					}
				}
			}
		}
	}
}
