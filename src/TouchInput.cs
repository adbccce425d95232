/*
 * Turns a single touch into car commands. Touching a car highlights it, a swipe in the car's
 * direction speeds it up, and a tap with no swipe stops it. On Began, Update raycasts and stores
 * the hit, the car component and the start coordinate in fields, which the Moved and Ended phases
 * read later. Ended clears the highlight and resets the per-touch flags. TouchForTutorial moves
 * through the tutorial panels, one tap at a time.
 */
using UnityEngine;

public enum CarState { Stopped, Normal, Fast, Slow };
enum VehicleType { leftCar, frontCar, rightCar, backCar, specialVehicle }
public enum SpecialVehicleType { 
	SpecialVehicleType_Ambulance = 1, 
	SpecialVehicleType_FireBrigade,   
	SpecialVehicleType_Police, 
	SpecialVehicleType_None
}
public enum SpawnDirection{left, front, right, back}

// Power types
public enum PowerType {
	PowerType_Freeze,
	PowerType_SlowDown,
	PowerType_StopAll,
	PowerType_None
}

public enum FreezeType {
	FreezeType_Left,
	FreezeType_Front,
	FreezeType_Right,
	FreezeType_Back,
	FreezeType_None
}

public class TouchInput : MonoBehaviour {

	/// <summary>
	/// Minimum swipe distance in screen pixels, checked with a strict comparison: a 19-pixel drag
	/// counts as a slide but an 18-pixel drag does not.
	/// </summary>
	const int touchSlideValue = 18;

	Ray ray;
	int counter = 0;
	RaycastHit hit;
	bool isTouchedX = false;
	bool isTouchedY = false;
	bool isMoved = false;

	float startX;
	float endX;

	float startY;
	float endY;

	MoveCar carObj;
	SpecialVehicle specialCarObj;

	int tapCount = 0;

	GameManager manager;
	MainScreenManager buttonsManager;

	void Start(){
		manager = GetComponent<GameManager>();
		buttonsManager = GameObject.Find( "ButtonsManager" ).GetComponent<MainScreenManager>();
		counter = 0;
		tapCount = 0;
		isMoved = false;
	}

	public void Update() {
		if (Input.touchCount == 1) {
			// Touches are ignored while the game waits for a tap to continue or while time is
			// paused.
			if (!manager.isTouchToContinue && Time.timeScale != 0) {
				Touch touch = Input.touches [0];
				switch (touch.phase) {
					case TouchPhase.Began:
						ray = Camera.main.ScreenPointToRay (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z + Camera.main.nearClipPlane + 0.1f));
						if (Physics.Raycast (ray, out hit, 500f)) {
							// The hit collider belongs to a child object, so the car components
							// are read from its parent.
							carObj = hit.collider.transform.parent.GetComponent<MoveCar>();

							if(hit.collider.transform.parent.tag == "SpecialVehicle")
							{
								specialCarObj = hit.collider.transform.parent.GetComponent<SpecialVehicle>();
								specialCarObj.lightCar.SetActive(true);
							}

							// Left and right cars move horizontally, so only X is recorded for
							// them; front and back cars record Y.
							if (hit.collider.tag == "LCar" || hit.collider.tag == "RCar") {
								isTouchedX = true;
								startX = touch.position.x;
								carObj.lightCar.SetActive(true);
							}
							if (hit.collider.tag == "FCar" || hit.collider.tag == "BCar") {
								isTouchedY = true;
								startY = touch.position.y;
								carObj.lightCar.SetActive(true);

							}
						}
						break;

					case TouchPhase.Moved:
						if (isTouchedX) {
							// A left car is sped up only by a rightward swipe and a right car only
							// by a leftward one. For example, a start X of 100 and a current X of
							// 130 give a slide of 30, which is more than 18 and boosts an LCar.
							float slideX = touch.position.x - startX;
							if (slideX > touchSlideValue) {
								if (hit.collider.tag == "LCar") {
									carObj.SetCarState (CarState.Fast);
									carObj.isStop = false;
									isMoved = true;
								}
							} else if (slideX < -touchSlideValue) {
								if (hit.collider.tag == "RCar") {
									carObj.SetCarState (CarState.Fast);
									carObj.isStop = false;
									isMoved = true;
								}
							}
						}
						if (isTouchedY) {
							float slideY = touch.position.y - startY;
							// A back car responds to an upward swipe and a front car to a downward
							// one.
							if (slideY > touchSlideValue) {
								if (hit.collider.tag == "BCar") {
									carObj.SetCarState (CarState.Fast);
									carObj.isStop = false;
									isMoved = true;
								}
							} else if (slideY < -touchSlideValue) {
								if (hit.collider.tag == "FCar") {
									carObj.SetCarState (CarState.Fast);
									carObj.isStop = false;
									isMoved = true;
								}
							}
						}
						break;

					case TouchPhase.Stationary:
						if (!isTouchedX && isTouchedY) {	

						}
						break;

					case TouchPhase.Ended:
						// A touch that ends without a qualifying swipe counts as a tap, so the car
						// is stopped and the stop time is recorded.
						if (!isMoved) {
							if (carObj) {
								carObj.StopCar ();
								carObj.stopTime = Time.time;
							}
						}
						if (carObj) {
							carObj.lightCar.SetActive (false);
							carObj = null;
						}
						if(specialCarObj){
							specialCarObj.lightCar.SetActive(false);
							specialCarObj = null;
						}
						// Clearing these flags makes the next touch begin with no swipe axis
						// selected.
						isMoved = false;
						isTouchedX = false;
						isTouchedY = false;
						break;
				}
			}
			else{
				// While input is blocked the highlights are switched off, but the car references
				// are kept.
				if(carObj){
					carObj.lightCar.SetActive(false);
				}
				if(specialCarObj){
					specialCarObj.lightCar.SetActive(false);
				}
			}
		
		} 
	}

	/// <summary>
	/// Each call advances the tutorial by one step. The fourth call hides the panel and calls
	/// SetTutorial on the data. It then starts play unless tutorialHelp is set, and resets the
	/// count.
	/// </summary>
	public void TouchForTutorial() {
		tapCount++;
		switch (tapCount) {
			case 1:
				manager.tut2.Play(true);				
				break;
			case 2:
				manager.tut3.Play(true);
				break;
			case 3:
				manager.tut4.Play(true);
				break;
			case 4:
				manager.tutorialPanel.SetActive(false);
				manager.data.SetTutorial();

				if(!manager.tutorialHelp)
				{
					buttonsManager.PlayAfterTutorial();
				}
				tapCount = 0;
				break;
		}
	}
}
