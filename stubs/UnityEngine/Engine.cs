// Stand-in for the Unity engine: the player loop, scenes and object lifetimes, plus the small static services
// (Time, Input, Application, PlayerPrefs, Screen, RenderSettings, AudioListener, Handheld, Debug, Gizmos).
// The host drives it with Engine.RegisterScene and Engine.Step; no script calls those.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> all = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<Component> pendingAwake;
		internal static string pendingLevel;
		internal static bool inFixedStep;
		static float fixedAccumulator;

		/// <summary>Exceptions thrown by scripts, logged and survived as the engine does.</summary>
		public static int exceptionCount;

		public static void RegisterScene(string sceneName, Action build) { scenes[sceneName] = build; }

		/// <summary>Clears every object, coroutine, timer, input and cached asset.</summary>
		public static void Reset() {
			foreach (GameObject go in objects) go.destroyed = true;
			foreach (Component c in all) c.destroyed = true;
			objects.Clear();
			all.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			Resources.cache.Clear();
			pendingLevel = null;
			pendingAwake = null;
			fixedAccumulator = 0;
			exceptionCount = 0;
			Time.Reset();
			Input.Reset();
			Random.seed = 0;
			Application.loadedLevelName = "";
			RenderSettings.fogEndDistance = 300f;
			AudioListener.volume = 1f;
		}

		/// <summary>Runs the given number of frames, each lasting frameTime seconds of unscaled time.</summary>
		public static void Step(int frames, float frameTime) {
			for (int i = 0; i < frames; i++) Frame(frameTime);
		}

		/// <summary>Sends OnApplicationPause to every script, as when the app goes to the background and back.</summary>
		public static void ApplicationPause(bool paused) {
			foreach (MonoBehaviour m in Live<MonoBehaviour>()) Invoke(m, "OnApplicationPause", paused, true);
		}

		static void Frame(float frameTime) {
			if (pendingLevel != null) LoadNow();
			Input.NextFrame();
			Time.Advance(frameTime);
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5f) {
				fixedAccumulator -= Time.fixedDeltaTime;
				inFixedStep = true;
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				inFixedStep = false;
				ResumeCoroutines(true);
			}
			RunStarts();
			CallAll("Update");
			ResumeCoroutines(false);
			Animation.Tick(Time.deltaTime);
			CallAll("LateUpdate");
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray()) {
				if (entry.Value <= Time.time) {
					destroyQueue.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
			all.RemoveAll(c => c.destroyed);
			objects.RemoveAll(o => o.destroyed);
		}

		static void LoadNow() {
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray()) {
				if (!go.isAsset && !go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
			}
			Application.loadedLevelName = level;
			Time.timeSinceLevelLoad = 0;
			pendingAwake = new List<Component>();
			try {
				// A scene name that was never registered throws KeyNotFoundException out of Step,
				// after the old scene's objects are already gone. Unity instead logs an error that
				// the level cannot be loaded.
				scenes[level]();
			} finally {
				List<Component> woken = pendingAwake;
				pendingAwake = null;
				foreach (Component c in woken) TryAwake(c);
			}
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.isAsset && !go.destroyed) yield return go;
			}
		}

		/// <summary>Live components of type T on active scene objects, in creation order.</summary>
		internal static List<T> Live<T>() where T : Component {
			List<T> list = new List<T>();
			foreach (Component c in all) {
				if (c is T && !c.destroyed && !c.owner.isAsset && c.owner.activeInHierarchy) list.Add((T)c);
			}
			return list;
		}

		internal static void Register(GameObject go, Transform t) {
			t.owner = go;
			go.components.Add(t);
			t.awoken = true;
			objects.Add(go);
		}

		internal static Component CreateComponent(GameObject go, Type type, bool fresh) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			all.Add(c);
			if (fresh && type.Assembly != typeof(Engine).Assembly) {
				// Serialized fields start empty rather than null, as in the engine.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
					if (f.GetValue(c) != null) continue;
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
					}
				}
			}
			return c;
		}

		/// <summary>Awakes a component of an active scene object; while a scene builds, after the builder.</summary>
		internal static void TryAwake(Component c) {
			if (c.awoken || c.destroyed || c.owner.isAsset) return;
			if (pendingAwake != null) {
				if (!pendingAwake.Contains(c)) pendingAwake.Add(c);
				return;
			}
			if (!c.owner.activeInHierarchy) return;
			c.awoken = true;
			// Only Awake is sent here. Unity also sends OnEnable right after Awake to an enabled
			// behaviour, and nothing in this method does that.
			if (c is MonoBehaviour) Invoke((MonoBehaviour)c, "Awake", null, false);
		}

		internal static void ActiveChanged(GameObject go) {
			foreach (Component c in go.GetComponentsInChildren<Component>(true)) {
				if (c.owner.activeInHierarchy) TryAwake(c);
				else if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
		}

		internal static Type FindType(string typeName) {
			Type found;
			if (types.TryGetValue(typeName, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] list;
				try { list = a.GetTypes(); } catch (ReflectionTypeLoadException e) { list = e.Types; }
				foreach (Type t in list) {
					if (t != null && t.Name == typeName && typeof(Component).IsAssignableFrom(t)) found = t;
				}
			}
			if (found == null) throw new ArgumentException("No component type named " + typeName);
			types[typeName] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string methodName, int parameters) {
			string key = type.FullName + "." + methodName + "/" + parameters;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == methodName && m.GetParameters().Length == parameters) { found = m; break; }
				}
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a script method by name with no argument or one; exceptions are logged, not thrown.</summary>
		internal static bool Invoke(MonoBehaviour target, string methodName, object value, bool withValue) {
			MethodInfo m = null;
			if (withValue) m = FindMethod(target.GetType(), methodName, 1);
			if (m == null) m = FindMethod(target.GetType(), methodName, 0);
			if (m == null) return false;
			try {
				m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { value } : null);
			} catch (TargetInvocationException e) {
				exceptionCount++;
				Console.WriteLine("Exception in " + target.GetType().Name + "." + methodName + ": " + e.InnerException);
			}
			return true;
		}

		static void CallAll(string methodName) {
			foreach (Component c in all.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && m.started && m.enabled && !m.destroyed && m.owner.activeInHierarchy) {
					Invoke(m, methodName, null, false);
				}
			}
		}

		static void RunStarts() {
			foreach (Component c in all.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && m.awoken && !m.started && m.enabled && !m.destroyed && m.owner.activeInHierarchy) {
					m.started = true;
					Invoke(m, "Start", null, false);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName) {
			foreach (Coroutine co in coroutines) {
				if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) co.done = true;
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void Advance(Coroutine co) {
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				exceptionCount++;
				Console.WriteLine("Exception in coroutine of " + co.owner.GetType().Name + ": " + e);
				more = false;
			}
			if (!more) { co.done = true; return; }
			co.wait = co.routine.Current;
			co.resumeFrame = Time.frameCount + 1;
			WaitForSeconds w = co.wait as WaitForSeconds;
			if (w != null) co.wait = Time.time + w.seconds;
		}

		static void ResumeCoroutines(bool fixedStep) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.owner.activeInHierarchy) { co.done = true; continue; }
				bool ready;
				if (co.wait is WaitForFixedUpdate) ready = fixedStep;
				else if (fixedStep) ready = false;
				else if (co.wait is float) ready = Time.time >= (float)co.wait && Time.frameCount >= co.resumeFrame;
				else if (co.wait is Coroutine) ready = ((Coroutine)co.wait).done;
				else ready = Time.frameCount >= co.resumeFrame;
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void ScheduleDestroy(Object obj, float when) {
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, when));
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				go.transform.SetParentRaw(null);
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			// Destroying a Transform is silently ignored here, whereas Unity refuses it with an
			// error message.
			if (comp is Transform) return;
			if (comp != null) {
				comp.destroyed = true;
				comp.owner.components.Remove(comp);
				MonoBehaviour m = comp as MonoBehaviour;
				if ((object)m != null) {
					StopCoroutines(m, null);
					// Only OnDestroy is sent. Unity first sends OnDisable to a behaviour that was
					// enabled and active when it is destroyed.
					if (m.awoken) Invoke(m, "OnDestroy", null, false);
				}
				return;
			}
			obj.destroyed = true;
		}

		/// <summary>Copies a prefab template or a live object with its children, as Instantiate does.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> created = new List<Component>();
			GameObject copy = CloneTree(source, map, created);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			if (position.HasValue) copy.transform.localPosition = position.Value;
			if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			}
			foreach (Component c in created) c.OnCloned();
			foreach (Component c in created) TryAwake(c);
			return original is GameObject ? (Object)copy : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> created) {
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			if (!source.activeSelf) go.active = false;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = CreateComponent(go, c.GetType(), false);
				map[c] = n;
				created.Add(n);
			}
			foreach (Transform child in st) {
				if (child.destroyed) continue;
				GameObject childCopy = CloneTree(child.gameObject, map, created);
				childCopy.transform.SetParentRaw(t);
			}
			return go;
		}

		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map) {
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!engineType && !IsSerialized(f)) continue;
					f.SetValue(target, Remap(f.GetValue(source), map));
				}
			}
		}

		static bool IsSerialized(FieldInfo f) {
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			// A field whose type is a plain class, even one marked Serializable, is left out, so
			// the clone keeps whatever its own initializer set. Unity copies such classes field by
			// field into the new instance.
			return t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			if ((object)o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) list.Add(Remap(item, map));
				return list;
			}
			return value;
		}
	}

	public static class Time
	{
		static float frameDelta;
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDelta; } }

		internal static void Advance(float unscaled) {
			frameCount++;
			frameDelta = unscaled * timeScale;
			time += frameDelta;
			timeSinceLevelLoad += frameDelta;
		}

		internal static void Reset() {
			time = timeSinceLevelLoad = frameDelta = 0;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		/// <summary>The device tilt; the host sets it between frames.</summary>
		public static Vector3 acceleration { get; set; }

		/// <summary>Host side: a key goes down or up before the next frame.</summary>
		public static void SetKey(KeyCode key, bool isDown) {
			if (isDown && held.Add(key)) pressed.Add(key);
			if (!isDown && held.Remove(key)) released.Add(key);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void NextFrame() {
			down.Clear(); down.UnionWith(pressed); pressed.Clear();
			up.Clear(); up.UnionWith(released); released.Clear();
		}

		internal static void Reset() {
			held.Clear(); pressed.Clear(); released.Clear(); down.Clear(); up.Clear();
			acceleration = Vector3.zero;
		}
	}

	public enum KeyCode { Space, A, D, E, F, R, S, LeftArrow, RightArrow }

	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "gyro-prefs");

		public static string loadedLevelName { get; internal set; }

		/// <summary>Loads the scene at the start of the next frame, as the engine does.</summary>
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }

		/// <summary>
		/// Only prints the address, where Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		/// <summary>
		/// Unity's persistentDataPath is read-only and fixed by the platform. Here it can be set,
		/// which also drops the loaded settings so the next read comes from the new folder.
		/// </summary>
		public static string persistentDataPath {
			get { return dataPath; }
			set { dataPath = value; PlayerPrefs.Reload(); }
		}
	}

	/// <summary>Saved settings in a plain text file in the persistent data folder, one "kind key value" a line.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Reload() { values = null; }

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath)) {
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						if (parts[0] == "int") values[parts[1]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
						else if (parts[0] == "float") values[parts[1]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
						else values[parts[1]] = parts[2];
					}
				}
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue) {
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
		/// <summary>
		/// Every set rewrites the whole file at once, where Unity keeps changes in memory until
		/// Save is called or the app quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Values) {
				string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				lines.Add(kind + "\t" + pair.Key + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
			}
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes that never change, unlike Unity, which reports the actual window or device
		/// screen.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogEndDistance = 300f;
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public static class Handheld
	{
		/// <summary>
		/// Only prints a line, where Unity vibrates the device.
		/// </summary>
		public static void Vibrate() { Console.WriteLine("Vibrate"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Print("", message); }
		public static void LogWarning(object message) { Print("Warning: ", message); }
		public static void LogError(object message) { Print("Error: ", message); }
		/// <summary>
		/// Does nothing, where Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		static void Print(string kind, object message) {
			Console.WriteLine(kind + message);
		}
	}

	/// <summary>Editor drawing: nothing is drawn, as no renderer is rebuilt.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawRay(Ray r) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
