// Stand-in for the Unity engine (not Unity's code): objects, components, the transform and the
// MonoBehaviour life cycle, written from what the game's scripts call. Player runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		public static implicit operator bool (Object o)
		{
			// True for any non-null object; Unity also gives false for a destroyed object, which
			// this stub has no way to make.
			return o != null;
		}

		// Clones a GameObject with its children and components; the clone has no parent.
		public static Object Instantiate (Object original)
		{
			// Only a GameObject can be cloned here, anything else fails the cast; Unity also
			// clones a component by cloning its object.
			GameObject copy = ((GameObject)original).Clone (null);
			copy.name = original.name + "(Clone)";
			if (copy.activeInHierarchy)
				copy.Switch (true);
			return copy;
		}

		// Active objects (or components on active objects) of the type, in an array of that type.
		public static Object[] FindObjectsOfType (Type type)
		{
			List<Object> found = new List<Object> ();
			foreach (GameObject go in Player.objects) {
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType (go))
					found.Add (go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType (c))
						found.Add (c);
			}
			Object[] result = (Object[])Array.CreateInstance (type, found.Count);
			found.CopyTo (result);
			return result;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			Add (new Transform (), false);
			Player.objects.Add (this);
		}

		public Transform transform { get { return (Transform)components [0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }

		public void SetActive (bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Switch (!was);
		}

		// Wakes or stops the behaviours below this object, which has just become active or inactive.
		internal void Switch (bool on)
		{
			foreach (Component c in components.ToArray ()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && on)
					b.Activate ();
				else if (b != null)
					b.Deactivate ();
			}
			foreach (Transform child in transform.children.ToArray ())
				if (child.gameObject.active)
					child.gameObject.Switch (on);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			return (T)Add (new T (), true);
		}

		public Component AddComponent (Type type)
		{
			return Add ((Component)Activator.CreateInstance (type), true);
		}

		Component Add (Component c, bool wake)
		{
			c.gameObject = this;
			components.Add (c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				Player.behaviours.Add (b);
				if (wake && activeInHierarchy)
					b.Activate ();
			}
			return c;
		}

		public T GetComponent<T> () where T : Component
		{
			foreach (Component c in components)
				if (c is T)
					return (T)c;
			return null;
		}

		public T GetComponentInChildren<T> () where T : Component
		{
			if (!activeInHierarchy)
				return null;
			T found = GetComponent<T> ();
			foreach (Transform child in transform.children)
				if (found == null)
					found = child.gameObject.GetComponentInChildren<T> ();
			return found;
		}

		// Calls the method, private ones too, on each MonoBehaviour of this object that has it.
		public void SendMessage (string methodName, object value = null)
		{
			// A message that no script has does nothing here; Unity's SendMessage logs an error by
			// default when nothing receives it.
			foreach (Component c in components.ToArray ()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
					b.Call (methodName, value == null ? new object[0] : new object[] { value });
			}
		}

		public static GameObject Find (string name)
		{
			return Newest (go => go.name == name);
		}

		public static GameObject FindGameObjectWithTag (string tag)
		{
			// Any tag string works here, and one that no object has gives null; Unity throws for a
			// tag that is not defined.
			return Newest (go => go.tag == tag);
		}

		static GameObject Newest (Predicate<GameObject> match)
		{
			for (int i = Player.objects.Count - 1; i >= 0; i--)
				if (Player.objects [i].activeInHierarchy && match (Player.objects [i]))
					return Player.objects [i];
			return null;
		}

		internal GameObject Clone (Transform parent)
		{
			GameObject copy = new GameObject (name) { tag = tag, layer = layer, active = active };
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localEulerAngles = transform.localEulerAngles;
			foreach (Component c in components) {
				if (c is Transform)
					continue;
				Component twin = (Component)Activator.CreateInstance (c.GetType ());
				for (Type t = c.GetType (); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue (twin, f.GetValue (c));
				copy.Add (twin, false);
			}
			foreach (Transform child in transform.children)
				child.gameObject.Clone (copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T> ();
		}
	}

	// Position and rotation about y, the only rotation the game uses.
	public class Transform : Component
	{
		public Vector3 localPosition;
		float yaw;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();

		// Keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				float worldYaw = WorldYaw;
				bool was = gameObject.activeInHierarchy;
				if (parentTransform != null)
					parentTransform.children.Remove (this);
				parentTransform = value;
				if (value != null)
					value.children.Add (this);
				position = world;
				yaw = worldYaw - (value == null ? 0 : value.WorldYaw);
				if (was != gameObject.activeInHierarchy)
					gameObject.Switch (!was);
			}
		}

		// A direct child by name, active or not.
		public Transform Find (string name)
		{
			// Only a direct child's name; Unity's Find also takes a path through children.
			return children.Find (child => child.name == name);
		}

		float WorldYaw { get { return yaw + (parentTransform == null ? 0 : parentTransform.WorldYaw); } }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.TransformDirection (localPosition); }
			set { localPosition = parentTransform == null ? value : Turn (value - parentTransform.position, -parentTransform.WorldYaw); }
		}

		public Vector3 localEulerAngles {
			get { return new Vector3 (0, yaw, 0); }
			// Keeps only y; x and z are dropped, unlike Unity's full rotation.
			set { yaw = value.y; }
		}

		public Vector3 forward { get { return TransformDirection (Vector3.forward); } }

		public Vector3 TransformDirection (Vector3 direction)
		{
			return Turn (direction, WorldYaw);
		}

		public void Translate (Vector3 translation)
		{
			position = position + TransformDirection (translation);
		}

		static Vector3 Turn (Vector3 v, float degrees)
		{
			double r = degrees * Math.PI / 180;
			float cos = (float)Math.Cos (r), sin = (float)Math.Sin (r);
			return new Vector3 (v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Component
	{
		class Invocation
		{
			public string method;
			public double at;
			public float rate;
		}

		class Routine
		{
			public IEnumerator body;
			public double until;
			public int frame;
		}

		static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo> ();
		readonly List<Invocation> invokes = new List<Invocation> ();
		readonly List<Routine> routines = new List<Routine> ();
		bool isEnabled = true;
		internal bool awoken, started;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy)
					Call (value ? "OnEnable" : "OnDisable");
			}
		}

		internal void Activate ()
		{
			if (!awoken) {
				awoken = true;
				Call ("Awake");
			}
			if (isEnabled)
				Call ("OnEnable");
		}

		internal void Deactivate ()
		{
			if (isEnabled)
				Call ("OnDisable");
			routines.Clear ();
		}

		// Calls a method of this script by name, private ones too; null when it has none.
		internal object Call (string method, params object[] args)
		{
			Tuple<Type, string, int> key = Tuple.Create (GetType (), method, args.Length);
			MethodInfo m;
			if (!methods.TryGetValue (key, out m)) {
				for (Type t = GetType (); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == method && candidate.GetParameters ().Length == args.Length)
							m = candidate;
				methods [key] = m;
			}
			try {
				return m == null ? null : m.Invoke (this, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		public void Invoke (string methodName, float time)
		{
			InvokeRepeating (methodName, time, -1);
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			invokes.Add (new Invocation { method = methodName, at = Time.now + time, rate = repeatRate });
		}

		public void CancelInvoke (string methodName)
		{
			invokes.RemoveAll (i => i.method == methodName);
		}

		public void StartCoroutine (IEnumerator routine)
		{
			Routine r = new Routine { body = routine };
			routines.Add (r);
			Step (r);
		}

		public void StartCoroutine (string methodName)
		{
			StartCoroutine ((IEnumerator)Call (methodName));
		}

		void Step (Routine r)
		{
			if (!r.body.MoveNext ()) {
				routines.Remove (r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.until = Time.now + (wait == null ? 0 : wait.seconds);
			r.frame = Player.frameCount;
		}

		// Runs the invokes that are due and resumes the coroutines whose wait is over.
		internal void Tick ()
		{
			foreach (Invocation i in invokes.ToArray ()) {
				if (i.at > Time.now + Time.tolerance || !invokes.Contains (i))
					continue;
				if (i.rate < 0)
					invokes.Remove (i);
				else
					i.at += i.rate;
				Call (i.method);
			}
			foreach (Routine r in routines.ToArray ())
				if (r.frame < Player.frameCount && r.until <= Time.now + Time.tolerance && routines.Contains (r))
					Step (r);
		}

		public static void print (object message)
		{
			Debug.Log (message);
		}
	}
}
