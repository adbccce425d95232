/*
 * Moves a pooled special vehicle (ambulance, fire brigade or police) at a fixed speed per type
 * while flashing its lights on a 0.2 s repeat. PoolManager sets currentVehicleType and calls
 * StartCar after activation, and Start then finds the light objects for that type. Crashing into a
 * car pushes both, stops them and reports the crash. Two trigger passes score a point, as for
 * ordinary cars.
 */
using UnityEngine;

public class SpecialVehicle : MonoBehaviour {
	
	public SpecialVehicleType currentVehicleType;
	
	public int vehicleSpeed ;
	
	public LayerMask maskValue ;
	
	private AudioSource specialVehicleSound;
	
	private GameObject fireBrigadeLeft;
	private GameObject fireBrigadeRight;
	private GameObject ambulanceLight;
	private GameObject policeLeft;
	private GameObject policeRight;
	
	private GameObject vehicleSmoke;
	
	private GameManager gameManager;
	private int scoreCounter;
	private bool isCollided;
	private bool isPassed;
	private bool litLeft ;
	private bool litRight ;
	private bool lit;
	public GameObject lightCar;
	
	private float duration = 0.4f;
	
	void Awake(){
		vehicleSmoke = GameObject.FindGameObjectWithTag ("VehicleSmoke");
		
		specialVehicleSound = GetComponent<AudioSource>();
		
	}
	
	void Start () {
		
		// Start runs once per instance, on its first activation, so the light objects are found
		// for the type set on the first spawn; GameObject.Find searches the whole scene by name.
		if (currentVehicleType == SpecialVehicleType.SpecialVehicleType_Ambulance) {
			ambulanceLight = GameObject.Find ("AmbulanceLight");
			ambulanceLight.SetActive (false);
		} else if (currentVehicleType == SpecialVehicleType.SpecialVehicleType_FireBrigade) {
			fireBrigadeLeft = GameObject.Find ("Light_Left");
			fireBrigadeRight = GameObject.Find ("Light_Right");
			fireBrigadeLeft.SetActive (false);
			fireBrigadeRight.SetActive(false);
			
			
		} else if (currentVehicleType == SpecialVehicleType.SpecialVehicleType_Police) {
			policeLeft = GameObject.Find ("PoliceLight_Left");
			policeRight = GameObject.Find ("PoliceLight_Right");
			policeLeft.SetActive (false);
			policeRight.SetActive(false);
		}
		
		lightCar = GameObject.Find("Light");
		lightCar.SetActive (false);
		
		gameManager = Camera.main.GetComponent<GameManager>();
		
		
		scoreCounter = 0;
		
		isCollided = false;
		
		isPassed = false;
		
		// Lights flip every 0.2 s, the first time after 0.1 s.
		InvokeRepeating ("FlashVehicleLights",0.1f,0.2f);
	}
	
	/// <summary>
	/// Fire brigade and police alternate their left and right lights on each call, and the
	/// ambulance switches its one light on and off; every other type takes the police branch.
	/// </summary>
	void FlashVehicleLights(){
		if (currentVehicleType == SpecialVehicleType.SpecialVehicleType_FireBrigade) {
			if(!litLeft){
				fireBrigadeLeft.SetActive(true);
				fireBrigadeRight.SetActive(false);
				litLeft= true;
			}else{
				fireBrigadeRight.SetActive(true);
				fireBrigadeLeft.SetActive(false);
				litRight = true;
				litLeft = false;
			}
		}else if(currentVehicleType == SpecialVehicleType.SpecialVehicleType_Ambulance){
			if(!lit){
				ambulanceLight.SetActive(true);
				lit = true;
			}else{
				ambulanceLight.SetActive(false);
				lit = false;
			}
		}else{
			if(!litLeft){
				policeLeft.SetActive(true);
				policeRight.SetActive(false);
				litLeft= true;
			}else{
				policeRight.SetActive(true);
				policeLeft.SetActive(false);
				litRight = true;
				litLeft = false;
			}
		}
	}
	
	void FixedUpdate(){
		
		print("Speed of Vehicle" + vehicleSpeed);
		
		if (!gameManager.GetIsGamePaused () && !gameManager.crashed) {
			transform.Translate (Vector3.forward * vehicleSpeed * Time.deltaTime);
		}else {
			// While the game is paused or after a crash, the vehicle stands still and its sound is
			// stopped.
			if(specialVehicleSound.isPlaying){
				specialVehicleSound.Stop();
			}
		}
	}
	
	public void SlowDownCar(){
		// Same value as MoveCar's default slowSpeed.
		vehicleSpeed = 3;
	}
	
	public void StartCar(){
		vehicleSpeed = GetSpeed ();
	}
	
	public void StopCar(){
		vehicleSpeed = 0;
	}
	
	public void UpdateCurrentStateToNormal(){
		vehicleSpeed  = GetSpeed ();
	}
	
	/// <summary>
	/// Fixed speeds: ambulance 15, fire brigade 12, police 8, any other type 0.
	/// </summary>
	public int GetSpeed(){
		
		switch (currentVehicleType) {
			
		case SpecialVehicleType.SpecialVehicleType_Ambulance :
			return 15;
			
		case SpecialVehicleType.SpecialVehicleType_FireBrigade:
			return 12;
			
		case SpecialVehicleType.SpecialVehicleType_Police:
			return 8;
			
		default :
			return 0;
		
		}
			
	}
	
	void OnCollisionEnter(Collision other){
		if (other.collider.tag == "WallEnd") {
			gameObject.SetActive(false);
			scoreCounter = 0;
			isCollided = false;
		} else if (other.collider.tag == "LeftCar" || other.collider.tag == "RightCar"
			|| other.collider.tag == "FrontCar" || other.collider.tag == "BackCar") {
			
			// Unlike in MoveCar, this pushes and reports a crash without checking whether the game
			// has already crashed. isCollided is set afterwards and stays set until the vehicle
			// reaches the wall.
			if (!isCollided) {
				
				// GetSpeed returns the other car's cruising speed rather than its current speed,
				// so even a stopped car receives a push.
				int speed= other.collider.transform.GetComponent<MoveCar>().GetSpeed();
			
				other.rigidbody.constraints = RigidbodyConstraints.None;
				rigidbody.constraints = RigidbodyConstraints.None;
				// This vehicle's own impulse is half its mass times vehicleSpeed, e.g. mass 4 at
				// 15 gives 30.
				rigidbody.AddForce (transform.forward * rigidbody.mass /2 * vehicleSpeed, ForceMode.Impulse);
				other.rigidbody.AddForce (other.transform.forward * other.rigidbody.mass / 2 * ((speed>0) ? speed : 0), ForceMode.Impulse);
				gameManager.VehicleCrashed();
				
				StopCar ();
				other.transform.GetComponent<MoveCar> ().StopCar ();
				
				if(vehicleSmoke.activeInHierarchy){
					vehicleSmoke.SetActive(false);
				}
				
				isCollided = true;
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		if (!isPassed) {
			isPassed = true;
			scoreCounter++;
		}
	}
	
	void OnTriggerExit(Collider other){
		isPassed = false;
		
		// Same two-pass scoring as MoveCar, without raising any speed.
		if (scoreCounter == 2) {
			gameManager.UpdateScoreAndCheckForPower();
			scoreCounter = 0;
		}
	}
}
