// Stand-in for Unity's player loop (Awake, Start, Update, coroutines, Invoke, triggers, deferred
// Destroy, scene loads) and, in the class Engine, the host side that example/ and tests/ drive:
// scene registry, frame steps, input, seed and data folder. Unity is not on these machines; this is
// not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime;
		internal Coroutine waitFor;
	}

	public static class Engine
	{
		/// <summary>
		/// Each Step advances time by exactly this amount, times timeScale, whatever the host's
		/// clock does. Unity's deltaTime instead follows the real length of each frame.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		/// <summary>While true, new GameObjects are prefabs: outside the scene, never awoken.</summary>
		public static bool AssetMode;
		public static string SceneName { get; private set; }
		/// <summary>Every exception a script threw and every engine error, as Unity's console shows them.</summary>
		public static readonly List<string> Errors = new List<string>();
		public static IReadOnlyList<GameObject> Objects { get { return objects; } }

		internal static int frame;
		internal static float time, deltaTime = FrameTime, timeScale = 1f, realTime;
		internal static string dataPath = Path.GetTempPath();
		internal static int screenWidth = 1200, screenHeight = 800;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool fireDown;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, List<GameObject>> byName = new Dictionary<string, List<GameObject>>();
		static readonly Dictionary<string, List<GameObject>> byTag = new Dictionary<string, List<GameObject>>();
		static readonly Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
		static readonly Dictionary<Type, List<Type>> concrete = new Dictionary<Type, List<Type>>();
		static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
		static readonly List<Collider2D> colliders = new List<Collider2D>();
		static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<GameObject> loaded;
		static int cloning;
		static bool dirty;
		static string pendingLevel;
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static bool pendingFire;
		static Vector2? pendingTap;
		static bool holding;
		static MethodInfo clickMethod;
		static object clickTarget;
		static object[] clickArgs;
		static GameObject mouseUpTarget;
		static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
		static readonly Dictionary<long, List<Collider2D>> grid = new Dictionary<long, List<Collider2D>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float due, rate;
			public bool dead;
		}

		struct Contact
		{
			public Collider2D a, b;
		}

		// ---------------- host side ----------------

		public static IReadOnlyList<Component> Components(GameObject go)
		{
			return go.components;
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		/// <summary>Ends everything (DontDestroyOnLoad objects too) and starts afresh.</summary>
		public static void Reset(string persistentDataPath, int seed)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					DestroyTree(go);
			FlushDestroys();
			Compact();
			objects.Clear();
			byName.Clear();
			byTag.Clear();
			byType.Clear();
			concrete.Clear();
			updaters.Clear();
			colliders.Clear();
			startQueue.Clear();
			coroutines.Clear();
			timers.Clear();
			contacts.Clear();
			pendingKeys.Clear();
			keysDown.Clear();
			pendingFire = fireDown = false;
			pendingTap = null;
			holding = false;
			clickMethod = null;
			mouseUpTarget = null;
			pendingLevel = null;
			frame = 0;
			time = realTime = 0;
			timeScale = 1f;
			deltaTime = FrameTime;
			SceneName = null;
			Errors.Clear();
			dataPath = persistentDataPath;
			Directory.CreateDirectory(dataPath);
			PlayerPrefs.Load();
			Random.rng = new System.Random(seed);
		}

		/// <summary>Loads a scene at once, as Unity does with its first scene.</summary>
		public static void LoadScene(string name)
		{
			pendingLevel = null;
			Load(name);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++)
				Step();
		}

		public static void PressKey(KeyCode key)
		{
			pendingKeys.Add(key);
		}

		public static void PressFire()
		{
			pendingFire = true;
		}

		/// <summary>
		/// What a UI button does: the method runs in the next frame's Update, as Unity's event system
		/// runs it.
		/// </summary>
		public static void Click(MethodInfo method, object target, object[] args)
		{
			clickMethod = method;
			clickTarget = target;
			clickArgs = args;
		}

		/// <summary>A tap on a world point, taken at the next frame.</summary>
		public static void Tap(float x, float y)
		{
			pendingTap = new Vector2(x, y);
		}

		/// <summary>A tap that stays down until Release; OnMouseUp follows in the frame after that.</summary>
		public static void Hold(float x, float y)
		{
			Tap(x, y);
			holding = true;
		}

		public static void Release()
		{
			holding = false;
		}

		public static void Step()
		{
			frame++;
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			realTime += FrameTime;
			keysDown.Clear();
			keysDown.UnionWith(pendingKeys);
			pendingKeys.Clear();
			fireDown = pendingFire;
			pendingFire = false;

			RunStarts();
			// As in Unity, the physics step and its trigger calls come before input, Update and
			// the coroutines; the destroys they ask for wait for the end of the frame.
			RunTriggers();
			if (mouseUpTarget != null && !holding)
			{
				SendMessage(mouseUpTarget, "OnMouseUp", null, null);
				mouseUpTarget = null;
			}
			if (pendingTap.HasValue)
			{
				fireDown = true;
				mouseUpTarget = HitTest(pendingTap.Value);
				pendingTap = null;
				if (mouseUpTarget != null)
					SendMessage(mouseUpTarget, "OnMouseDown", null, null);
			}
			if (clickMethod != null)
			{
				MethodInfo click = clickMethod;
				clickMethod = null;
				Invoke(click, clickTarget, clickArgs);
			}

			int n = updaters.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = updaters[i];
				if (!mb.destroyed && mb.started && mb.isEnabled && mb.owner.activeInHierarchy)
					Call(mb.update);
			}

			RunCoroutines();
			RunTimers();
			FlushDestroys();
			Compact();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Load(level);
			}
		}

		// ---------------- scene and objects ----------------

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
		}

		static void Load(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Error("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keep)
					DestroyTree(go);
			FlushDestroys();
			Compact();
			SceneName = name;
			loaded = new List<GameObject>();
			try
			{
				build();
			}
			finally
			{
				List<GameObject> built = loaded;
				loaded = null;
				// All Awakes of the scene run once it is built, before any Start.
				foreach (GameObject go in built)
					if (!go.destroyed && go.activeInHierarchy)
						foreach (Component c in go.components.ToArray())
							Awaken(c);
				// The load ends its frame: what the Awakes destroyed never starts.
				FlushDestroys();
				Compact();
			}
		}

		internal static void AddObject(GameObject go)
		{
			if (go.isAsset)
				return;
			objects.Add(go);
			Index(byName, go.name, go);
			Index(byTag, go.tag, go);
			if (loaded != null)
				loaded.Add(go);
		}

		internal static void Rename(GameObject go, string from, string to)
		{
			if (go.isAsset || from == to)
				return;
			Unindex(byName, from, go);
			Index(byName, to, go);
		}

		internal static void Retag(GameObject go, string from, string to)
		{
			if (go.isAsset || from == to)
				return;
			Unindex(byTag, from, go);
			Index(byTag, to, go);
		}

		// Searched from the end, where a new object's entry lies.
		static void Unindex(Dictionary<string, List<GameObject>> index, string key, GameObject go)
		{
			List<GameObject> list = index[key ?? ""];
			int i = list.LastIndexOf(go);
			if (i >= 0)
				list.RemoveAt(i);
		}

		static void Index(Dictionary<string, List<GameObject>> index, string key, GameObject go)
		{
			List<GameObject> list;
			if (!index.TryGetValue(key ?? "", out list))
				index[key ?? ""] = list = new List<GameObject>();
			list.Add(go);
		}

		internal static void AddComponent(Component c)
		{
			if (c is MonoBehaviour)
				SetSerializationDefaults(c);
			if (c.owner.isAsset || c is Transform)
				return;
			List<Component> list;
			if (!byType.TryGetValue(c.GetType(), out list))
			{
				byType[c.GetType()] = list = new List<Component>();
				concrete.Clear();
			}
			list.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				MethodInfo update = Method(c.GetType(), "Update", null);
				if (update != null)
				{
					mb.update = (Action)update.CreateDelegate(typeof(Action), mb);
					updaters.Add(mb);
				}
			}
			if (c is Collider2D)
				colliders.Add((Collider2D)c);
			// While a scene is being built or a tree cloned, Awake waits until the build or the
			// field copy is done. Unity's AddComponent on an active object calls Awake before it
			// returns.
			if (loaded == null && cloning == 0 && c.owner.activeInHierarchy)
				Awaken(c);
		}

		static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken || mb.destroyed)
				return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.isEnabled)
				Send(mb, "OnEnable");
			startQueue.Add(mb);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset || loaded != null || cloning > 0)
				return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				if (nowActive)
				{
					if (!mb.awoken)
						Awaken(mb);
					else if (mb.isEnabled)
						Send(mb, "OnEnable");
				}
				else
				{
					if (mb.awoken && mb.isEnabled)
						Send(mb, "OnDisable");
					StopCoroutines(mb, co => true);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.active)
					ActivationChanged(child.gameObject, nowActive);
		}

		static void RunStarts()
		{
			List<MonoBehaviour> queue = startQueue;
			startQueue = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in queue)
			{
				if (mb.destroyed || mb.started)
					continue;
				if (!mb.isEnabled || !mb.owner.activeInHierarchy)
				{
					startQueue.Add(mb);
					continue;
				}
				mb.started = true;
				// A Start declared as IEnumerator only builds its enumerator here, so none of its
				// body runs. Unity runs such a Start as a coroutine.
				Send(mb, "Start");
			}
		}

		internal static GameObject FindByName(string name)
		{
			List<GameObject> list;
			// The name is matched whole, so a '/' is just a character here. Unity's
			// GameObject.Find reads a '/' as a path through the hierarchy.
			if (name != null && byName.TryGetValue(name, out list))
				foreach (GameObject go in list)
					if (!go.destroyed && go.activeInHierarchy)
						return go;
			return null;
		}

		internal static GameObject[] FindByTag(string tag, bool first)
		{
			List<GameObject> found = new List<GameObject>();
			List<GameObject> list;
			// A tag that no object was ever given yields an empty result here. Unity throws for a
			// tag missing from its tag manager.
			if (tag != null && byTag.TryGetValue(tag, out list))
				foreach (GameObject go in list)
					if (!go.destroyed && go.activeInHierarchy)
					{
						found.Add(go);
						if (first)
							break;
					}
			return found.ToArray();
		}

		static List<Type> Concrete(Type t)
		{
			List<Type> types;
			if (!concrete.TryGetValue(t, out types))
			{
				types = new List<Type>();
				foreach (Type k in byType.Keys)
					if (t.IsAssignableFrom(k))
						types.Add(k);
				concrete[t] = types;
			}
			return types;
		}

		internal static T FindOne<T>() where T : Object
		{
			foreach (Type t in Concrete(typeof(T)))
				foreach (Component c in byType[t])
					if (!c.destroyed && c.owner.activeInHierarchy)
						return (T)(Object)c;
			return null;
		}

		internal static T[] FindAll<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Type t in Concrete(typeof(T)))
				foreach (Component c in byType[t])
					if (!c.destroyed && c.owner.activeInHierarchy)
						found.Add((T)(Object)c);
			return found.ToArray();
		}

		// ---------------- Instantiate ----------------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			// Only GameObjects and components can be cloned here; any other Object, such as a
			// Sprite, fails this cast. Unity's Instantiate copies any Object.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root;
			cloning++;
			try
			{
				root = CloneTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component)
						CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			finally
			{
				cloning--;
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			if (!root.isAsset && loaded == null && cloning == 0)
				AwakeTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			if (source.transform is RectTransform)
				go.AddComponent<RectTransform>();
			go.active = source.active;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			map[source.transform] = go.transform;
			for (int i = 1; i < source.components.Count; i++)
				map[source.components[i]] = go.AddComponent(source.components[i].GetType());
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void AwakeTree(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				Awaken(c);
			foreach (Transform child in go.transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		/// <summary>
		/// Copies what Unity serializes: for scripts their public fields of serializable types, for
		/// engine components their state. References into the cloned hierarchy point at the clones.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object clone;
				return map.TryGetValue(o, out clone) ? clone : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			if (value != null && !value.GetType().IsValueType && !(value is string))
				return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			return value;
		}

		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] found;
			if (fields.TryGetValue(type, out found))
				return found;
			List<FieldInfo> list = new List<FieldInfo>();
			Assembly engine = typeof(Engine).Assembly;
			for (Type t = type; t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly)
						continue;
					if (t.Assembly == engine || (f.IsPublic && Serializable(f.FieldType, false)))
						list.Add(f);
				}
			return fields[type] = list.ToArray();
		}

		static bool Serializable(Type t, bool element)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType)
				return t.Assembly == typeof(Engine).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsArray)
				return !element && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
			if (t.IsGenericType)
				return !element && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0], true);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		/// <summary>Unity never leaves a serialized string, array or list null.</summary>
		static void SetSerializationDefaults(Component c)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) != null || f.DeclaringType.Assembly == typeof(Engine).Assembly)
					continue;
				if (f.FieldType == typeof(string))
					f.SetValue(c, "");
				else if (f.FieldType.IsArray)
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType)
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		// ---------------- Destroy ----------------

		internal static void QueueDestroy(Object obj)
		{
			if (obj != null)
				destroyQueue.Add(obj);
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				List<Object> queue = destroyQueue;
				destroyQueue = new List<Object>();
				foreach (Object o in queue)
				{
					if (o.destroyed)
						continue;
					if (o is GameObject)
						DestroyTree((GameObject)o);
					else if (o is Transform)
						DestroyTree(((Transform)o).gameObject);
					else if (o is Component)
						DestroyComponent((Component)o);
					else
						o.destroyed = true;
				}
			}
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed)
				return;
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
			{
				bool active = g.activeInHierarchy;
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed)
					{
						if (active && mb.isEnabled)
							Send(mb, "OnDisable");
						Send(mb, "OnDestroy");
					}
				}
			}
			Transform parent = go.transform.parentTransform;
			if (parent != null)
				parent.children.Remove(go.transform);
			foreach (GameObject g in all)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
			}
			dirty = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, all);
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (mb.isEnabled && mb.owner.activeInHierarchy)
					Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
			}
			c.destroyed = true;
			c.owner.components.Remove(c);
			c.owner.hasRigidbody = c.owner.GetComponent<Rigidbody2D>() != null;
			dirty = true;
		}

		static void Compact()
		{
			if (!dirty)
				return;
			dirty = false;
			objects.RemoveAll(o => o.destroyed);
			foreach (List<GameObject> list in byName.Values)
				list.RemoveAll(o => o.destroyed);
			foreach (List<GameObject> list in byTag.Values)
				list.RemoveAll(o => o.destroyed);
			foreach (List<Component> list in byType.Values)
				list.RemoveAll(c => c.destroyed);
			updaters.RemoveAll(c => c.destroyed);
			colliders.RemoveAll(c => c.destroyed);
		}

		// ---------------- messages, coroutines, Invoke ----------------

		static MethodInfo Method(Type type, string name, Type argument)
		{
			string key = type.FullName + "." + name + (argument == null ? "" : "/" + argument.Name);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			Type[] args = argument == null ? Type.EmptyTypes : new Type[] { argument };
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
			return methods[key] = found;
		}

		static void Send(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name, null);
			if (m != null)
				Invoke(m, mb, null);
		}

		static void SendMessage(GameObject go, string name, Type argType, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo m = Method(c.GetType(), name, argType);
				if (m != null)
					Invoke(m, c, argType == null ? null : new object[] { arg });
			}
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
				return null;
			}
		}

		static void Call(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		internal static object CallByName(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name, null);
			if (m == null)
			{
				Error("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Invoke(m, mb, null);
		}

		static void LogException(Exception e)
		{
			Error(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Error(string message)
		{
			Errors.Add(message);
			Console.Error.WriteLine(message);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null)
				return null;
			if (mb.destroyed || !mb.owner.activeInHierarchy)
			{
				Error("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = mb, routine = routine, name = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (!more || co.done)
			{
				co.done = true;
				return;
			}
			object yielded = co.routine.Current;
			co.resumeFrame = frame + 1;
			co.resumeTime = yielded is WaitForSeconds ? time + ((WaitForSeconds)yielded).seconds : float.MinValue;
			co.waitFor = yielded as Coroutine;
		}

		static void RunCoroutines()
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = coroutines[i];
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.owner.activeInHierarchy)
					co.done = true;
				else if (frame >= co.resumeFrame && time >= co.resumeTime && (co.waitFor == null || co.waitFor.done))
					Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == mb && which(co))
					co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float rate)
		{
			timers.Add(new Timer { owner = mb, method = method, due = time + delay, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			foreach (Timer t in timers)
				if (t.owner == mb && t.method == method)
					t.dead = true;
		}

		static void RunTimers()
		{
			int n = timers.Count;
			for (int i = 0; i < n; i++)
			{
				Timer t = timers[i];
				if (t.dead)
					continue;
				if (t.owner.destroyed)
					t.dead = true;
				else if (time >= t.due)
				{
					if (t.rate > 0)
						t.due += t.rate;
					else
						t.dead = true;
					CallByName(t.owner, t.method);
				}
			}
			timers.RemoveAll(t => t.dead);
		}

		// ---------------- physics and input ----------------

		internal static IEnumerable<Collider2D> LiveColliders()
		{
			foreach (Collider2D c in colliders)
				if (!c.destroyed && c.isEnabled && c.owner.activeInHierarchy)
					yield return c;
		}

		static GameObject HitTest(Vector2 point)
		{
			Collider2D best = null;
			foreach (Collider2D c in LiveColliders())
			{
				Vector3 p = c.transform.position;
				// Every collider counts as a 1x1 box around its object's position, whatever its
				// shape or size, and no camera ray is cast. Unity's mouse events work differently.
				if (Math.Abs(point.x - p.x) >= 0.5f || Math.Abs(point.y - p.y) >= 0.5f)
					continue;
				// Nearest the camera wins; among equals, the one created last is drawn on top.
				if (best == null || p.z < best.transform.position.z || (p.z == best.transform.position.z && c.id > best.id))
					best = c;
			}
			return best == null ? null : best.gameObject;
		}

		static void RunTriggers()
		{
			foreach (List<Collider2D> cell in grid.Values)
				cell.Clear();
			List<Collider2D> bodies = new List<Collider2D>();
			foreach (Collider2D c in LiveColliders())
			{
				Vector3 p = c.transform.position;
				List<Collider2D> cell;
				long key = Cell((int)Math.Round(p.x), (int)Math.Round(p.y));
				if (!grid.TryGetValue(key, out cell))
					grid[key] = cell = new List<Collider2D>();
				cell.Add(c);
				if (c.owner.hasRigidbody)
					bodies.Add(c);
			}
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			foreach (Collider2D body in bodies)
			{
				Vector3 p = body.transform.position;
				int cx = (int)Math.Round(p.x), cy = (int)Math.Round(p.y);
				for (int dx = -1; dx <= 1; dx++)
					for (int dy = -1; dy <= 1; dy++)
					{
						List<Collider2D> cell;
						if (!grid.TryGetValue(Cell(cx + dx, cy + dy), out cell))
							continue;
						foreach (Collider2D other in cell)
						{
							// Only trigger contacts exist here: two solid colliders never block
							// each other or get OnCollisionEnter2D. In Unity, with a Rigidbody2D
							// involved, they would do both.
							if (other.owner == body.owner || (!other.isTrigger && !body.isTrigger))
								continue;
							Vector3 q = other.transform.position;
							// Boxes are 1x1: a positive overlap area needs both distances under 1.
							if (Math.Abs(p.x - q.x) >= 1f || Math.Abs(p.y - q.y) >= 1f)
								continue;
							Collider2D a = body.id < other.id ? body : other, b = a == body ? other : body;
							now[((long)a.id << 32) | (uint)b.id] = new Contact { a = a, b = b };
						}
					}
			}
			Dictionary<long, Contact> before = contacts;
			contacts = now;
			foreach (KeyValuePair<long, Contact> pair in now)
				if (!before.ContainsKey(pair.Key))
				{
					SendMessage(pair.Value.a.owner, "OnTriggerEnter2D", typeof(Collider2D), pair.Value.b);
					SendMessage(pair.Value.b.owner, "OnTriggerEnter2D", typeof(Collider2D), pair.Value.a);
				}
			foreach (KeyValuePair<long, Contact> pair in before)
				if (!now.ContainsKey(pair.Key) && !pair.Value.a.destroyed && !pair.Value.b.destroyed)
				{
					SendMessage(pair.Value.a.owner, "OnTriggerExit2D", typeof(Collider2D), pair.Value.b);
					SendMessage(pair.Value.b.owner, "OnTriggerExit2D", typeof(Collider2D), pair.Value.a);
				}
		}

		static long Cell(int x, int y)
		{
			return ((long)x << 32) | (uint)y;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float time { get { return Engine.time; } }
		public static float timeScale
		{
			get { return Engine.timeScale; }
			set { Engine.timeScale = value; }
		}
	}

	/// <summary>
	/// Only these five keys exist; Unity's KeyCode has many more, such as the arrow keys and
	/// Escape.
	/// </summary>
	public enum KeyCode { W, A, S, D, Space }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return Engine.keysDown.Contains(key);
		}

		public static bool GetButtonDown(string buttonName)
		{
			// Only Fire1 is known here. Every other name gives false, even one of Unity's default
			// buttons such as Jump.
			return buttonName == "Fire1" && Engine.fireDown;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The width is fixed at 1200 unless the host changes it, not taken from any real window as
		/// in Unity.
		/// </summary>
		public static int width { get { return Engine.screenWidth; } }
	}

	public static class Application
	{
		public static string persistentDataPath { get { return Engine.dataPath; } }

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}
	}

	/// <summary>Kept in a file under persistentDataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		/// <summary>
		/// Only int prefs are kept; Unity's float and string prefs are not offered.
		/// </summary>
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();

		/// <summary>
		/// The prefs live in a text file of key=value lines under persistentDataPath, not where
		/// Unity keeps them (the registry on Windows, for one).
		/// </summary>
		static string FilePath { get { return Path.Combine(Engine.dataPath, "PlayerPrefs.txt"); } }

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath))
				return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int eq = line.LastIndexOf('=');
				if (eq > 0)
					values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
			// Every change rewrites the whole file at once, while Unity writes its prefs to disk
			// only on quit or an explicit Save.
			Save();
		}

		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}
}
