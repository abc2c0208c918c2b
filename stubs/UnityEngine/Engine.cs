// Stand-in for the Unity engine's player loop (it is not rebuilt here). Engine is host-side only:
// the host (example/) and the tests step frames with it, build scenes through SceneBuilder and
// find the scene's objects. The static classes below it are the engine's own, plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Builds the named scene; SceneManager.LoadScene calls it after clearing the old one.</summary>
		public static Action<string> SceneBuilder;

		internal static int frameCount { get; private set; }

		public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

		/// <summary>One frame: time moves on, Start, Update, coroutines, animators.</summary>
		public static void Step()
		{
			frameCount++;
			Time.time += Time.deltaTime;
			var live = SceneObjects().SelectMany(g => g.components).OfType<Behaviour>().ToList();
			foreach (var b in live.OfType<MonoBehaviour>())
				if (IsLive(b) && !b.started)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			foreach (var b in live.OfType<MonoBehaviour>())
				if (IsLive(b) && b.started) Call(b, "Update", null);
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (var a in live.OfType<Animator>())
				if (IsLive(a)) a.Step();
			Input.EndFrame();
		}

		/// <summary>Steps frames until the given game time has passed.</summary>
		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end) Step();
		}

		/// <summary>Destroys every object, kept ones too, and forgets time and input: a fresh engine.</summary>
		public static void Reset()
		{
			foreach (var g in roots.ToArray()) Destroy(g);
			coroutines.Clear();
			Time.time = 0;
			frameCount = 0;
			Input.acceleration = Vector3.zero;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			var all = new List<GameObject>();
			foreach (var r in roots.ToArray()) AddTree(r, all);
			return all;
		}

		static void AddTree(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform t in g.transform.children) AddTree(t.gameObject, all);
		}

		static bool IsLive(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		// Awake on first activation, OnEnable/OnDisable as the object or behaviour goes live or not,
		// coroutines stopped when the object goes inactive; then the same for the children.
		internal static void Refresh(GameObject go)
		{
			if (go.isAsset || go.destroyed) return;
			foreach (Component c in go.components.ToArray()) RefreshComponent(c);
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void RefreshComponent(Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.destroyed) return;
			bool active = b.gameObject.activeInHierarchy;
			var mb = b as MonoBehaviour;
			if (mb != null && active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			bool live = IsLive(b);
			if (live != b.wasLive)
			{
				b.wasLive = live;
				Call(b, live ? "OnEnable" : "OnDisable", null);
			}
			if (mb != null && !b.gameObject.activeInHierarchy) StopCoroutines(mb);
		}

		internal static void SetParent(Transform t, Transform parent)
		{
			if (t.parentTransform != null) t.parentTransform.children.Remove(t);
			else roots.Remove(t.gameObject);
			t.parentTransform = parent;
			if (parent != null) parent.children.Add(t);
			else if (!t.gameObject.isAsset) roots.Add(t.gameObject);
			Refresh(t.gameObject);
		}

		internal static void Destroy(Object obj)
		{
			var go = obj as GameObject;
			var c = obj as Component;
			if (c is Transform) go = c.gameObject;
			if (go != null)
			{
				DestroyTree(go);
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				roots.Remove(go);
				return;
			}
			if (c != null)
			{
				Disable(c);
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Disable(c);
				c.destroyed = true;
			}
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			go.destroyed = true;
		}

		static void Disable(Component c)
		{
			var b = c as Behaviour;
			if (b == null) return;
			if (b.wasLive)
			{
				b.wasLive = false;
				Call(b, "OnDisable", null);
			}
			if (b is MonoBehaviour mb) StopCoroutines(mb);
		}

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component) Serial.CopyFields(pair.Key, pair.Value, map);
			roots.Add(copy);
			Refresh(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name, true) { tag = source.tag, activeFlag = source.activeFlag, isAsset = false };
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			g.transform.parentTransform = parent;
			if (parent != null) parent.children.Add(g.transform);
			foreach (Transform t in source.transform.children) CloneTree(t.gameObject, g.transform, map);
			return g;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Console.WriteLine("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == owner) c.done = true;
		}

		// Anything yielded resumes on a later frame than the one it was yielded in.
		static bool Ready(Coroutine c)
		{
			if (frameCount <= c.yieldFrame) return false;
			object y = c.routine.Current;
			if (y is WaitForSeconds w) return Time.time >= c.resumeTime + w.seconds;
			if (y is Coroutine nested) return nested.done;
			return true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Report(e);
				more = false;
			}
			if (!more) c.done = true;
			c.yieldFrame = frameCount;
			c.resumeTime = Time.time;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (!methods.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; found == null && t != null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
				methods[key] = found;
			}
			return found;
		}

		/// <summary>Calls a script's method by name, as the engine and SendMessage do; false where it has none.</summary>
		internal static bool Call(Component c, string name, object value)
		{
			var m = FindMethod(c.GetType(), name, 0);
			if (value != null || m == null) m = FindMethod(c.GetType(), name, 1) ?? m;
			if (m == null) return false;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			return true;
		}

		static void Report(Exception e)
		{
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at a thirtieth of a second, whatever time really passes. Unity measures each
		/// frame's real duration.
		/// </summary>
		public static float deltaTime { get; } = 1f / 30;
	}

	public enum KeyCode { Escape = 27, UpArrow = 273, DownArrow = 274 }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

		/// <summary>Set by the host or tests: the device's tilt.</summary>
		public static Vector3 acceleration { get; set; }

		/// <summary>Host-side: presses or releases a key for the coming frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key)) down.Add(key);
			if (!pressed && held.Remove(key)) up.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed height, where Unity reports the real screen's.
		/// </summary>
		public static int height { get; } = 1600;
		/// <summary>
		/// Only stores the value. Unity's setting keeps the device awake or lets it dim.
		/// </summary>
		public static int sleepTimeout { get; set; }
	}

	public static class Application
	{
		/// <summary>
		/// Always true, while Unity gives false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		/// <summary>Set by the host or tests: where saves go.</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");

		/// <summary>
		/// Prints the URL instead of opening it in the browser as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
	}

	public static class Handheld
	{
		/// <summary>
		/// Prints the path and nothing plays, unlike Unity on a handheld device.
		/// </summary>
		public static void PlayFullScreenMovie(string path) { Console.WriteLine("[movie] " + path); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		/// <summary>Seeds the draws, for repeatable runs.</summary>
		public static void InitState(int seed) { random = new System.Random(seed); }

		/// <summary>
		/// NextDouble never reaches 1, so value and the float Range never give their upper bound,
		/// which Unity's include.
		/// </summary>
		public static float value { get { return (float)random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		/// <summary>
		/// The tolerance never drops below 1e-6, which is far wider near zero than Unity's floor of
		/// eight times float.Epsilon.
		/// </summary>
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1e-6f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Abs(float f) { return Math.Abs(f); }
	}
}
