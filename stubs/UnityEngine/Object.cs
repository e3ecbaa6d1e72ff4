// Stand-in for Unity's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour). Unity is not on these machines; this keeps only the members the game's scripts
// call and runs them as Unity does, on the frame loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Destroyed objects compare equal to null, and creating, cloning, destroying and finding
	/// objects all go through Engine; each GameObject keeps its Transform at index 0 of its
	/// component list, which transform reads directly.
	/// </summary>
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal int id = ++lastId;
		static int lastId;

		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation);
		}

		/// <summary>Takes effect at the end of the frame; Destroy(null) does nothing.</summary>
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// The flag is set on a child object as readily as on a root one, whereas Unity honors
			// DontDestroyOnLoad only for root objects and warns otherwise.
			if (go != null)
				go.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.FindOne<T>();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindAll<T>();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keep;
		internal bool isAsset;
		internal bool hasRigidbody;
		string objectName;
		string objectTag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			objectName = name;
			isAsset = Engine.AssetMode;
			Engine.AddObject(this);
			AddComponent<Transform>();
		}

		public override string name
		{
			get { return objectName; }
			set { Engine.Rename(this, objectName, value); objectName = value; }
		}

		public string tag
		{
			get { return objectTag; }
			set { Engine.Retag(this, objectTag, value); objectTag = value; }
		}

		public int layer { get; set; }

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentTransform)
					if (!t.gameObject.active)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Engine.ActivationChanged(this, !was);
		}

		public T GetComponent<T>()
		{
			if (destroyed)
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			for (int i = 0; i < components.Count; i++)
				if (components[i] is T found)
					return found;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			if (c is Transform && components.Count > 0)
			{
				// A RectTransform takes the place of the plain Transform, as in Unity.
				Transform old = transform;
				((Transform)c).CopyFrom(old);
				components[0] = c;
				old.destroyed = true;
				return c;
			}
			components.Add(c);
			if (c is Rigidbody2D)
				hasRigidbody = true;
			Engine.AddComponent(c);
			return c;
		}

		public static GameObject Find(string name)
		{
			return Engine.FindByName(name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = Engine.FindByTag(tag, true);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.FindByTag(tag, false);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		internal Vector3 euler;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Children follow their parent's position; parent rotation and scale only matter when drawn.
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Quaternion rotation
		{
			get { return localRotation; }
			set { localRotation = value; }
		}

		/// <summary>
		/// Reads back exactly what was assigned or summed by Rotate, not a value derived from
		/// rotation, so (0, 0, -90) stays -90 where Unity would give 270, and assigning rotation
		/// leaves this unchanged.
		/// </summary>
		public Vector3 eulerAngles
		{
			get { return euler; }
			set { euler = value; localRotation = Quaternion.Euler(value); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in children)
				if (child.name == name)
					return child;
			return null;
		}

		/// <summary>Keeps the world position, as Unity's SetParent does by default.</summary>
		public void SetParent(Transform p)
		{
			Vector3 world = position;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null)
				p.children.Add(this);
			position = world;
		}

		public void SetSiblingIndex(int index)
		{
			// A root object returns here unchanged, whereas Unity would move it among the scene's
			// root objects.
			if (parentTransform == null)
				return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void Rotate(Vector3 eulers)
		{
			euler = euler + eulers;
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		internal void CopyFrom(Transform o)
		{
			localPosition = o.localPosition;
			localRotation = o.localRotation;
			euler = o.euler;
			localScale = o.localScale;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting this only flips the flag, whereas Unity calls OnEnable or OnDisable at once when
		/// the value changes on an active object.
		/// </summary>
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		internal bool isEnabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;
		[NonSerialized] internal Action update;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		/// <summary>Finds the method by name, private ones included.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			object routine = Engine.CallByName(this, methodName);
			return Engine.StartCoroutine(this, (IEnumerator)routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, co => co.name == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, co => routine != null && co.routine == routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, co => true);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	/// <summary>What Unity throws when a script reaches into a destroyed object.</summary>
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
