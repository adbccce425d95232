// The host's part of what Unity would do: builds the scene that Unity would load, turns the
// player's typed commands into touches, keys and button presses, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using ELVEDOR.Common;
using static System.FormattableString;

/// <summary>
/// Keeps what Build makes so that Do and Screen can reach it: the camera object carries the pool,
/// game manager, touch input and camera shake, while the buttons and ads scripts sit on objects of
/// their own.
/// </summary>
public class Scene
{
	/// <summary>
	/// Seconds that each simulated frame stands for; every command runs whole frames of it, so wait
	/// 1 runs Math.Round (1 / 0.02) = 50 frames.
	/// </summary>
	public const float FrameTime = 0.02f;
	public GameObject camera;
	public GameManager manager;
	public MainScreenManager buttons;
	public PoolManager pool;
	public AdsHandler ads;
	public GameObject smoke;

	// The crossing spans -5 to 5 on x and z, seen from 50 above. Each direction keeps to its own
	// two lanes (PoolManager moves every second vehicle 2.5 or 2.3 to the side).
	public static Scene Build ()
	{
		Scene s = new Scene ();
		GameObject prefabs = new GameObject ("Prefabs");
		// Made inactive before anything is put under it, so the vehicle prefabs never wake their
		// scripts and are skipped by FindObjectsOfType, GameObject.Find and the physics pass;
		// clones made by Instantiate have no parent, so they are active and wake then.
		prefabs.SetActive (false);

		s.camera = new GameObject ("Main Camera") { tag = "MainCamera" };
		s.camera.transform.position = new Vector3 (0, 50, 0);
		s.camera.AddComponent<Camera> ();
		s.camera.AddComponent<AudioSource> ();
		// The camera is active, so each script here is woken (Awake, then OnEnable) as it is
		// added, in this order, before Wire and the settings below fill its fields.
		s.pool = s.camera.AddComponent<PoolManager> ();
		s.manager = s.camera.AddComponent<GameManager> ();
		s.camera.AddComponent<TouchInput> ();
		// Its Awake stores the resting place now, so the camera must already be at (0, 50, 0).
		s.camera.AddComponent<AnimateCam> ();

		new GameObject ("PlayerPrefrences").AddComponent<StoreData> ();
		GameObject environment = new GameObject ("EnviornmentListener");
		environment.AddComponent<AudioSource> ();
		environment.AddComponent<AudioListener> ();
		s.buttons = new GameObject ("ButtonsManager").AddComponent<MainScreenManager> ();
		s.ads = new GameObject ("AdsManager").AddComponent<AdsHandler> ();

		// Wire looks a widget up by name before making one, so fields of these scripts with the
		// same name, or names paired in sameWidget, end up sharing one object.
		Wire (s.manager);
		Wire (s.buttons);
		Wire (s.pool);
		// Wire fills no GameObject fields, so the panel is made here; it starts hidden.
		s.manager.tutorialPanel = new GameObject ("tutorialPanel");
		s.manager.tutorialPanel.SetActive (false);
		// A fresh sprite has alpha 1; this one starts at 0.
		s.manager.fadeOutTest.alpha = 0;
		s.manager.minSpeed = 6;
		s.manager.maxSpeed = 10;

		s.smoke = new GameObject ("Smoke") { tag = "Smoke" };
		s.smoke.AddComponent<Renderer> ();
		s.smoke.AddComponent<AnimateTileTexture> ();

		// In SpawnDirection order: left, front, right, back.
		Vector3[] spawns = { new Vector3 (-25, 0, -3.7f), new Vector3 (-3.7f, 0, 25), new Vector3 (25, 0, 3.5f), new Vector3 (3.5f, 0, -25) };
		// Index i gives both the point's place in spawnPointsArr and its SpawnDirection name, so
		// spawns must stay in that enum's order.
		s.pool.spawnPointsArr = new Transform[4];
		for (int i = 0; i < 4; i++) {
			GameObject point = new GameObject ("Spawn " + (SpawnDirection)i);
			point.transform.position = spawns [i];
			point.AddComponent<SpawnPoint> ();
			s.pool.spawnPointsArr [i] = point.transform;
		}
		s.pool.leftCarPool = new GameObject ("LeftCars").transform;
		s.pool.frontCarPool = new GameObject ("FrontCars").transform;
		s.pool.rightCarPool = new GameObject ("RightCars").transform;
		s.pool.backCarPool = new GameObject ("BackCars").transform;
		s.pool.specialVehicPool = new GameObject ("SpecialVehicles").transform;

		// A vehicle going straight across enters two strips; the walls end each direction's lanes.
		Box ("Strip", new Vector3 (-5, 0, 0), new Vector3 (0.2f, 2, 10));
		Box ("Strip", new Vector3 (5, 0, 0), new Vector3 (0.2f, 2, 10));
		Box ("Strip", new Vector3 (0, 0, -5), new Vector3 (10, 2, 0.2f));
		Box ("Strip", new Vector3 (0, 0, 5), new Vector3 (10, 2, 0.2f));
		// Walls are solid boxes, not triggers, so a vehicle meeting one gets OnCollisionEnter;
		// each lies 32 out, past the spawn points at 25.
		Box ("WallEnd", new Vector3 (32, 0, -2.5f), new Vector3 (1, 2, 5));
		Box ("WallEnd", new Vector3 (-2.5f, 0, -32), new Vector3 (5, 2, 1));
		Box ("WallEnd", new Vector3 (-32, 0, 2.5f), new Vector3 (1, 2, 5));
		Box ("WallEnd", new Vector3 (2.5f, 0, 32), new Vector3 (5, 2, 1));

		s.pool.carPrefab = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			// Car1 to Car5 start at speeds 6 to 10, the same span as minSpeed and maxSpeed above.
			GameObject car = Vehicle ("Car" + (i + 1), prefabs, "Lights");
			car.AddComponent<Renderer> ();
			car.AddComponent<MoveCar> ().startSpeed = 6 + i;
			s.pool.carPrefab [i] = car;
		}
		s.pool.specialVehiclePrefab = new GameObject[] {
			Vehicle ("Ambulance", prefabs, "AmbulanceLight"),
			Vehicle ("Police", prefabs, "PoliceLight_Left", "PoliceLight_Right"),
			Vehicle ("FireBrigade", prefabs, "Light_Left", "Light_Right")
		};
		foreach (GameObject vehicle in s.pool.specialVehiclePrefab)
			vehicle.AddComponent<SpecialVehicle> ();

		// One frame runs before the first screen is printed.
		Player.Frame (FrameTime);
		return s;
	}

	// GameManager's names for the widgets that MainScreenManager also moves.
	static readonly Dictionary<string, string> sameWidget = new Dictionary<string, string> {
		{ "tweenMainMenu", "mainMenuTween" }, { "tweenSoundPanel", "SoundButtonTween" },
		{ "tweenHelpPanel", "helpPanel" }, { "gameCenter", "gameCenterPanel" }
	};

	// One object per widget, named after its field; a named clip per clip field; four blank
	// textures per texture array.
	static void Wire (MonoBehaviour script)
	{
		// GetFields with no flags sees only public fields, so private widget fields stay unset.
		foreach (FieldInfo f in script.GetType ().GetFields ()) {
			// Exact UILabel and TweenPosition fields, and UISprite or any subclass such as
			// UIFilledSprite.
			if (f.FieldType == typeof(UILabel) || typeof(UISprite).IsAssignableFrom (f.FieldType) || f.FieldType == typeof(TweenPosition)) {
				string name;
				if (!sameWidget.TryGetValue (f.Name, out name))
					name = f.Name;
				// Find sees only active objects; a widget made here is active and has no parent.
				GameObject widget = GameObject.Find (name) ?? new GameObject (name);
				// Reuses the first script already on a shared object, otherwise adds one of the
				// field's type; if a shared name was first made for another widget type, SetValue
				// throws ArgumentException.
				f.SetValue (script, widget.GetComponent<MonoBehaviour> () ?? widget.AddComponent (f.FieldType));
			}
			else if (f.FieldType == typeof(AudioClip))
				f.SetValue (script, new AudioClip { name = f.Name, length = 1 });
			else if (f.FieldType == typeof(Texture2D[]))
				f.SetValue (script, new Texture2D[] { new Texture2D (), new Texture2D (), new Texture2D (), new Texture2D () });
		}
	}

	static void Box (string tag, Vector3 position, Vector3 size)
	{
		// Raycast (Ray, …) leaves out layer 2, so it never hits these boxes.
		GameObject box = new GameObject (tag) { tag = tag, layer = 2 };
		box.transform.position = position;
		BoxCollider collider = box.AddComponent<BoxCollider> ();
		collider.size = size;
		// Only strips are triggers, sending OnTriggerEnter and OnTriggerExit instead of collision
		// messages.
		collider.isTrigger = tag == "Strip";
	}

	// A prefab under the inactive holder: a body box, a taller box on a child that taps hit,
	// the light children and the smoke.
	static GameObject Vehicle (string name, GameObject prefabs, params string[] lights)
	{
		GameObject vehicle = new GameObject (name);
		vehicle.transform.parent = prefabs.transform;
		vehicle.AddComponent<Rigidbody> ();
		// Both colliders find the vehicle's Rigidbody, so the physics pass never pairs them with
		// each other and sends hits on either to the vehicle object.
		vehicle.AddComponent<BoxCollider> ().size = new Vector3 (1.6f, 1.2f, 4);
		vehicle.AddComponent<AudioSource> ();
		GameObject body = new GameObject ("Body");
		body.transform.parent = vehicle.transform;
		body.AddComponent<MeshCollider> ().size = new Vector3 (1.6f, 2, 4);
		new GameObject ("Light").transform.parent = vehicle.transform;
		foreach (string light in lights)
			new GameObject (light).transform.parent = vehicle.transform;
		new GameObject ("VehicleSmoke") { tag = "VehicleSmoke" }.transform.parent = vehicle.transform;
		return vehicle;
	}

	// One typed command; false when it is not one.
	public bool Do (string line)
	{
		string[] w = line.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float[] n = new float[w.Length];
		// n[0] stays 0 for the command word; a word that does not parse as an invariant-culture
		// number gives 0.
		for (int i = 1; i < w.Length; i++)
			float.TryParse (w [i], NumberStyles.Float, CultureInfo.InvariantCulture, out n [i]);
		switch (w.Length == 0 ? "" : w [0]) {
		case "press":
			// A handler that MainScreenManager declares, public or private, goes to the buttons
			// object; any other goes to the camera object, where SendMessage calls it on each of
			// its scripts that has it.
			bool onButtons = typeof(MainScreenManager).GetMethod (w [1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null;
			(onButtons ? buttons.gameObject : camera).SendMessage (w [1]);
			Player.Frame (FrameTime);
			return true;
		case "tap":
			// tap 400 400 is a Began then an Ended at pixel (400, 400), one frame each.
			Touch (TouchPhase.Began, n [1], n [2]);
			Touch (TouchPhase.Ended, n [1], n [2]);
			return true;
		case "swipe":
			Touch (TouchPhase.Began, n [1], n [2]);
			// swipe 400 400 0 50 begins at (400, 400), then moves and ends at (400, 450).
			Touch (TouchPhase.Moved, n [1] + n [3], n [2] + n [4]);
			Touch (TouchPhase.Ended, n [1] + n [3], n [2] + n [4]);
			return true;
		case "wait":
			// wait 0.5 runs 25 frames; wait 0.01 rounds 0.5 to even, 0, and runs none.
			for (int i = (int)Math.Round (n [1] / FrameTime); i > 0; i--)
				Player.Frame (FrameTime);
			return true;
		case "background":
		case "foreground":
			// FindObjectsOfType gives active objects only, so inactive ones miss the pause
			// message.
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType (typeof(GameObject)))
				go.SendMessage ("OnApplicationPause", w [0] == "background");
			Player.Frame (FrameTime);
			return true;
		case "escape":
			Player.Key (KeyCode.Escape);
			Player.Frame (FrameTime);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each touch phase gets its own frame, so a tap spans two frames and a swipe three.
	/// </summary>
	static void Touch (TouchPhase phase, float x, float y)
	{
		Player.Touch (phase, x, y);
		Player.Frame (FrameTime);
	}

	/// <summary>
	/// Only active objects are listed, since each list comes from FindObjectsOfType, and they
	/// appear in Player.objects order.
	/// </summary>
	public string Screen ()
	{
		StringBuilder s = new StringBuilder ();
		s.AppendLine (Invariant ($"time {Time.time:0.00} s, time scale {Time.timeScale}"));
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType (typeof(UILabel)))
			s.Append (label.gameObject.name + " \"" + label.text + "\"  ");
		s.AppendLine ().Append ("played forward:");
		foreach (TweenPosition tween in UnityEngine.Object.FindObjectsOfType (typeof(TweenPosition)))
			if (tween.direction == AnimationOrTween.Direction.Forward)
				s.Append (" " + tween.gameObject.name);
		s.AppendLine ().AppendLine ("tutorial panel " + (manager.tutorialPanel.activeSelf ? "on" : "off")
			+ ", game-center panel " + (buttons.gameCenterPanel.gameObject.activeSelf ? "on" : "off"));
		int muted = 0;
		foreach (AudioSource source in manager.allAudioSources)
			muted += source.mute ? 1 : 0;
		s.AppendLine (Invariant ($"sound \"{buttons.sound.spriteName}\", music \"{buttons.music.spriteName}\"; {muted} of {manager.allAudioSources.Length} sources muted; music {(camera.audio.isPlaying ? "playing" : "stopped")}"));
		s.AppendLine (Invariant ($"power {manager.currentPowerType}, freeze {manager.currentFreezeType}, clock {manager.clockDial.fillAmount:0.00}"));
		Camera view = camera.GetComponent<Camera> ();
		// The prefabs under the inactive holder are skipped, so only clones are listed.
		foreach (MoveCar car in UnityEngine.Object.FindObjectsOfType (typeof(MoveCar)))
			s.AppendLine (Vehicle (view, car.gameObject, car.currentCarState.ToString ()));
		foreach (SpecialVehicle vehicle in UnityEngine.Object.FindObjectsOfType (typeof(SpecialVehicle)))
			s.AppendLine (Vehicle (view, vehicle.gameObject, "speed " + vehicle.vehicleSpeed));
		Vector3 c = camera.transform.position;
		Vector2 offset = smoke.renderer.sharedMaterial.GetTextureOffset ("_MainTex");
		s.AppendLine (Invariant ($"camera {c.x:0.00},{c.y:0.00},{c.z:0.00}; flipbook offset {offset.x:0.00},{offset.y:0.00}"));
		s.AppendLine (Invariant ($"ads asked for {ads.adsAskedFor}, leaderboard shows {Player.leaderboardShows}, signed state {PlayerPrefs.GetInt ("SignedState")}"));
		if (Player.quit)
			s.AppendLine ("quit");
		return s.ToString ();
	}

	static string Vehicle (Camera view, GameObject vehicle, string state)
	{
		// With the camera at (0, 50, 0), the left spawn (-25, 0, -3.7) shows at 150,363; the
		// camera shake, while it runs, moves these by up to 3 pixels.
		Vector3 p = view.WorldToScreenPoint (vehicle.transform.position);
		return Invariant ($"vehicle {vehicle.tag} {vehicle.name} at {p.x:0},{p.y:0} {state}");
	}
}
