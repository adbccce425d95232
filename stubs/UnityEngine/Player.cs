// Stand-in for the Unity engine (not Unity's code): the frame loop that the host drives (Player),
// time, input, stored prefs, random numbers, and the sign-in and leaderboard service stand-in.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// The host's side: runs frames, sets the next frame's touches and keys, loads and saves prefs.
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static int frameCount;
		public static bool quit;
		public static int leaderboardShows;

		public static void Frame (float seconds)
		{
			frameCount++;
			Time.real += seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.now += Time.deltaTime;
			if (Time.timeScale > 0) {
				Each ("FixedUpdate");
				Physics.Step (Time.deltaTime);
			}
			Each ("Update");
			RunStarts ();
			foreach (MonoBehaviour b in behaviours.ToArray ())
				b.Tick ();
			RunStarts ();
			Input.touches = new Touch[0];
			Input.keys.Clear ();
		}

		static void Each (string method)
		{
			RunStarts ();
			foreach (MonoBehaviour b in behaviours.ToArray ())
				if (b.started && b.enabled && b.gameObject.activeInHierarchy)
					b.Call (method);
		}

		// Start runs once, in the order the components were added, for enabled behaviours on active objects.
		static void RunStarts ()
		{
			for (bool any = true; any;) {
				any = false;
				for (int i = 0; i < behaviours.Count; i++) {
					MonoBehaviour b = behaviours [i];
					if (!b.started && b.awoken && b.enabled && b.gameObject.activeInHierarchy) {
						b.started = any = true;
						b.Call ("Start");
					}
				}
			}
		}

		public static void Touch (TouchPhase phase, float x, float y)
		{
			Input.touches = new Touch[] { new Touch { phase = phase, position = new Vector2 (x, y) } };
			Input.mousePosition = new Vector3 (x, y, 0);
		}

		public static void Key (KeyCode key)
		{
			Input.keys.Add (key);
		}

		public static void LoadPrefs (string path)
		{
			if (File.Exists (path))
				foreach (string line in File.ReadAllLines (path)) {
					string[] pair = line.Split ('=');
					PlayerPrefs.SetInt (pair [0], int.Parse (pair [1]));
				}
		}

		public static void SavePrefs (string path)
		{
			List<string> lines = new List<string> ();
			foreach (KeyValuePair<string, int> pair in PlayerPrefs.values)
				lines.Add (pair.Key + "=" + pair.Value);
			File.WriteAllLines (path, lines);
		}

		// Empties the scene and resets time, input, prefs and the counters, for the next test.
		public static void Clear ()
		{
			objects.Clear ();
			behaviours.Clear ();
			Physics.contacts.Clear ();
			PlayerPrefs.values.Clear ();
			Input.touches = new Touch[0];
			Input.keys.Clear ();
			Time.now = Time.real = Time.deltaTime = 0;
			Time.timeScale = 1;
			quit = false;
			leaderboardShows = 0;
		}
	}

	public static class Time
	{
		internal static double now, real;
		// Frame times add up with float rounding; a wait that is due within this is over.
		internal const double tolerance = 1e-5;
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)now; } }
		public static float timeSinceLevelLoad { get { return (float)now; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return touches.Length; } }

		public static bool GetMouseButtonDown (int button)
		{
			return button == 0 && touchCount > 0 && touches [0].phase == TouchPhase.Began;
		}

		public static bool GetKey (KeyCode key)
		{
			return keys.Contains (key);
		}
	}

	public static class PlayerPrefs
	{
		internal static readonly SortedDictionary<string, int> values = new SortedDictionary<string, int> ();

		public static int GetInt (string key)
		{
			int value;
			values.TryGetValue (key, out value);
			return value;
		}

		public static void SetInt (string key, int value)
		{
			values [key] = value;
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random ();

		public static int seed { set { generator = new System.Random (value); } }

		// Leaves out the maximum.
		public static int Range (int min, int max)
		{
			return max > min ? generator.Next (min, max) : min;
		}

		// Keeps the maximum.
		public static float Range (float min, float max)
		{
			return min + (max - min) * (float)(generator.Next (0, 1 << 24 | 1) / (double)(1 << 24));
		}
	}

	public static class Application
	{
		public static void Quit ()
		{
			Player.quit = true;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.Error.WriteLine (message);
		}
	}

	// The sign-in and leaderboard service stand-in: sign-in always succeeds, and the leaderboard
	// is only written out and counted for the host.
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser ();

		public static void ShowLeaderboardUI ()
		{
			Player.leaderboardShows++;
			Debug.Log ("leaderboard shown");
		}
	}

	public class LocalUser
	{
		public void Authenticate (Action<bool> callback)
		{
			callback (true);
		}
	}
}
