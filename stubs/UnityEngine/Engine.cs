// Stand-in for the Unity engine player's runtime: the loaded scene, the script life cycle, frames,
// coroutines, destroys, copies of prefabs and scene loads. Not a Unity API: stubs/Player drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<MonoBehaviour> pendingAwakes = new List<MonoBehaviour>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		private static readonly Dictionary<(Type, string), (MethodInfo, int)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
		private static bool building, makingAsset;
		private static string requestedScene;
		internal static double now;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		/// <summary>Where log lines go; the Player prints them.</summary>
		public static Action<string> log = Console.WriteLine;

		private static int frameCount;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Builds a prefab asset under a Resources path: it stays outside the scene, never found and never run.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			makingAsset = true;
			try { Resources.assets[path] = build(); }
			finally { makingAsset = false; }
		}

		public static IEnumerable<GameObject> Roots() { return scene.Where(o => o.transform.parent is null).ToList(); }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) keys.Add(key); else keys.Remove(key);
		}

		internal static void Join(GameObject go)
		{
			if (makingAsset) go.asset = true; else scene.Add(go);
		}

		/// <summary>Keeps the lists of the scene's scripts and colliders.</summary>
		internal static void Joined(Component component, bool joins)
		{
			if (component.go.asset) return;
			if (component is MonoBehaviour script) { if (joins) scripts.Add(script); else scripts.Remove(script); }
			if (component is Collider collider) { if (joins) colliders.Add(collider); else colliders.Remove(collider); }
		}

		/// <summary>Runs Awake on the scripts of an active object and its children that have not woken yet.</summary>
		internal static void Wake(GameObject go)
		{
			if (go.asset || go.destroyed || !go.activeInHierarchy) return;
			foreach (var script in go.GetComponentsInChildren<MonoBehaviour>())
			{
				if (script.awoken || pendingAwakes.Contains(script)) continue;
				if (building) pendingAwakes.Add(script);
				else
				{
					script.awoken = true;
					Call(script, "Awake");
				}
			}
		}

		/// <summary>The message method, private ones of base classes included, with its parameter count.</summary>
		private static (MethodInfo, int) Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			MethodInfo method = null;
			for (Type t = type; t != null && method == null; t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			}
			return methods[(type, name)] = (method, method == null ? 0 : method.GetParameters().Length);
		}

		/// <summary>Calls a message on a script; an exception is logged and the frame goes on, as in Unity.</summary>
		internal static void Call(MonoBehaviour script, string name, object value = null)
		{
			var (method, parameters) = Method(script.GetType(), name);
			if (method == null) return;
			try { method.Invoke(script, parameters == 0 ? null : new[] { value }); }
			catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		}

		// Frames.

		/// <summary>Runs frames for the given seconds of unscaled frame time (50 frames a second).</summary>
		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds * 50); i > 0; i--) Frame();
		}

		/// <summary>One frame; input, such as the UI's clicks, is handled in its Update step.</summary>
		public static void Frame(Action input = null)
		{
			frameCount++;
			// Game time moves a fixed 0.02 seconds times timeScale each frame, and FixedUpdate
			// runs exactly once a frame while timeScale is above 0. In Unity, frame time varies,
			// and FixedUpdate runs zero or more times a frame on its own fixed step.
			now += 0.02 * Time.timeScale;
			bool more = true;
			while (more)
			{
				more = false;
				foreach (var script in Scripts().Where(s => !s.started))
				{
					script.started = true;
					more = true;
					Call(script, "Start");
				}
			}
			if (Time.timeScale > 0f)
			{
				Each("FixedUpdate");
				Physics.Triggers(touching);
			}
			Each("Update");
			if (input != null)
			{
				try { input(); }
				catch (Exception e) { LogException(e); }
			}
			foreach (var routine in routines.ToList())
			{
				// This loop drops a routine whose owner compares equal to null but never checks
				// whether the owner's object is active. Unity stops a coroutine when that object
				// is deactivated.
				if (routine.owner == null) routines.Remove(routine);
				else if (routine.frame < frameCount && now >= routine.until - 1e-4) Step(routine);
			}
			Each("LateUpdate");
			foreach (var due in destroys.Where(d => d.Value <= now + 1e-4).ToList())
			{
				destroys.Remove(due);
				DestroyNow(due.Key);
			}
			if (requestedScene != null) LoadNow();
		}

		private static List<MonoBehaviour> Scripts()
		{
			return scripts.FindAll(s => s.awoken && s.enabled && s.gameObject.activeInHierarchy);
		}

		private static void Each(string message)
		{
			foreach (var script in Scripts())
			{
				if (script.started && script.enabled && !script.destroyed) Call(script, message);
			}
		}

		// Coroutines.

		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public double until;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var routine = new Routine { owner = owner, body = body };
			if (Step(routine)) routines.Add(routine);
		}

		/// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
		private static bool Step(Routine routine)
		{
			bool more;
			try { more = routine.body.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more)
			{
				routines.Remove(routine);
				return false;
			}
			routine.frame = frameCount;
			// Only WaitForSeconds sets a wait, and any other yielded value resumes the routine on
			// the next frame. So yielding a nested coroutine does not wait for it to finish, as it
			// would in Unity.
			routine.until = routine.body.Current is WaitForSeconds wait ? now + wait.seconds : 0;
			return true;
		}

		// Destroying.

		internal static void Destroy(Object obj, float delay)
		{
			if (obj is null) return;
			destroys.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? now + delay : double.MinValue));
		}

		private static void DestroyNow(Object obj)
		{
			if (obj is Component component)
			{
				component.destroyed = true;
				component.go.components.Remove(component);
				Joined(component, false);
				return;
			}
			if (obj is GameObject go && !go.destroyed)
			{
				go.transform.Detach();
				Remove(go);
			}
		}

		private static void Remove(GameObject go)
		{
			foreach (Transform child in go.transform) Remove(child.gameObject);
			go.destroyed = true;
			foreach (var component in go.components)
			{
				component.destroyed = true;
				Joined(component, false);
			}
			scene.Remove(go);
		}

		// Scenes.

		internal static void RequestScene(string name)
		{
			if (scenes.ContainsKey(name)) requestedScene = name;
			else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		}

		private static void LoadNow()
		{
			string name = requestedScene;
			requestedScene = null;
			foreach (var go in scene.ToList()) Remove(go);
			routines.Clear();
			destroys.Clear();
			touching.Clear();
			pendingAwakes.Clear();
			Application.loadedLevelName = name;
			log("[scene " + name + "]");
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (var script in pendingAwakes.ToList())
			{
				pendingAwakes.Remove(script);
				if (!script.awoken && !script.destroyed && script.gameObject.activeInHierarchy)
				{
					script.awoken = true;
					Call(script, "Awake");
				}
			}
		}

		// Copies.

		/// <summary>
		/// Copies an object tree. Public and [SerializeField] fields are copied; references into the
		/// copied tree point to the copies; lists, arrays and [Serializable] classes are copied element
		/// by element and field by field.
		/// </summary>
		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = CopyTree(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
			}
			Wake(copy);
			return copy;
		}

		private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			copy.activeSelfField = original.activeSelfField;
			map[original] = copy;
			map[original.transform] = copy.transform;
			if (parent != null) copy.transform.Attach(parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (var component in original.components.Where(c => !(c is Transform)))
			{
				var made = (Component)Activator.CreateInstance(component.GetType());
				made.go = copy;
				copy.components.Add(made);
				Joined(made, true);
				map[component] = made;
			}
			foreach (Transform child in original.transform) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)))
						field.SetValue(to, Remap(field.GetValue(from), map));
				}
			}
		}

		private static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
			Type type = value.GetType();
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, type, map);
				return copy;
			}
			// Values of any other kind, such as a dictionary or an instance of a class without
			// [Serializable], are shared with the original. Unity's Instantiate does not copy such
			// fields, so there the copy keeps its own initial values.
			return value;
		}
	}
}
