// Stand-in for the Unity engine (not Unity's code): box colliders turned about y, raycasts with
// layer masks, collision and trigger messages, impulses, and a plain top-down camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Impulse = 1 }

	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

	public struct LayerMask
	{
		int mask;

		public static implicit operator int (LayerMask layerMask)
		{
			return layerMask.mask;
		}

		public static implicit operator LayerMask (int value)
		{
			return new LayerMask { mask = value };
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	// A box (center, size) in its object's frame.
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = new Vector3 (1, 1, 1);
		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody> () != null)
						return t.GetComponent<Rigidbody> ();
				return null;
			}
		}

		// The world box: the object's position, its box turned with it about y.
		internal void Bounds (out float[] min, out float[] max)
		{
			Vector3 c = transform.position + transform.TransformDirection (center);
			Vector3 x = transform.TransformDirection (new Vector3 (size.x / 2, 0, 0));
			Vector3 z = transform.TransformDirection (new Vector3 (0, 0, size.z / 2));
			// The turned box is widened to the upright box that holds it, so a 2 by 2 box turned
			// 45 degrees spans about 2.83 each way, where Unity tests the turned box itself.
			float hx = Math.Abs (x.x) + Math.Abs (z.x), hz = Math.Abs (x.z) + Math.Abs (z.z);
			min = new float[] { c.x - hx, c.y - size.y / 2, c.z - hz };
			max = new float[] { c.x + hx, c.y + size.y / 2, c.z + hz };
		}
	}

	public class BoxCollider : Collider
	{
	}

	/// <summary>
	/// Used as a box of its size; Unity's MeshCollider has no size and takes its shape from a mesh.
	/// </summary>
	public class MeshCollider : Collider
	{
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;
		Vector3 velocity;

		public void AddForce (Vector3 force, ForceMode mode)
		{
			// The mode is ignored, so every call acts as an impulse, velocity += force / mass.
			velocity = velocity + force / mass;
		}

		// Moves by the velocity, which dies out within about a second.
		internal void Move (float deltaTime)
		{
			// No gravity acts here; a Unity rigidbody falls by default.
			transform.position = transform.position + velocity * deltaTime;
			velocity = velocity * Math.Max (0, 1 - 5 * deltaTime);
			if (Math.Abs (velocity.x) + Math.Abs (velocity.y) + Math.Abs (velocity.z) < 0.01f)
				velocity = Vector3.zero;
		}
	}

	// What one side of a collision is told of the other side.
	public class Collision
	{
		public Collider collider;

		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
	}

	public static class Physics
	{
		internal static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>> ();

		static List<Collider> Colliders ()
		{
			List<Collider> all = new List<Collider> ();
			foreach (GameObject go in Player.objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider)
							all.Add ((Collider)c);
			return all;
		}

		// The nearest box in reach on a layer of the mask, leaving out boxes that hold the origin.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit ();
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			foreach (Collider c in Colliders ()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float[] min, max;
				c.Bounds (out min, out max);
				float near = 0, far = distance;
				bool inside = true;
				for (int a = 0; a < 3; a++) {
					inside &= o [a] > min [a] && o [a] < max [a];
					if (Math.Abs (d [a]) < 1e-6f) {
						if (o [a] < min [a] || o [a] > max [a])
							far = -1;
						continue;
					}
					float t1 = (min [a] - o [a]) / d [a], t2 = (max [a] - o [a]) / d [a];
					near = Math.Max (near, Math.Min (t1, t2));
					far = Math.Min (far, Math.Max (t1, t2));
				}
				if (!inside && near <= far) {
					distance = near;
					hitInfo.collider = c;
				}
			}
			return hitInfo.collider != null;
		}

		// Every layer but 2, "Ignore Raycast".
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast (ray.origin, ray.direction, out hitInfo, distance, ~4);
		}

		static bool Overlap (Collider a, Collider b)
		{
			float[] aMin, aMax, bMin, bMax;
			a.Bounds (out aMin, out aMax);
			b.Bounds (out bMin, out bMax);
			for (int i = 0; i < 3; i++)
				if (aMax [i] <= bMin [i] || bMax [i] <= aMin [i])
					return false;
			return true;
		}

		// Moves the bodies, then tells each side of the pairs that began or stopped overlapping.
		internal static void Step (float deltaTime)
		{
			foreach (GameObject go in Player.objects.ToArray ())
				if (go.activeInHierarchy && go.rigidbody != null)
					go.rigidbody.Move (deltaTime);
			List<Collider> all = Colliders ();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>> ();
			List<Tuple<Collider, Collider>> entered = new List<Tuple<Collider, Collider>> ();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Rigidbody a = all [i].attachedRigidbody, b = all [j].attachedRigidbody;
					// Overlapping bodies only get messages; nothing pushes them apart, unlike
					// Unity.
					if (a == b || !Overlap (all [i], all [j]))
						continue;
					Tuple<Collider, Collider> pair = Tuple.Create (all [i], all [j]);
					now.Add (pair);
					if (!contacts.Contains (pair))
						entered.Add (pair);
				}
			List<Tuple<Collider, Collider>> left = new List<Tuple<Collider, Collider>> ();
			foreach (Tuple<Collider, Collider> pair in contacts)
				if (!now.Contains (pair) && all.Contains (pair.Item1) && all.Contains (pair.Item2))
					left.Add (pair);
			contacts = now;
			foreach (Tuple<Collider, Collider> pair in entered) {
				bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
				Send (pair.Item1, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)pair.Item2 : new Collision { collider = pair.Item2 });
				Send (pair.Item2, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)pair.Item1 : new Collision { collider = pair.Item1 });
			}
			// No OnCollisionExit is sent, unlike Unity.
			foreach (Tuple<Collider, Collider> pair in left)
				if (pair.Item1.isTrigger || pair.Item2.isTrigger) {
					Send (pair.Item1, "OnTriggerExit", pair.Item2);
					Send (pair.Item2, "OnTriggerExit", pair.Item1);
				}
		}

		static void Send (Collider c, string message, object other)
		{
			GameObject target = c.attachedRigidbody != null ? c.attachedRigidbody.gameObject : c.gameObject;
			if (target.activeInHierarchy)
				target.SendMessage (message, other);
		}
	}

	// Looks straight down; screen pixel (x, y) is world (x, z) around the camera, 10 pixels a unit,
	// on an 800 by 800 screen.
	public class Camera : Component
	{
		const float pixelsPerUnit = 10, half = 400;
		public float nearClipPlane = 0.3f;

		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag ("MainCamera");
				return go != null ? go.GetComponent<Camera> () : null;
			}
		}

		public Ray ScreenPointToRay (Vector3 position)
		{
			Vector3 p = transform.position;
			return new Ray (new Vector3 (p.x + (position.x - half) / pixelsPerUnit, p.y, p.z + (position.y - half) / pixelsPerUnit), new Vector3 (0, -1, 0));
		}

		public Vector3 WorldToScreenPoint (Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3 (half + (position.x - p.x) * pixelsPerUnit, half + (position.z - p.z) * pixelsPerUnit, p.y - position.y);
		}
	}
}
