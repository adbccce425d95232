/*
 * Drives one pooled car along its lane. Update casts a short ray ahead on the lane's layer mask
 * and picks a CarState, and that state sets speed; FixedUpdate then moves the car forward by that
 * speed. A blocked car stops and honks, and after a wait it blinks and tries again, while a fast
 * car that closes in on another drops to that car's speed instead. Hitting the end wall returns
 * the car to the pool, and hitting another car pushes both, stops them and reports the crash. Two
 * trigger passes score a point, and every twelfth point raises the cruising speed.
 */
using UnityEngine;

public class MoveCar : MonoBehaviour {
	
	/// <summary>
	/// Speed actually applied in FixedUpdate; zero while stopped.
	/// </summary>
	private int speed ;
	public bool isStop;
	public bool isMoved;
	private Vector3 rayForward;
	private RaycastHit hitCheck;
	public LayerMask maskValue ;
	public int fastSpeed = 32;
	public int slowSpeed = 3;
	public float stopTime;
	private float timeToWait;
	protected GameManager gameManager;
	/// <summary>
	/// Holds the speed of the vehicle that blocked this car, copied when it stops;
	/// StartCarWithNormalSpeed puts it back into speed.
	/// </summary>
	private int currentSpeed;
	private int numberofTimesPassed;
	public GameObject vehicleSmoke;
	protected GameObject lights;
	public CarState currentCarState;
	public bool isStateFastToNormal;
	/// <summary>
	/// Speed of the vehicle ahead when a fast car catches up; used as the Normal speed while
	/// isStateFastToNormal is set.
	/// </summary>
	private int fastToNormalSpeed;
	protected int scoreCounter;
	protected bool isPassed;
	protected bool isCollided;
	private float blinkTime;
	private bool blink;
	private bool isShowingBlink;
	private AudioClip currentAudioClip;
	public GameObject lightCar;
	/// <summary>
	/// Cruising speed for the Normal state; it starts at startSpeed on each spawn and grows with
	/// scored passes up to 21.
	/// </summary>
	public int updatedSpeed;
	public int startSpeed;
	
	void Awake(){
		// GameObject.Find and the tag lookup search the whole scene, while lights below is looked
		// up among this car's own children.
		lightCar = GameObject.Find ("Light");
		lightCar.SetActive (false);
		vehicleSmoke = GameObject.FindGameObjectWithTag("VehicleSmoke");
		vehicleSmoke.SetActive (false);
		lights= transform.Find ("Lights").gameObject;
		blink = false;
		blinkTime = 0;
		isCollided = false;
		
	}
	
	public int GetSpeed(){
		return updatedSpeed;
	}
	
	public void SetSpeed () {
		// Resets both the applied and the cruising speed, so speed gained from scored passes is
		// dropped on each respawn.
		speed = updatedSpeed = startSpeed;
	}
	
	public void StartCarWithNormalSpeed(){
		speed = currentSpeed;
	}
	
	public void StopCar(){
		speed = 0;
		currentCarState = CarState.Stopped;
		// No stop sound once the game has crashed or for vehicles tagged SpecialVehicle.
		if (!gameManager.crashed && transform.tag != "SpecialVehicle") {
			GetComponent<AudioSource>().clip = gameManager.GetStopSound ();
			GetComponent<AudioSource>().Play ();
		} 
	}
	
	public void UpdateCurrentStateToNormal(){
		// Turns any other state, such as Slow, into Normal; fast and stopped cars keep their
		// state.
		if (currentCarState != CarState.Fast && currentCarState != CarState.Stopped) {
			currentCarState = CarState.Normal;
		}
	}
	
	public void SlowDownCar(){
		currentCarState = CarState.Slow;
	}
	
	void Start () {
		numberofTimesPassed = 0;
		SetSpeed ();
		numberofTimesPassed = 0;
		// Raises the rigidbody's centre of mass by 0.2 along y, so the body tips more readily once
		// a crash frees its constraints.
		GetComponent<Rigidbody>().centerOfMass = new Vector3 (GetComponent<Rigidbody>().centerOfMass.x,GetComponent<Rigidbody>().centerOfMass.y+0.2f,GetComponent<Rigidbody>().centerOfMass.z);
		// Seconds a stopped car waits after stopTime before it tries to move again; blinking
		// starts 1.5 s earlier.
		timeToWait = 5.0f;
		gameManager = Camera.main.GetComponent<GameManager>();
		currentSpeed = speed;
		currentCarState = CarState.Normal;
		scoreCounter =0;
		isCollided = false;
		blinkTime = 0;
		
	}
	
	/// <summary>
	/// Each call from InvokeRepeating flips the lights and adds 0.3 to blinkTime. After about four
	/// calls (two flashes) blinkTime reaches 1.2, and the method then cancels its own repeat and
	/// resets, so the next stop can blink again.
	/// </summary>
	void ShowLightBlink(){
		
		blinkTime+= 0.3f;
		if (!blink) {
			lights.SetActive (true);
			blink = true;
		}
		else {
			lights.SetActive (false);
			blink = false;
		}
		
		if (blinkTime >= 1.2f) {
			CancelInvoke ("ShowLightBlink");
			lights.SetActive (false);
			blink = false;
			blinkTime = 0;
			isShowingBlink = false;
		}
	}
	
	void Update () {
		
		if (!gameManager.GetIsGamePaused() && !gameManager.crashed) {
			rayForward = transform.TransformDirection (Vector3.forward);
			
			if (currentCarState != CarState.Stopped) {
				
				// Each lane's mask covers only its own layer (256 is layer 8, 512 layer 9 and so
				// on), so this 3.5-unit ray sees only vehicles travelling in the same lane.
				if (Physics.Raycast (transform.position, rayForward, out hitCheck, 3.5f, maskValue)) {
					// A fast car does not stop behind a vehicle: it drops to Normal and follows at
					// that vehicle's speed. The flag stays set until the next spawn, so later hits
					// leave it moving.
					if (currentCarState == CarState.Fast) {
						currentCarState = CarState.Normal;
						isStateFastToNormal = true;
						if(hitCheck.collider.transform.tag == "SpecialVehicle"){
							fastToNormalSpeed = hitCheck.collider.GetComponent<SpecialVehicle>().GetSpeed();
						}else{
							fastToNormalSpeed = hitCheck.collider.GetComponent<MoveCar>().speed;
						}
					} else if (!isStateFastToNormal) {
						// Otherwise the car halts, honks if no clip is playing, and records the
						// blocker's speed in currentSpeed.
						currentCarState = CarState.Stopped;
						speed = 0;
						if (!GetComponent<AudioSource>().isPlaying) {
							//play horn
							GetComponent<AudioSource>().clip = gameManager.GetCarHornSound ();
							GetComponent<AudioSource>().Play ();
						}
						
						if(hitCheck.collider != null){
							if(hitCheck.collider.transform.tag == "SpecialVehicle"){
								currentSpeed = hitCheck.collider.GetComponent<SpecialVehicle>().GetSpeed();
							}else{
								currentSpeed = hitCheck.collider.GetComponent<MoveCar>().speed;
							}
						}
					}
				}else if (currentCarState != CarState.Fast && currentCarState != CarState.Slow) {
					currentCarState = CarState.Normal;
				}
				
				// Maps state to speed. Normal uses the followed speed or updatedSpeed, Fast uses
				// fastSpeed (32 by default) with sound and smoke, and Slow uses slowSpeed (3 by
				// default).
				if(currentCarState == CarState.Normal){
					
					if(isStateFastToNormal){
						speed = fastToNormalSpeed;
					}else{
						speed = updatedSpeed;
					}
				}
				else if(currentCarState == CarState.Fast){
					speed = fastSpeed;
					//play fast sound
					if (!GetComponent<AudioSource>().isPlaying) {
						GetComponent<AudioSource>().clip = gameManager.GetFastSound ();
						GetComponent<AudioSource>().Play ();
					}
					
					if (!vehicleSmoke.activeInHierarchy) {
						vehicleSmoke.SetActive (true);
					}
				}
				else if(currentCarState == CarState.Slow){
					speed = slowSpeed;
				}
			}
			
			// The stop-and-retry timer runs only while no power is active and the car has not
			// crashed.
			if(gameManager.currentPowerType == PowerType.PowerType_None){
				
				if( (currentCarState == CarState.Stopped) && !isCollided){
					// With timeToWait at 5, blinking starts 3.5 s after stopTime and the car
					// returns to Normal after 5 s. If the lane is still blocked, the next frame's
					// ray check stops it again.
					if((Time.time - stopTime) >= (timeToWait - 1.5f) && !isShowingBlink){
						
						isShowingBlink = true;
						
						// The repeat interval is fifteen times the current frame time, fixed when
						// the blink starts, e.g. about 0.25 s at 60 fps.
						InvokeRepeating ("ShowLightBlink", 0.1f,(Time.deltaTime * 15));
					}
					if((Time.time - stopTime) > timeToWait){
						
						currentCarState = CarState.Normal;
					}
				}
				
			}
		}
	}
	
	void FixedUpdate(){
		if (!gameManager.GetIsGamePaused() && !gameManager.crashed) {
			// Moves along the car's own forward axis, so the rotation given at spawn sets the
			// direction of travel.
			transform.Translate (Vector3.forward * speed * Time.deltaTime);
		}
	}
	
	// A car that crashed is clear again when it goes back to the pool, at the wall or on a restart.
	void OnDisable(){
		isCollided = false;
	}
	
	public void SetCarState(CarState currentState){
		currentCarState = currentState;
	}
	
	protected void OnCollisionEnter(Collision other){
		if (other.collider.tag == "WallEnd") {
			
			vehicleSmoke.SetActive (false);
			gameObject.SetActive(false);
			scoreCounter = 0;
			isCollided = false;
			
		} else if (other.collider.tag == "LeftCar" || other.collider.tag == "RightCar"
			|| other.collider.tag == "FrontCar" || other.collider.tag == "BackCar") {
			
			// isCollided lets only the first contact count.
			if (!isCollided) {
				isCollided = true;
				isStop = true;
				
				int otherSpeed;
				if(other.collider.tag == "SpecialVehicle"){
					otherSpeed = other.transform.GetComponent<SpecialVehicle>().GetSpeed();
				}else{
					otherSpeed = other.transform.GetComponent<MoveCar>().speed;
				}
				
				// Freeing the constraints lets both bodies tumble. Each body gets an impulse along
				// its own forward of half its mass times its speed, with negative speeds counted
				// as zero; e.g. mass 2 at speed 10 gives 10. Only a crash while the game has not
				// yet crashed pushes and reports.
				other.rigidbody.constraints = RigidbodyConstraints.None;
				rigidbody.constraints = RigidbodyConstraints.None;
				
				if (!gameManager.crashed) {
					rigidbody.AddForce (transform.forward * rigidbody.mass / 2 * ((speed > 0) ? speed : 0), ForceMode.Impulse);
					other.rigidbody.AddForce (other.transform.forward * other.rigidbody.mass / 2 * ((otherSpeed > 0) ? otherSpeed : 0), ForceMode.Impulse);
					gameManager.VehicleCrashed ();
				}
				
				
				
				// Both vehicles are stopped, so their applied speed is zero from here on.
				StopCar ();
				other.transform.GetComponent<MoveCar> ().StopCar ();
				
				if (vehicleSmoke.activeInHierarchy) {
					vehicleSmoke.SetActive (false);
				}
			}
		}
	}
	
	protected void OnTriggerEnter(Collider other){
		// isPassed keeps one stay inside a trigger from counting more than once.
		if (!isPassed) {
			isPassed = true;
			scoreCounter++;
		}
	}
	
	protected	void OnTriggerExit(Collider other){
		isPassed = false;
		
		// Two trigger passes make one score: enter (1), exit, enter (2), exit reports it and
		// resets the count.
		if (scoreCounter == 2) {
			gameManager.UpdateScoreAndCheckForPower();
			scoreCounter = 0;
			numberofTimesPassed++;
			
			// Every twelfth score raises updatedSpeed by one while it is at most 20, so it tops
			// out at 21.
			if ((numberofTimesPassed % 12) == 0) {
				if(updatedSpeed <= 20){
					updatedSpeed = updatedSpeed + 1;
				}
			}
		}
	}
}
