/*
 * Owns the vehicle pools and the spawn timer. Start creates the cars for four directions plus the
 * special vehicles, gives each direction its rotation, layer, lane mask and tags, and deactivates
 * them, so an inactive object counts as free. Update counts down a random interval, and each time
 * it runs out SpawnVehicles takes a random free vehicle for a random direction. It places that
 * vehicle at the direction's spawn point, alternating between the point and an offset slot, then
 * activates and configures it. Update also routes taps to the tutorial and to tap-to-continue, and
 * quits from the main menu on Escape.
 */
using UnityEngine;
using System.Collections;

public class PoolManager : MonoBehaviour
{
	//prefabs
	public GameObject[] carPrefab;
	public  GameObject smokePrefab;
	public  static GameObject smoke;
	public GameObject[] specialVehiclePrefab;
	
	//timers
	public bool spawning;
	public bool isSpecialVehicle;
	/// <summary>
	/// Seconds left until the next spawn; it counts down only while Time.timeScale is 1.
	/// </summary>
	public  float spawnTime;
	
	public int spawnScore;
	
	//parenting
	public Transform leftCarPool;
	public Transform rightCarPool;
	public Transform frontCarPool;
	public Transform backCarPool;
	public Transform specialVehicPool;
	public Transform spawnA;
	public Transform spawnB;
	public Transform spawnC;
	public Transform spawnD;
	/// <summary>
	/// Indexed by the integer value of SpawnDirection, so its order must match that enum.
	/// </summary>
	public Transform[] spawnPointsArr;
	private  GameObject[] specialVehicle ;
	
	//cars
	private GameObject[] lCars = new GameObject[10];
	private GameObject[] bCars = new GameObject[10];
	private GameObject[] fCars = new GameObject[10];
	private GameObject[] rCars = new GameObject[10];
	
	private GameManager manager;
	
	/// <summary>
	/// Indexed by SpawnDirection and by VehicleType.specialVehicle, so the order of these tags must
	/// match those enum values.
	/// </summary>
	private string[] tagArray; 
	
	public int numberOfCars = 10;
	
	/// <summary>
	/// Integer value of the last direction spawned, which the next direction always differs from.
	/// Starting at 1 keeps the direction with value 1 out of the first pick.
	/// </summary>
	public int preDirection = 1;
	
	public float minSpawnTime;
	
	private TouchInput touchInputScript;
	
	//Textures

	public Texture2D[] car1Textures ;
	public Texture2D[] car2Textures ;
	public Texture2D[] car3Textures ;
	public Texture2D[] car4Textures ;
	public Texture2D[] car5Textures ;
	public Texture2D[] scooterTextures;

	void Start ()
	{
		touchInputScript = transform.GetComponent<TouchInput>();
		tagArray = new string[]{ "LeftCar", "FrontCar", "RightCar", "BackCar", "SpecialVehicle"};
		spawnScore = 6;
		specialVehicle = new GameObject[3];
		manager = transform.GetComponent<GameManager> ();
		minSpawnTime = .6f;
		int type  = 0; 
		// type cycles 0 to 4, so carPrefab needs at least five entries. With ten cars, each
		// direction gets two of each prefab, in the same order in all four pools.
		for (int i = 0; i < numberOfCars; i++) {
			if(type == 5){
				type = 0;
			}
			lCars [i] = Instantiate (carPrefab [type]) as GameObject;
			rCars [i] = Instantiate (carPrefab [type]) as GameObject;
			fCars [i] = Instantiate (carPrefab [type]) as GameObject;
			bCars [i] = Instantiate (carPrefab [type]) as GameObject;
			type++;
		}
		// specialVehicle has three slots, and GetObject scans all three.
		for(int i=0;i < specialVehiclePrefab.Length;i++){
			specialVehicle[i] = Instantiate(specialVehiclePrefab[i])as GameObject;
			specialVehicle[i].transform.parent = specialVehicPool.transform;
			specialVehicle[i].transform.tag = "SpecialVehicle";
		}
		
		// FindObjectsOfType returns only active objects, so this runs while every pooled vehicle
		// is still active, to include their AudioSources.
		manager.allAudioSources = FindObjectsOfType(typeof (AudioSource)) as AudioSource[];
		
		for (int i=0; i<specialVehiclePrefab.Length; i++) {
			specialVehicle [i].SetActive (false);
		}
		
		foreach (GameObject lCar in lCars) {
			lCar.transform.parent = leftCarPool.transform;
			lCar.transform.localEulerAngles = new Vector3(0, 90, 0);
			// Each direction's mask is the bit of its own layer: 256 is 1<<8 for layer 8, 1024 is
			// layer 10, 512 is layer 9 and 2048 is layer 11. MoveCar raycasts with this mask, so
			// cars see only their own lane, and the mesh collider child gets its own short tag.
			lCar.GetComponent<MoveCar>().maskValue = 256;
			lCar.layer = 8;
			lCar.transform.tag = "LeftCar";
			lCar.GetComponentInChildren<MeshCollider>().transform.tag = "LCar";
			lCar.SetActive (false);
		}
		foreach (GameObject rCar in rCars) {
			rCar.transform.parent = rightCarPool.transform;
			rCar.transform.localEulerAngles = new Vector3(0, -90, 0);
			rCar.GetComponent<MoveCar>().maskValue = 1024;
			rCar.layer = 10;
			rCar.transform.tag = "RightCar";
			rCar.GetComponentInChildren<MeshCollider>().transform.tag = "RCar";
			rCar.SetActive (false);
		}
		foreach (GameObject bCar in bCars) {
			bCar.transform.parent = backCarPool.transform;
			bCar.transform.localEulerAngles = new Vector3(0, 0, 0);
			bCar.GetComponent<MoveCar>().maskValue = 512;
			bCar.layer = 9;
			bCar.transform.tag = "BackCar";
			bCar.GetComponentInChildren<MeshCollider>().transform.tag = "BCar";
			bCar.SetActive (false);
		}
		foreach (GameObject fCar in fCars) {
			fCar.transform.parent = frontCarPool.transform;
			fCar.transform.localEulerAngles = new Vector3(0, 180, 0);
			fCar.GetComponent<MoveCar>().maskValue =2048;
			fCar.layer = 11;
			fCar.transform.tag = "FrontCar";
			fCar.GetComponentInChildren<MeshCollider>().transform.tag = "FCar";
			fCar.SetActive (false);
		}
	}
	
	
	
	/// <summary>
	/// Random float between minSpawnTime (0.6 after Start) and 1.2 seconds.
	/// </summary>
	private float GetSpawnTime ()
	{   
		return Random.Range(minSpawnTime,1.2f);
	}	
	
	void Update ()
	{	
		if (manager.isMainMenu && Input.GetKey(KeyCode.Escape)){
			Application.Quit();
		}
		
		if (Input.GetMouseButtonDown (0)) {
			// Taps go to the tutorial while its stored flag is 0 or help was opened, and only
			// while its panel is shown.
			if(manager.data.GetTutorial() == 0 || manager.tutorialHelp){
				if(manager.tutorialPanel.activeInHierarchy){
					touchInputScript.TouchForTutorial();
				}
			}
		}
		
		if (Input.GetMouseButtonDown (0)&& manager.isTouchToContinue) {
			manager.isTouchToContinue = false;
			manager.GetTapToContinue();
		}
		
		 
		if (!manager.GetIsGamePaused ()) {
			if(Time.timeScale == 1.0f){
				// Skipping the countdown when timeScale is not 1 holds spawning while time runs
				// slowed or stopped.
				spawnTime -= Time.deltaTime;
			}
			
			// While spawning is cancelled the timer is held at -1, so the first frame after
			// cancelSpawn clears spawns at once.
			if (manager.cancelSpawn) {
				CancelInvoke("SpawnTimer");
				spawnTime = -1;
				spawning = false;
			}
			
			// When the timer runs out it is reloaded with a fresh random interval, and exactly one
			// vehicle spawns this frame.
			if (spawnTime < 0 && !manager.cancelSpawn) {
				
				spawning = true;
				spawnTime = GetSpawnTime ();
			}
			if(spawning){
				SpawnVehicles(GetRandomDirection(),false);
				spawning = false;
			}
		}
	}
	
	private int GetRandomIndex (int count)
	{
		return Random.Range (0, count);
	} 

	/// <summary>
	/// Collects the indices of inactive vehicles in the pool for the tag and returns one of them at
	/// random. It returns null when every vehicle in that pool is active, and also for an unknown
	/// tag.
	/// </summary>
	private GameObject GetObject (string carTag)
	{
		ArrayList list = new ArrayList ();
		switch (carTag) {
		case "LeftCar":
			for (int i=0; i<numberOfCars ; i++) {
				if (!lCars [i].activeSelf) {
					list.Add (i);
				}
			}
			if (list.Count == 0) {
				return null;
			}
			return lCars [((int)list[GetRandomIndex(list.Count)])].gameObject;
			
		case "BackCar":
			for (int i=0; i<numberOfCars ; i++) {
				if (!bCars [i].activeSelf) {
					list.Add (i);
				}
			}
			if (list.Count == 0) {
				return null;
			}
			return bCars [((int)(list[GetRandomIndex(list.Count)]))].gameObject;
			
		case "RightCar":
			for (int i=0; i<numberOfCars ; i++) {
				if (!rCars [i].activeSelf) {
					list.Add (i);
				}
			}
			if (list.Count == 0) {
				return null;
			}
			return rCars [((int)(list[GetRandomIndex(list.Count)]))].gameObject;
			
		case "FrontCar":
			for (int i=0; i<numberOfCars ; i++) {
				if (!fCars [i].activeSelf) {
					list.Add (i);
				}
			}
			if (list.Count == 0) {
				return null;
			}
			return fCars [((int)(list[GetRandomIndex(list.Count)]))].gameObject;
			
		case "SpecialVehicle":
			for (int i=0; i<3; i++) {
				if (!specialVehicle [i].activeSelf) {
					list.Add (i);
				}
			}
			if (list.Count == 0) {
				return null;
			}
			return specialVehicle [((int)(list[GetRandomIndex(list.Count)]))].gameObject;
		}
		return null;
	}
	
	/// <summary>
	/// Random.Range with ints excludes 13, so 0..12 mod 4 gives index 0 from four values and 1, 2
	/// and 3 from three values each; each texture array needs at least four entries.
	/// </summary>
	private int GetRandomTexture(){
		return Random.Range(0,13)%4;
	}
 
	public void SpawnVehicles (SpawnDirection direction,bool isSpecialVehicle)
	{  
		int carTexture = GetRandomTexture();
		// Special vehicles come from their own pool but still use the spawn point of the chosen
		// direction.
		GameObject vehicle = isSpecialVehicle ? GetObject (tagArray [(int)VehicleType.specialVehicle]) :GetObject (tagArray [(int)direction]); 
		Transform spawnPoint = spawnPointsArr [(int)direction];
		SpawnPoint spawnHelp = spawnPoint.GetComponent<SpawnPoint> ();
		
		// With no free vehicle, nothing spawns this tick.
		if (vehicle != null) {
			// A frozen direction gets no spawn. This compares FreezeType and SpawnDirection by
			// integer value, so both enums must share numbering; the vehicle simply stays inactive
			// and free.
			if (manager.currentFreezeType != FreezeType.FreezeType_None) {
				if((int)direction == (int)manager.currentFreezeType){
					return;
				}
			}
			
			// While any power is active, special vehicles are held back the same way.
			if(manager.currentPowerType != PowerType.PowerType_None){
				if(isSpecialVehicle){
					return;
				}
			}
			
			// Spawns alternate per point. The first goes on the point itself, the next is shifted
			// 2.5 or 2.3 units along the lane axis (x for front and back, z for left and right),
			// and then isFirst flips back. A new texture is applied only on the shifted spawns.
			if (!spawnHelp.isFirst) {
				vehicle.transform.position = spawnPoint.transform.position;
				spawnHelp.isFirst = true;
			} else {
				
				if (direction == SpawnDirection.front ) {
					vehicle.transform.position = new Vector3 (spawnPoint.transform.position.x + 2.5f, spawnPoint.transform.position.y, spawnPoint.transform.position.z);
				} else if(direction == SpawnDirection.back) {
					vehicle.transform.position = new Vector3 (spawnPoint.transform.position.x - 2.3f, spawnPoint.transform.position.y, spawnPoint.transform.position.z);
				}else if(direction == SpawnDirection.left){
					vehicle.transform.position = new Vector3 (spawnPoint.transform.position.x , spawnPoint.transform.position.y, spawnPoint.transform.position.z + 2.5f);
				}else{
					vehicle.transform.position = new Vector3 (spawnPoint.transform.position.x , spawnPoint.transform.position.y, spawnPoint.transform.position.z - 2.3f);
				}
				spawnHelp.isFirst = false;
				
				// Prefabs are recognised by Unity's clone name, so a renamed prefab or instance
				// keeps its old texture.
				if(vehicle.name == "Car1(Clone)"){
					vehicle.renderer.material.mainTexture = car1Textures[carTexture];
				}else if(vehicle.name == "Car2(Clone)"){
					vehicle.renderer.material.mainTexture = car2Textures[carTexture];
				}else if(vehicle.name == "Car3(Clone)"){
					vehicle.renderer.material.mainTexture = car3Textures[carTexture];
				}else if(vehicle.name == "Car4(Clone)"){
					vehicle.renderer.material.mainTexture = car4Textures[carTexture];
				}else if(vehicle.name == "Car5(Clone)"){
					vehicle.renderer.material.mainTexture = car5Textures[carTexture];
				}else if(vehicle.name == "Scooter(Clone)"){
					vehicle.renderer.material.mainTexture = scooterTextures[carTexture];
				}
			}
			
			// SpecialVehicle's Start runs after this activation, before the first Update, so it
			// sees the type set below.
			vehicle.SetActive (true);
			
			if(isSpecialVehicle){
				
				SpecialVehicle spVehicle = vehicle.GetComponent<SpecialVehicle>();
				// The type is decided by clone name; an unmatched name keeps the previous type,
				// and StartCar takes that type's speed.
				if(vehicle.name == "Ambulance(Clone)"){
					spVehicle.currentVehicleType = SpecialVehicleType.SpecialVehicleType_Ambulance;
				}else if(vehicle.name == "Police(Clone)"){
					spVehicle.currentVehicleType = SpecialVehicleType.SpecialVehicleType_Police;
				}else if(vehicle.name == "FireBrigade(Clone)"){
					spVehicle.currentVehicleType = SpecialVehicleType.SpecialVehicleType_FireBrigade;
				}
				spVehicle.StartCar();
				
				// Special vehicles get the same rotation, layer and lane mask as the pooled cars
				// of that direction, so cars in the lane detect them with their ray.
				switch (direction) {
				case SpawnDirection.front :
					vehicle.transform.localEulerAngles = new Vector3(0, 180, 0);
					vehicle.GetComponent<SpecialVehicle>().maskValue =2048;
					vehicle.layer = 11;
					break;
				case SpawnDirection.left :
					vehicle.transform.localEulerAngles = new Vector3(0, 90, 0);
					vehicle.GetComponent<SpecialVehicle>().maskValue = 256;
					vehicle.layer = 8;
					break;
				case SpawnDirection.right :
					vehicle.transform.localEulerAngles = new Vector3(0, -90, 0);
					vehicle.GetComponent<SpecialVehicle>().maskValue = 1024;
					vehicle.layer = 10;
					break;
				case SpawnDirection.back :
					vehicle.transform.localEulerAngles = new Vector3(0, 0, 0);
					vehicle.GetComponent<SpecialVehicle>().maskValue = 512;
					vehicle.layer = 9;
					break;
				}
			}else{
				MoveCar car = vehicle.GetComponent<MoveCar>();
				car.lightCar.SetActive(false);
				car.vehicleSmoke.SetActive(false);
				// Under the slow-down power a new car enters Slow without its speed values being
				// reset; otherwise SetSpeed restores startSpeed.
				if(manager.currentPowerType == PowerType.PowerType_SlowDown){
					car.SlowDownCar();
				}else{
					car.SetCarState(CarState.Normal);
					car.SetSpeed();
				}
				// Cleared so that a reused car can stop behind traffic again.
				car.isStateFastToNormal = false;
			}
		}
	}
	
	/// <summary>
	/// Random.Range(0,100) yields 0..99: left takes 0..25 (26 values), right 26..50 and front
	/// 51..75 (25 each), and back 76..99 (24). A pick that matches previous is redrawn, so the loop
	/// ends once a different direction comes up.
	/// </summary>
	private SpawnDirection GenerateRandom(int previous){
		
		SpawnDirection randomType;
		do{
			int rand = Random.Range(0,100);
			
			randomType = rand >= 0 && rand <= 25 ? SpawnDirection.left  : ( rand > 25 && rand <= 50 ? SpawnDirection.right
			             : ( rand > 50 && rand <= 75 ? SpawnDirection.front : SpawnDirection.back));
			
		}while( (int)randomType == previous);
		return randomType;
	}
	
	/// <summary>
	/// Stores the pick as the new previous, so no direction is chosen twice in a row.
	/// </summary>
	public SpawnDirection GetRandomDirection(){
		
		SpawnDirection spawnType = GenerateRandom(preDirection);
		
		preDirection=  (int)spawnType;
		return spawnType;
	}
}
