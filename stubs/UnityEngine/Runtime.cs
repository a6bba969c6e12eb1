// Stand-in for Unity's player loop and its static services: the frame loop with messages and coroutines (World),
// Time, Input, Application (a Linux player whose integrity check refuses), scenes, Screen and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class World
	{
		/// <summary>
		/// Every Step counts as exactly a sixtieth of a real second, so time, deltaTime and the
		/// number of fixed steps come out the same on every run; Unity measures the real time
		/// between frames instead.
		/// </summary>
		internal const float frameDeltaReal = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static bool makingAsset, inFixed, quitRequested, quit;
		static List<MonoBehaviour> held;
		static int pendingScene = -1, pendingFrame;
		static AsyncOperation pendingOp;
		internal static int frame, loadedLevel = -1;
		static float fixedAccum;

		public static event Action<float> PhysicsStep;
		public static event Action EngineUpdate;
		public static event Action Reset;

		public static IEnumerable<T> Active<T>()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.asset && g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (!c.destroyed && c is T t) yield return t;
		}

		public static void Send(GameObject go, string message, object arg)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				if (!mb.destroyed && mb.awoken) Call(mb, message, arg);
		}

		/// <summary>Calls a message by name, most derived declaration first, private ones included.</summary>
		internal static object Call(Object target, string message, object arg = null)
		{
			bool withArg = arg != null;
			var key = (target.GetType(), message, withArg);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = target.GetType(); m == null && t != null && t.Assembly != typeof(World).Assembly; t = t.BaseType)
					m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(x => x.Name == message && x.GetParameters().Length <= (withArg ? 1 : 0))
						.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				methods[key] = m;
			}
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (!c.gameObject.asset && c.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (held != null) { if (!held.Contains(mb)) held.Add(mb); return; }
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		/// <summary>The object and those below it whose own flags keep them active along with it.</summary>
		static List<GameObject> Affected(GameObject root)
		{
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.children)
					if (c.gameObject.active) list.Add(c.gameObject);
			return list;
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || go.asset) return;
			foreach (GameObject g in Affected(go))
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.destroyed) continue;
					if (now)
					{
						if (!mb.awoken) Wake(mb);
						else if (mb.enabled) Call(mb, "OnEnable");
					}
					else
					{
						if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
						StopCoroutines(mb);
					}
				}
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = null;
			foreach (GameObject g in src.Tree(true))
			{
				bool rect = g.transform is RectTransform;
				var copy = new GameObject(g == src ? g.name + "(Clone)" : g.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
				copy.active = g.active; copy.layer = g.layer; copy.tag = g.tag;
				map[g] = copy; map[g.transform] = copy.transform;
				Transform t = copy.transform;
				t.localPosition = g.transform.localPosition; t.localRotation = g.transform.localRotation; t.localScale = g.transform.localScale;
				if (g == src) root = copy;
				else { t._parent = (Transform)map[g.transform.parent]; t._parent.children.Add(t); }
				pairs.Add(new KeyValuePair<Component, Component>(g.transform, t));
				foreach (Component c in g.components.Skip(1).Where(c => !c.destroyed))
				{
					var cc = (Component)Activator.CreateInstance(c.GetType());
					cc.go = copy;
					copy.components.Add(cc);
					map[c] = cc;
					pairs.Add(new KeyValuePair<Component, Component>(c, cc));
				}
			}
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			foreach (var p in pairs) if (p.Value is MonoBehaviour mb) behaviours.Add(mb);
			foreach (GameObject g in root.Tree(false))
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray()) if (!mb.destroyed) Wake(mb);
			return map[original];
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(World).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.Name != "_parent" && f.Name != "children" && (engine || Serialized(f)))
						f.SetValue(to, Copy(f.GetValue(from), map));
			}
		}

		static bool Serialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType) || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		/// <summary>Unity's serialized copy: references inside the copied objects point at the copies, events keep their
		/// listeners bound to the copies, lists and serializable classes are copied by value, assets are shared.</summary>
		static object Copy(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case UnityEventBase e:
					var ne = (UnityEventBase)Activator.CreateInstance(e.GetType());
					foreach (Delegate d in e.Calls)
						ne.Calls.Add(d.Target is Object t && map.TryGetValue(t, out Object nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d);
					return ne;
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType:
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object x in l) nl.Add(Copy(x, map));
					return nl;
			}
			Type type = v.GetType();
			if (type.IsValueType || type == typeof(string) || !type.IsSerializable || v is Delegate) return v;
			object n = Activator.CreateInstance(type, true);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				f.SetValue(n, Copy(f.GetValue(v), map));
			return n;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj) pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				var tree = go.Tree(true).ToList();
				foreach (GameObject g in tree)
				{
					bool active = g.activeInHierarchy;
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray()) Unwake(mb, active);
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform._parent?.children.Remove(go.transform);
				go.transform._parent = null;
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb) Unwake(mb, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else if (!(obj is Component)) obj.destroyed = true;
		}

		static void Unwake(MonoBehaviour mb, bool active)
		{
			if (mb.destroyed) return;
			if (mb.awoken && active && mb.enabled) Call(mb, "OnDisable");
			if (mb.awoken) Call(mb, "OnDestroy");
			StopCoroutines(mb);
			behaviours.Remove(mb);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner };
			c.routine.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => c.owner == (object)owner);

		static void Advance(Coroutine c)
		{
			while (true)
			{
				IEnumerator top = c.routine.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); coroutines.Remove(c); return; }
				if (!more)
				{
					c.routine.Pop();
					if (c.routine.Count > 0) continue;
					c.done = true;
					coroutines.Remove(c);
					return;
				}
				if (top.Current is IEnumerator nested) { c.routine.Push(nested); continue; }
				c.wait = top.Current;
				c.resumeFrame = frame + 1;
				if (c.wait is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForEndOfFrame _: return true;
				case Coroutine k: return k.done;
				case AsyncOperation op: return op.isDone;
				case WaitForSeconds _: return frame >= c.resumeFrame && Time.time >= c.resumeTime - 1e-5f;
				default: return frame >= c.resumeFrame;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!coroutines.Contains(c) || (c.wait is WaitForEndOfFrame) != endOfFrame || !Ready(c)) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
				Advance(c);
			}
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

		/// <summary>Those that become live during the pass get it from the next frame on, as in Unity.</summary>
		static void Pass(string message)
		{
			foreach (MonoBehaviour mb in behaviours.Where(Live).ToArray())
			{
				if (!mb.started) Begin(mb);
				if (Live(mb)) Call(mb, message);
			}
		}

		static void Begin(MonoBehaviour mb)
		{
			mb.started = true;
			if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
		}

		internal static void Step()
		{
			frame++;
			Time.Advance();
			Input.NewFrame();
			if (pendingOp != null && frame > pendingFrame) LoadNow();
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (Live(mb) && !mb.started) Begin(mb);
			fixedAccum += Time.timeScale * frameDeltaReal;
			while (Time.timeScale > 0 && fixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				inFixed = true;
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (Live(mb) && mb.started) Call(mb, "FixedUpdate");
				PhysicsStep?.Invoke(Time.fixedDeltaTime);
				inFixed = false;
			}
			Pass("Update");
			RunCoroutines(false);
			EngineUpdate?.Invoke();
			Pass("LateUpdate");
			RunCoroutines(true);
			foreach (var p in pendingDestroy.ToArray())
				if (p.Value <= Time.time + 1e-5f) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
			if (quitRequested && !quit)
			{
				quit = true;
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.awoken && !mb.destroyed) Call(mb, "OnApplicationQuit");
			}
		}

		internal static AsyncOperation RequestLoad(int index)
		{
			// An unregistered index throws here, and so does an unknown name, which the string
			// overload maps to -1; Unity logs an error for a scene missing from the build instead
			// of throwing.
			if (!scenes.ContainsKey(index)) throw new ArgumentException("Scene " + index + " couldn't be loaded: it is not registered.");
			pendingScene = index;
			pendingFrame = frame;
			return pendingOp = new AsyncOperation();
		}

		/// <summary>Unloads what isn't kept, builds the scene with Awake held back until all its objects exist, then
		/// tells every script that the level was loaded.</summary>
		internal static void LoadNow()
		{
			AsyncOperation op = pendingOp;
			int index = pendingScene;
			pendingOp = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && !g.asset && g.transform.parent == null && !g.keep) DestroyNow(g);
			loadedLevel = index;
			held = new List<MonoBehaviour>();
			try { scenes[index].Value(); }
			finally
			{
				List<MonoBehaviour> wake = held;
				held = null;
				foreach (MonoBehaviour mb in wake) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnLevelWasLoaded", index);
			op.isDone = true;
		}

		internal static void ResetAll()
		{
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); scenes.Clear();
			makingAsset = inFixed = quitRequested = quit = false;
			held = null; pendingOp = null; pendingScene = -1;
			frame = 0; loadedLevel = -1; fixedAccum = 0;
			Time.Clear(); Input.Clear(); Screen.Clear(); Application.openedUrls.Clear();
			Debug.log.Clear();
			Random.InitState(1);
			Reset?.Invoke();
		}
	}

	public static class Time
	{
		static float _scale = 1, delta;
		public static float timeScale { get => _scale; set => _scale = value; }
		public static float deltaTime => World.inFixed ? fixedDeltaTime : delta;
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; private set; }
		public static float unscaledTime => realtimeSinceStartup;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount => World.frame;

		internal static void Advance()
		{
			unscaledDeltaTime = World.frameDeltaReal;
			realtimeSinceStartup += World.frameDeltaReal;
			delta = World.frameDeltaReal * _scale;
			time += delta;
		}

		internal static void Clear() { _scale = 1; delta = 0; time = 0; realtimeSinceStartup = 0; unscaledDeltaTime = 0; fixedDeltaTime = 0.02f; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
		internal static readonly Dictionary<int, Vector2> hostTouches = new Dictionary<int, Vector2>();
		internal static readonly HashSet<int> hostEnded = new HashSet<int>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Dictionary<int, Touch> touches = new Dictionary<int, Touch>();
		static Touch[] frameTouches = new Touch[0];
		internal static Vector3 hostMouse;

		public static bool mousePresent { get; set; } = true;
		public static Vector3 mousePosition => hostMouse;
		public static int touchCount => frameTouches.Length;
		public static Touch GetTouch(int index) => frameTouches[index];

		/// <summary>Takes the host's input as this frame's: a change shows as Down or Up for this one frame.</summary>
		internal static void NewFrame()
		{
			down = new HashSet<KeyCode>(hostKeys.Except(keys));
			up = new HashSet<KeyCode>(keys.Except(hostKeys));
			keys = new HashSet<KeyCode>(hostKeys);
			var list = new List<Touch>();
			var next = new Dictionary<int, Touch>();
			foreach (var p in hostTouches)
			{
				bool had = touches.TryGetValue(p.Key, out Touch old);
				// tapCount is always 1 in this stub, while Unity counts repeated quick taps.
				var t = new Touch { fingerId = p.Key, position = p.Value, deltaTime = Time.deltaTime, tapCount = 1 };
				t.deltaPosition = had ? p.Value - old.position : Vector2.zero;
				t.phase = !had ? TouchPhase.Began : t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
				if (hostEnded.Contains(p.Key)) t.phase = TouchPhase.Ended;
				else next[p.Key] = t;
				list.Add(t);
			}
			foreach (int id in hostEnded) hostTouches.Remove(id);
			hostEnded.Clear();
			touches = next;
			frameTouches = list.ToArray();
		}

		internal static void Clear()
		{
			hostKeys.Clear(); hostTouches.Clear(); hostEnded.Clear(); keys.Clear(); down.Clear(); up.Clear(); touches.Clear();
			frameTouches = new Touch[0]; hostMouse = Vector3.zero; mousePresent = true;
		}

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKey(string name) => GetKey(Key(name));
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		/// <summary>Unity's key names: "space", "return", "left shift", "a", "up"…</summary>
		internal static KeyCode Key(string name)
		{
			name = name.Replace(" ", "");
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			if (name == "up" || name == "down" || name == "left" || name == "right") name += "arrow";
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer, LinuxEditor, WebGLPlayer, IPhonePlayer, Android }
	public enum ThreadPriority { Low, BelowNormal, Normal, High }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress here is only 0 or 1, and allowSceneActivation is never read: in Unity a load
		/// whose allowSceneActivation is false stops at 0.9 with isDone false until it is set true.
		/// </summary>
		public float progress => isDone ? 1 : 0;
		public bool allowSceneActivation = true;
	}

	public static class Application
	{
		internal static readonly List<string> openedUrls = new List<string>();
		public static bool isEditor => false;
		public static bool isWebPlayer => false;
		public static bool isPlaying => true;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		/// <summary>The integrity check is in force on this player and refuses: the stand-in is no genuine build.</summary>
		public static bool genuineCheckAvailable => true;
		public static bool genuine => false;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static string dataPath => System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath => dataPath + "/StreamingAssets";
		public static int levelCount => World.scenes.Count;
		public static int loadedLevel => World.loadedLevel;
		public static string loadedLevelName => World.scenes.TryGetValue(World.loadedLevel, out var s) ? s.Key : "";
		public static AsyncOperation LoadLevelAsync(int index) => World.RequestLoad(index);
		public static AsyncOperation LoadLevelAsync(string name) =>
			World.RequestLoad(World.scenes.Where(s => s.Value.Key == name).Select(s => s.Key).DefaultIfEmpty(-1).First());
		/// <summary>
		/// Nothing is opened: the URL is only recorded and printed, where Unity hands it to the
		/// system.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
		public static void Quit() => World.quitRequested = true;
	}

	public struct Resolution { public int width, height, refreshRate; }

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static float dpi { get; internal set; }
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution { get; internal set; }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Clear()
		{
			width = 1024; height = 768; dpi = 0; fullScreen = false;
			currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		}
		static Screen() => Clear();
	}

	public static class Debug
	{
		internal static readonly List<string> log = new List<string>();
		internal static bool echo;
		static void Write(string kind, object message)
		{
			string line = kind + message;
			log.Add(line);
			if (echo) Console.WriteLine(line);
		}
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogException(Exception e) => Write("Exception: ", e);
		/// <summary>
		/// These three draw nothing in this stub; Unity draws the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
	}
}
