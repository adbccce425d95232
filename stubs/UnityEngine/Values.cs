// Stand-in for the Unity engine (not Unity's code): vectors, audio, renderers and materials.
// Nothing is drawn or heard; the state is kept so that the scripts and the host can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d)
		{
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator / (Vector3 a, float d)
		{
			return new Vector3 (a.x / d, a.y / d, a.z / d);
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * Math.Max (0, Math.Min (1, t));
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	// Plays from Play until Stop, or until a clip that does not loop has run its length.
	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		bool playing;
		double endsAt;

		public bool isPlaying { get { return playing && clip != null && (loop || Time.real < endsAt); } }

		public void Play ()
		{
			playing = true;
			endsAt = Time.real + (clip == null ? 0 : clip.length);
		}

		public void Stop ()
		{
			playing = false;
		}
	}

	public class AudioListener : Component
	{
	}

	public class Texture2D : Object
	{
	}

	public class Material : Object
	{
		public Texture2D mainTexture;
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2> ();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2> ();

		public Material ()
		{
		}

		public Material (Material source)
		{
			mainTexture = source.mainTexture;
			scales = new Dictionary<string, Vector2> (source.scales);
			offsets = new Dictionary<string, Vector2> (source.offsets);
		}

		public void SetTextureScale (string propertyName, Vector2 scale)
		{
			scales [propertyName] = scale;
		}

		public Vector2 GetTextureScale (string propertyName)
		{
			Vector2 scale;
			return scales.TryGetValue (propertyName, out scale) ? scale : new Vector2 (1, 1);
		}

		public void SetTextureOffset (string propertyName, Vector2 offset)
		{
			offsets [propertyName] = offset;
		}

		public Vector2 GetTextureOffset (string propertyName)
		{
			Vector2 offset;
			offsets.TryGetValue (propertyName, out offset);
			return offset;
		}
	}

	// material gives this renderer a copy of its shared material on first use, as Unity does.
	public class Renderer : Component
	{
		public Material sharedMaterial = new Material ();
		bool ownMaterial;

		public Material material {
			get {
				if (!ownMaterial)
					sharedMaterial = new Material (sharedMaterial);
				ownMaterial = true;
				return sharedMaterial;
			}
		}
	}
}
