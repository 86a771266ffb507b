/*
 * Drives a garage car-info panel: it shows a car's name and three stat bars, and slides its
 * buttons, side panels and money label on and off screen with position tweens. Awake starts every
 * button disabled and parked off screen with empty stats. SetPanelIn then enables and tweens in
 * the button set for a mode string, and SetPanelOut disables them all and tweens them back out.
 * Stat bars are drawn by scaling the children of each stat panel's "Upgrade" and "Current"
 * children along x. Money and per-car colour are read from PlayerPrefs.
 */
using UnityEngine;

public class CarInfoPanel : MonoBehaviour
{
	
	public UILabel nameLabel;
	public GameObject accelerationPanel;
	public GameObject topSpeedPanel;
	public GameObject handlingPanel;
    public GameObject shopPanel;
    public GameObject racePanel;
	
	public UIButton leftButton;
	public UIButton rightButton;

	public UIButton quickRaceBtn;
	public UIButton careerBtn;
	public UIButton settingsBtn;
	public UIButton selectCarBtn;
	public UIButton raceBtn;
    public UIButton shopBtn;
    public UIButton backBtn;
    public UIButton mainMenuBtn;

    public UILabel moneyLabel;

    public AnimationCurve outTweenCurve;
    public AnimationCurve inTweenCurve;
	
	/// <summary>
	/// Searches the scene by path on every call, so it is best cached; if no object exists at that
	/// path, GameObject.Find returns null and GetComponent throws.
	/// </summary>
	public static CarInfoPanel Get() {
		return GameObject.Find("UI Root/Car Info Panel").GetComponent<CarInfoPanel>();
	}


	// Use this for initialization
	void Awake() {
		
		// disable all buttons.
		// they should be enabled from scripts
		leftButton.isEnabled = false;
		// Buttons stay disabled here until SetPanelIn enables the set for a mode.
		rightButton.isEnabled = false;

		quickRaceBtn.isEnabled = false;
		settingsBtn.isEnabled = false;
		careerBtn.isEnabled = false;
		selectCarBtn.isEnabled = false;
		raceBtn.isEnabled = false;
		shopBtn.isEnabled = false;
		backBtn.isEnabled = false;
		mainMenuBtn.isEnabled = false;
		
		// clear car
		nameLabel.text = string.Empty;
		// A zero value scales every bar child to x 0, collapsing all stat bars.
		SetAccel(0f, 0f);
		SetTopSpeed(0f, 0f);
		SetHandling(0f, 0f);

        // The x offset depends on screen width, e.g. 1920 wide gives 960 + 540 = 1500. SetPanelOut
        // and SetPanelIn instead use a fixed 1000.
        shopPanel.transform.localPosition = new Vector3(Screen.width/2+540, 300, 0);
        racePanel.transform.localPosition = new Vector3(Screen.width / 2 + 540, 300, 0);

		// off screen
		leftButton.transform.localPosition = new Vector3(-1 * Screen.width/2-540, -180, 0);
		// The arrows are mirrored, one past the left edge and one past the right, at the height
		// SetPanelIn later brings them in at.
		rightButton.transform.localPosition = new Vector3(Screen.width / 2 + 540, -180, 0);
		
		// off screen
		quickRaceBtn.transform.localPosition = new Vector3(0, -600, 0);
		// The mode buttons share three x slots (-480, 0, 480), so each mode's set fills the same
		// row. Parking at y -600 keeps them below view until a mode raises them to y -340.
		careerBtn.transform.localPosition = new Vector3(-480, -600, 0);
		settingsBtn.transform.localPosition = new Vector3(480, -600, 0);
		selectCarBtn.transform.localPosition = new Vector3(0, -600, 0);
		raceBtn.transform.localPosition = new Vector3(0, -600, 0);
		shopBtn.transform.localPosition = new Vector3(480, -600, 0);
		mainMenuBtn.transform.localPosition = new Vector3(-480, -600, 0);
        // The back button parks to the right at y 0. Only shop and race modes bring it in, to
        // (200, 0).
        backBtn.transform.localPosition = new Vector3(Screen.width / 2 + 540, 0, 0);

        // The money label is tweened on screen even at startup. GetInt returns 0 when the key is
        // missing, so a new player sees "$0".
        TweenPosition.Begin(moneyLabel.gameObject, 0.5f, new Vector3(430f, 370f, 0f)).animationCurve = inTweenCurve;
        moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		
		// The whole panel starts 600 units down; SetPanelIn lifts it to y -70.
		transform.localPosition = new Vector3(0, -600, 0);
	}
	
	/// <summary>
	/// The bonus passed is 0, so each Upgrade bar gets the same length as its Current bar.
	/// </summary>
	public void SetCar(Car car) {
		nameLabel.text = car.gameObject.name;
		SetAccel(car.acceleration, 0);
		SetTopSpeed(car.topSpeed, 0);
		SetHandling(car.handling, 0);

        // Set the car to the specified color
        if (PlayerPrefs.HasKey(car.id + Constants.CAR_COLOR_R)) {
            car.SetColor(new Color(PlayerPrefs.GetFloat(car.id + Constants.CAR_COLOR_R), 
                PlayerPrefs.GetFloat(car.id + Constants.CAR_COLOR_G), PlayerPrefs.GetFloat(car.id + Constants.CAR_COLOR_B)));
        } else {
            // A car with no saved colour gets a neutral mid grey.
            car.SetColor(new Color(0.55f, 0.55f, 0.55f)); 
        }
    }
	
	/// <summary>
	/// Does the same reset as Awake, but leaves button and panel positions alone.
	/// </summary>
	public void ClearCar() {
		nameLabel.text = string.Empty;
		SetAccel(0, 0);
		SetTopSpeed(0, 0);
		SetHandling(0, 0);
	}
	
	/// <summary>
	/// Upgrade gets the sum and Current the base. For example, accel 4 with bonus 2 scales the
	/// Upgrade bars to 6 and the Current bars to 4. A missing child makes FindChild return null,
	/// and the foreach in SetChildrenValue then throws.
	/// </summary>
	public void SetAccel(float accel, float bonus) {
		SetChildrenValue(accelerationPanel.transform.FindChild("Upgrade"), accel + bonus);
		SetChildrenValue(accelerationPanel.transform.FindChild("Current"), accel);
	}
	
	public void SetTopSpeed(float topSpeed, float bonus) {
		SetChildrenValue(topSpeedPanel.transform.FindChild("Upgrade"), topSpeed + bonus);
		SetChildrenValue(topSpeedPanel.transform.FindChild("Current"), topSpeed);
	}
	
	public void SetHandling(float handling, float bonus) {
		SetChildrenValue(handlingPanel.transform.FindChild("Upgrade"), handling + bonus);
		SetChildrenValue(handlingPanel.transform.FindChild("Current"), handling);
	}
	
	/// <summary>
	/// Each child shrinks to zero width over 0.3 s while keeping its y and z scale.
	/// </summary>
	void MinimizeAllChildren(Transform trans) {
		foreach (Transform child in trans) {
			TweenScale.Begin(child.gameObject, 0.3f, new Vector3(0, 1, 1));
		}
	}
	
	/// <summary>
	/// Two tweens are started on the same children in the same frame: first the collapse, then the
	/// value tween.
	/// </summary>
	void SetChildrenValue(Transform trans, float value) {
		// first minimize all
		MinimizeAllChildren(trans);
		
		// then do the value
		foreach (Transform child in trans) {
			// Values above 10 are capped, so 12 gives 10 and 7.5 stays 7.5. Nothing clamps from
			// below, so a negative value passes through as a negative x scale.
			TweenScale.Begin(child.gameObject, 0.3f, new Vector3(value > 10f ? 
			    10f : value, 1, 1));
		}
	}
	
	/// <summary>
	/// All buttons are disabled before any tween starts, so none can be clicked while the panel
	/// slides out.
	/// </summary>
	public void SetPanelOut() {
		// disable all buttons.
		leftButton.isEnabled = false;
		rightButton.isEnabled = false;

		quickRaceBtn.isEnabled = false;
		settingsBtn.isEnabled = false;
		careerBtn.isEnabled = false;
		selectCarBtn.isEnabled = false;
		raceBtn.isEnabled = false;
		shopBtn.isEnabled = false;
		backBtn.isEnabled = false;
		mainMenuBtn.isEnabled = false;
		
		// clear car
		ClearCar();

        // The side panels go to a fixed x of 1000, not the screen-width position used in Awake.
        TweenPosition.Begin(shopPanel, 0.5f, new Vector3(1000, 300, 0)).animationCurve = outTweenCurve;
        TweenPosition.Begin(racePanel, 0.5f, new Vector3(1000, 300, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(leftButton.gameObject, 0.5f, new Vector3(-1000, -180, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(rightButton.gameObject, 0.5f, new Vector3(1000, -180, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(quickRaceBtn.gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(careerBtn.gameObject, 0.5f, new Vector3(-480, -600, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(settingsBtn.gameObject, 0.5f, new Vector3(480, -600, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(selectCarBtn.gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(raceBtn.gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(shopBtn.gameObject, 0.5f, new Vector3(480, -600, 0)).animationCurve = outTweenCurve;
		TweenPosition.Begin(mainMenuBtn.gameObject, 0.5f, new Vector3(-480, -600, 0)).animationCurve = outTweenCurve;
        TweenPosition.Begin(backBtn.gameObject, 0.5f, new Vector3(Screen.width / 2 + 540, 0, 0)).animationCurve = outTweenCurve;

        // The money label is tweened with the in curve to its on-screen spot, so it stays visible
        // while everything else leaves.
        TweenPosition.Begin(moneyLabel.gameObject, 0.5f, new Vector3(430f, 370f, 0f)).animationCurve = inTweenCurve;
        moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);

		// The panel returns to the same start position Awake gives it.
		TweenPosition.Begin(gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = outTweenCurve;
	}
	
	/// <summary>
	/// The mode is one of "main", "first_career", "career", "shop" or "race". Any other string only
	/// moves the arrows and centres the panel at (0, -70). The arrows are enabled whatever scroll
	/// says; scroll only chooses their position.
	/// </summary>
	public void SetPanelIn(string mode, bool scroll) {
		leftButton.isEnabled = true;
		rightButton.isEnabled = true;

        // Bring in the car selection buttons if told to, otherwise move them off screen
        if (scroll) {
            TweenPosition.Begin(leftButton.gameObject, 0.5f, new Vector3(-450, -180, 0)).animationCurve = inTweenCurve;
		    TweenPosition.Begin(rightButton.gameObject, 0.5f, new Vector3(450, -180, 0)).animationCurve = inTweenCurve;
        } else {
            // With scroll false, the arrows stay enabled but sit off screen, so they cannot be
            // reached.
            TweenPosition.Begin(leftButton.gameObject, 0.5f, new Vector3(-1000, -180, 0)).animationCurve = inTweenCurve;
		    TweenPosition.Begin(rightButton.gameObject, 0.5f, new Vector3(1000, -180, 0)).animationCurve = inTweenCurve;
        }

		if (mode == "main") {
			// The camera position is tweened while its rotation is set at once, so the view turns
			// before the move finishes.
			TweenPosition.Begin(Camera.main.gameObject, 0.5f, Constants.GARAGE_MAIN_CAM_POS).animationCurve = inTweenCurve;
			Camera.main.transform.localRotation = Quaternion.Euler(Constants.GARAGE_MAIN_CAM_ROT);
			
			quickRaceBtn.isEnabled = true;
			careerBtn.isEnabled = true;
			settingsBtn.isEnabled = true;

            // Both side panels are pushed off to the right in case a shop or race mode left them
            // showing.
            TweenPosition.Begin(shopPanel, 0.5f, new Vector3(1000, 300, 0)).animationCurve = inTweenCurve;
            TweenPosition.Begin(racePanel, 0.5f, new Vector3(1000, 300, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(quickRaceBtn.gameObject, 0.5f, new Vector3(0, -340, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(careerBtn.gameObject, 0.5f, new Vector3(-480, -340, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(settingsBtn.gameObject, 0.5f, new Vector3(480, -340, 0)).animationCurve = inTweenCurve;
			// The career-mode buttons are sent back under their shared slots so they do not
			// overlap the main buttons.
			TweenPosition.Begin(raceBtn.gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(shopBtn.gameObject, 0.5f, new Vector3(480, -600, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(mainMenuBtn.gameObject, 0.5f, new Vector3(-480, -600, 0)).animationCurve = inTweenCurve;
            TweenPosition.Begin(backBtn.gameObject, 0.5f, new Vector3(Screen.width / 2 + 540, 0, 0)).animationCurve = inTweenCurve;

            TweenPosition.Begin(moneyLabel.gameObject, 0.5f, new Vector3(430f, 370f, 0f)).animationCurve = inTweenCurve;
            moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}

		else if (mode == "first_career") {
			// Only the select-car button is enabled and raised, to y -320. Other buttons, the side
			// panels and the money label are not moved here.
			TweenPosition.Begin(Camera.main.gameObject, 0.5f, Constants.GARAGE_MAIN_CAM_POS).animationCurve = inTweenCurve;
			Camera.main.transform.localRotation = Quaternion.Euler(Constants.GARAGE_MAIN_CAM_ROT);
			
			selectCarBtn.isEnabled = true;
			
			TweenPosition.Begin(selectCarBtn.gameObject, 0.5f, new Vector3(0, -320, 0)).animationCurve = inTweenCurve;
		}
		
		else if (mode == "career") {
			// Mirrors the main mode with the race, shop and main-menu buttons in the three slots.
			// The back button is also disabled explicitly.
			TweenPosition.Begin(Camera.main.gameObject, 0.5f, Constants.GARAGE_MAIN_CAM_POS).animationCurve = inTweenCurve;
			Camera.main.transform.localRotation = Quaternion.Euler(Constants.GARAGE_MAIN_CAM_ROT);
			
			raceBtn.isEnabled = true;
			shopBtn.isEnabled = true;
			mainMenuBtn.isEnabled = true;
            backBtn.isEnabled = false;

            TweenPosition.Begin(shopPanel, 0.5f, new Vector3(1000, 300, 0)).animationCurve = inTweenCurve;
            TweenPosition.Begin(racePanel, 0.5f, new Vector3(1000, 300, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(raceBtn.gameObject, 0.5f, new Vector3(0, -340, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(shopBtn.gameObject, 0.5f, new Vector3(480, -340, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(mainMenuBtn.gameObject, 0.5f, new Vector3(-480, -340, 0)).animationCurve = inTweenCurve;
            TweenPosition.Begin(backBtn.gameObject, 0.5f, new Vector3(Screen.width / 2 + 540, 0, 0)).animationCurve = inTweenCurve;

            TweenPosition.Begin(moneyLabel.gameObject, 0.5f, new Vector3(430f, 370f, 0f)).animationCurve = inTweenCurve;
            moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}

        else if (mode == "shop") {
            // The camera switches to the inspect pose, and the mode buttons drop out so the back
            // button is the only way out.
            TweenPosition.Begin(Camera.main.gameObject, 0.5f, Constants.GARAGE_INSPECT_CAM_POS).animationCurve = inTweenCurve;
            Camera.main.transform.localRotation = Quaternion.Euler(Constants.GARAGE_INSPECT_CAM_ROT);
			
			raceBtn.isEnabled = false;
			shopBtn.isEnabled = false;
			backBtn.isEnabled = true;
			mainMenuBtn.isEnabled = false;
			
            // The shop panel slides to x 500, and Load runs as soon as the tween starts rather
            // than after it ends.
            TweenPosition.Begin(shopPanel, 0.5f, new Vector3(500, 300, 0)).animationCurve = inTweenCurve;
            shopPanel.GetComponent<ShopPanel>().Load();
			TweenPosition.Begin(mainMenuBtn.gameObject, 0.5f, new Vector3(-480, -600, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(raceBtn.gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(shopBtn.gameObject, 0.5f, new Vector3(480, -600, 0)).animationCurve = inTweenCurve;
            TweenPosition.Begin(backBtn.gameObject, 0.5f, new Vector3(200, 0, 0)).animationCurve = inTweenCurve;

            // Only the label text is refreshed here; its position stays where an earlier tween
            // left it.
            moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
        }

        else if (mode == "race") {
            // Matches the shop mode step for step, using the race panel instead.
            TweenPosition.Begin(Camera.main.gameObject, 0.5f, Constants.GARAGE_INSPECT_CAM_POS).animationCurve = inTweenCurve;
            Camera.main.transform.localRotation = Quaternion.Euler(Constants.GARAGE_INSPECT_CAM_ROT);
			
			raceBtn.isEnabled = false;
			shopBtn.isEnabled = false;
			backBtn.isEnabled = true;
			mainMenuBtn.isEnabled = false;
			
            TweenPosition.Begin(racePanel, 0.5f, new Vector3(500, 300, 0)).animationCurve = inTweenCurve;
            racePanel.GetComponent<RacePanel>().Load();
			TweenPosition.Begin(mainMenuBtn.gameObject, 0.5f, new Vector3(-480, -600, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(raceBtn.gameObject, 0.5f, new Vector3(0, -600, 0)).animationCurve = inTweenCurve;
			TweenPosition.Begin(shopBtn.gameObject, 0.5f, new Vector3(480, -600, 0)).animationCurve = inTweenCurve;
            TweenPosition.Begin(backBtn.gameObject, 0.5f, new Vector3(200, 0, 0)).animationCurve = inTweenCurve;

            moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
        }

        // for when we move away to shop or race, slide away car info panel some
        if (mode == "shop" || mode == "race") {
            // In shop and race modes the panel sits at x -250 while the side panel occupies x 500.
            // Every other mode centres it at x 0.
            TweenPosition.Begin(gameObject, 0.5f, new Vector3(-250, -70, 0)).animationCurve = inTweenCurve;
        } else {
            TweenPosition.Begin(gameObject, 0.5f, new Vector3(0, -70, 0)).animationCurve = inTweenCurve;
        }
	}
}
