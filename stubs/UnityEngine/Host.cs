// Not a Unity class: the host that stands in for the Unity player. It keeps the live objects, runs the frame loop
// (Awake on add, Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end-of-frame destroys and level loads),
// loads registered scenes and holds the input, screen, paths and log that the engine classes read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<Object> live = new List<Object>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static bool inFrame;
		static object pendingLevel;

		internal static readonly HashSet<object> held = new HashSet<object>();
		internal static readonly HashSet<object> heldLastFrame = new HashSet<object>();
		internal static readonly HashSet<object> pressedThisFrame = new HashSet<object>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] touches = new Touch[0];
		static Touch[] pendingTouches = new Touch[0];
		internal static Vector3 mousePosition;
		internal static int screenWidth = 1280, screenHeight = 720;
		internal static int loadedLevel;
		internal static string loadedLevelName = "";

		public static bool IsEditor { get; set; }
		public static string DataPath { get; set; }
		public static string PersistentDataPath { get; set; }
		public static bool QuitRequested { get; internal set; }
		public static List<string> OpenedUrls { get; } = new List<string>();
		public static List<string> Log { get; } = new List<string>();

		static Host()
		{
			ResetSettings();
		}

		static void ResetSettings()
		{
			IsEditor = Environment.GetEnvironmentVariable("UNITY_IS_EDITOR") == "1";
			DataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
			if (string.IsNullOrEmpty(DataPath)) DataPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Assets");
			PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
			if (string.IsNullOrEmpty(PersistentDataPath)) PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin-persistent");
		}

		public static void Reset()
		{
			foreach (Object o in live.ToArray())
				if (!o.destroyed) DestroyNow(o);
			live.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			scenes.Clear();
			pendingLevel = null;
			ClearInput();
			Time.Reset();
			screenWidth = 1280;
			screenHeight = 720;
			loadedLevel = 0;
			loadedLevelName = "";
			ResetSettings();
			QuitRequested = false;
			OpenedUrls.Clear();
			Log.Clear();
			Resources.ClearCache();
		}

		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		public static void LoadScene(int index)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (Object o in live.ToArray())
			{
				GameObject go = o as GameObject;
				if (go != null && (object)go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
			}
			loadedLevel = index;
			loadedLevelName = scenes[index].Key;
			scenes[index].Value();
		}

		public static void LoadScene(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else LoadScene(index);
		}

		internal static void RequestLoad(object level) { pendingLevel = level; }

		public static void Step(float deltaTime)
		{
			inFrame = true;
			Time.BeginFrame(deltaTime);
			// Touches given to SetTouches last one Step only, after which the list is empty again,
			// so a held finger must be set before each Step, unlike Unity, which reports a touch
			// every frame until it lifts.
			touches = pendingTouches;
			pendingTouches = new Touch[0];
			pressedThisFrame.Clear();
			foreach (object k in held)
				if (!heldLastFrame.Contains(k)) pressedThisFrame.Add(k);
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(held);

			// Start: also for behaviours created by another's Start.
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in Behaviours())
					if (!mb.started && mb.enabled)
					{
						mb.started = true;
						any = true;
						Send(mb, "Start");
					}
			}
			// FixedUpdate runs exactly once per Step whatever deltaTime is, unlike Unity, which
			// runs it once per fixedDeltaTime of elapsed time, so zero or several times a frame.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			// OnGUI is sent once per Step here, unlike Unity, which sends it several times a
			// frame, once for each GUI event such as layout and repaint.
			Broadcast("OnGUI");
			RunCoroutines(true);

			foreach (Object o in pendingDestroy.ToArray())
				if (!o.destroyed) DestroyNow(o);
			pendingDestroy.Clear();
			inFrame = false;
			if (pendingLevel != null)
			{
				object level = pendingLevel;
				pendingLevel = null;
				if (level is int) LoadScene((int)level);
				else LoadScene((string)level);
			}
		}

		public static void Step(int frames, float deltaTime)
		{
			for (int i = 0; i < frames; i++)
				Step(deltaTime);
		}

		public static void SetTouches(params Touch[] touches) { pendingTouches = touches; }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool down) { SetHeld(button, down); }
		public static void SetKey(KeyCode key, bool down) { SetHeld(key, down); }
		public static void SetButton(string name, bool down) { SetHeld(name, down); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetScreenSize(int width, int height) { screenWidth = width; screenHeight = height; }

		static void SetHeld(object key, bool down)
		{
			if (down) held.Add(key);
			else held.Remove(key);
		}

		public static void ClearInput()
		{
			held.Clear();
			heldLastFrame.Clear();
			pressedThisFrame.Clear();
			axes.Clear();
			touches = new Touch[0];
			pendingTouches = new Touch[0];
			mousePosition = Vector3.zero;
		}

		public static T Find<T>(string gameObjectName) where T : Component
		{
			GameObject go = FindGameObject(gameObjectName);
			return go != null ? go.GetComponent<T>() : null;
		}

		public static GameObject FindGameObject(string name)
		{
			foreach (Object o in live)
			{
				GameObject go = o as GameObject;
				if (go != null && !go.destroyed && go.name == name) return go;
			}
			return null;
		}

		// ---- objects ----

		// Live objects; components and GameObjects only while active in the hierarchy (as Unity's finds).
		internal static IEnumerable<Object> Active
		{
			get
			{
				foreach (Object o in Live)
				{
					GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
					if (go == null || go.activeInHierarchy) yield return o;
				}
			}
		}

		internal static IEnumerable<Object> Live
		{
			get
			{
				foreach (Object o in live.ToArray())
					if (!o.destroyed) yield return o;
			}
		}

		internal static void Register(Object o) { live.Add(o); }

		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Send(mb, "Awake");
		}

		internal static void RequestDestroy(Object o)
		{
			if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				go.transform.Detach();
				go.destroyed = true;
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
			}
			else if (o is Transform)
			{
				DestroyNow(((Transform)o).gameObject);
				return;
			}
			else if (o is Component)
			{
				DestroyComponent((Component)o);
				((Component)o).gameObject.components.Remove((Component)o);
			}
			o.destroyed = true;
			live.Remove(o);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken) Send(mb, "OnDestroy");
			c.destroyed = true;
			live.Remove(c);
		}

		// ---- messages ----

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Object o in live)
			{
				MonoBehaviour mb = o as MonoBehaviour;
				if (mb != null && !mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) list.Add(mb);
			}
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && !mb.destroyed) Send(mb, message);
		}

		internal static void Send(MonoBehaviour target, string message)
		{
			Type type = target.GetType();
			MethodInfo method;
			if (!messages.TryGetValue((type, message), out method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[(type, message)] = method;
			}
			if (method == null) return;
			try
			{
				// A message declared as IEnumerator, such as a coroutine Start, is only invoked
				// here and the returned enumerator is dropped, so its body never runs, unlike
				// Unity, which starts it as a coroutine.
				method.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (co.atEndOfFrame != endOfFrame || co.resumeFrame > Time.frameCount || co.resumeTime > Time.time) continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine co)
		{
			co.atEndOfFrame = false;
			co.resumeTime = 0;
			co.resumeFrame = Time.frameCount + 1;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			// Anything yielded other than WaitForSeconds or WaitForEndOfFrame, such as another
			// Coroutine, resumes on the next frame here, unlike Unity, which waits for a yielded
			// Coroutine to finish.
			object y = co.routine.Current;
			if (y is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WaitForEndOfFrame)
			{
				co.atEndOfFrame = true;
				co.resumeFrame = inFrame ? Time.frameCount : Time.frameCount + 1;
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : original as GameObject;
			if (source == null) return null;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
			// Only Awake is sent to the copies here; Unity follows it with OnEnable.
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component) Awaken((Component)pair.Value);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform;
			if (parent != null) t.parent = parent;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) map[c] = copy.AddComponentNoAwake(c.GetType());
			foreach (Transform child in source.transform)
				CopyTree(child.gameObject, t, map);
			return copy;
		}

		// Copies what Unity serializes: public and [SerializeField] instance fields, lists and arrays as new
		// containers, [Serializable] classes as copies; references into the copied tree point at the copies.
		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || Serialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
			return t.Assembly != typeof(object).Assembly && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// Past depth 7 a plain object is returned as is, so the clone shares it with the
			// original, unlike Unity, which copies serialized plain objects by value.
			if (value == null || value is string || value.GetType().IsValueType || depth > 7) return value;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (value is Array)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					array.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (SerializableType(type))
			{
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Serialized(f))
							f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
