// Stand-in for Unity's built-in components: rendering, camera, animation and audio hold state only;
// 2D physics answers Linecast over 1x1 box colliders. Unity is not on these machines; this keeps
// only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class Font : Object
	{
	}

	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The enabled camera of the first active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		float PixelsPerUnit { get { return Engine.screenHeight / (2f * orthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * PixelsPerUnit + Engine.screenWidth / 2f, (p.y - c.y) * PixelsPerUnit + Engine.screenHeight / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - Engine.screenWidth / 2f) / PixelsPerUnit + c.x, (p.y - Engine.screenHeight / 2f) / PixelsPerUnit + c.y, p.z + c.z);
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		/// <summary>Host side: every trigger set, in order.</summary>
		public List<string> triggers = new List<string>();

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>Host side: a silent clip of the given length in seconds.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		[NonSerialized] float playingUntil = -1f;

		/// <summary>True for the clip's length after Play, in real time.</summary>
		public bool isPlaying { get { return clip != null && Engine.realTime < playingUntil; } }

		/// <summary>Prints one line for each clip started, as the host's way to hear it.</summary>
		public void Play()
		{
			playingUntil = clip == null ? -1f : Engine.realTime + clip.length;
			if (clip != null)
				Console.WriteLine("[sound] " + clip.name + " (pitch " + pitch.ToString("0.00", CultureInfo.InvariantCulture) + ")");
		}

		public void Stop()
		{
			if (isPlaying)
				Console.WriteLine("[sound] " + clip.name + " stopped");
			playingUntil = -1f;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	/// <summary>A 1x1 box centred on its object.</summary>
	public class BoxCollider2D : Collider2D
	{
	}

	public class Rigidbody2D : Component
	{
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;

		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics2D
	{
		/// <summary>
		/// The collider nearest the start whose box the segment passes strictly inside, among enabled
		/// colliders of active objects on the mask's layers; a point test when start equals end.
		/// </summary>
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			RaycastHit2D hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (Collider2D c in Engine.LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector3 p = c.transform.position;
				float enter = Enter(start, end, p.x - 0.5f, p.x + 0.5f, p.y - 0.5f, p.y + 0.5f);
				if (enter < best)
				{
					best = enter;
					hit.collider = c;
				}
			}
			return hit;
		}

		// Where along the segment (0..1) it enters the open box, or MaxValue when it never does.
		static float Enter(Vector2 s, Vector2 e, float minX, float maxX, float minY, float maxY)
		{
			float t0 = 0f, t1 = 1f;
			if (!Clip(s.x, e.x - s.x, minX, maxX, ref t0, ref t1) || !Clip(s.y, e.y - s.y, minY, maxY, ref t0, ref t1))
				return float.MaxValue;
			bool point = s.x == e.x && s.y == e.y;
			return point || t0 < t1 ? t0 : float.MaxValue;
		}

		static bool Clip(float p, float d, float min, float max, ref float t0, ref float t1)
		{
			if (d == 0f)
				return p > min && p < max;
			float a = (min - p) / d, b = (max - p) / d;
			if (a > b)
			{
				float swap = a;
				a = b;
				b = swap;
			}
			t0 = Math.Max(t0, a);
			t1 = Math.Min(t1, b);
			return t0 < t1;
		}
	}
}
