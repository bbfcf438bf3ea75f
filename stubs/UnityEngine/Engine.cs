// Stand-in for the Unity player loop: sends the MonoBehaviour messages by reflection, runs the
// coroutines, clones objects, destroys them at the end of the frame and loads scenes through the
// builders that the host registers. Each frame runs as a task on a main-thread scheduler, so task
// continuations (Parse) queued during a frame run at the start of the next one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> toDestroy = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Action> later = new List<Action>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static MainThread scheduler = new MainThread();
		internal static string levelToLoad;
		static bool loading;
		static float fixedClock;
		static int fixedSteps;

		public static int frameCount;
		public static string loadedLevel;

		// ---- the host's side ----

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Runs an action at the start of the next frame (SDK callbacks, host input).</summary>
		public static void Later(Action action) { later.Add(action); }

		public static void SendApplicationPause(bool paused) {
			foreach (MonoBehaviour mb in Live<MonoBehaviour>()) Send(mb, "OnApplicationPause", paused);
		}

		/// <summary>Components of type T on objects active in the hierarchy.</summary>
		public static List<T> Live<T>() where T : class {
			List<T> list = new List<T>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is T) list.Add(c as T);
			return list;
		}

		public static void Step(float dt) {
			scheduler.RunQueued();
			Task frame = new Task(() => Frame(dt));
			frame.RunSynchronously(scheduler);
			if (frame.Exception != null) Report(frame.Exception.InnerException);
		}

		static void Frame(float dt) {
			frameCount++;
			Input.BeginFrame();
			List<Action> now = later;
			later = new List<Action>();
			foreach (Action a in now) Guard(a);

			fixedClock += dt * Time.timeScale;
			while (fixedClock >= Time.fixedDeltaTime) {
				fixedClock -= Time.fixedDeltaTime;
				fixedSteps++;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in Live<MonoBehaviour>()) if (mb.started) Send(mb, "FixedUpdate");
				Resume(typeof(WaitForFixedUpdate));
			}

			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.awoken && !mb.started && !mb.IsDead && mb.gameObject.activeInHierarchy) {
					mb.started = true;
					Send(mb, "Start");
				}
			foreach (MonoBehaviour mb in Live<MonoBehaviour>()) if (mb.started && !mb.IsDead && mb.gameObject.activeInHierarchy) Send(mb, "Update");
			Resume(null);
			Resume(typeof(WaitForEndOfFrame));

			foreach (GameObject g in toDestroy.ToArray()) Kill(g);
			toDestroy.Clear();
			if (levelToLoad != null) LoadLevel();
		}

		// ---- objects ----

		static void LoadLevel() {
			string name = levelToLoad;
			levelToLoad = null;
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null && !g.persistent) Kill(g);
			int first = objects.Count;
			loading = true;
			try {
				scenes[name]();
			} finally {
				loading = false;
			}
			loadedLevel = name;
			foreach (GameObject g in objects.Skip(first).Where(g => g.transform.parent == null).ToArray()) Activated(g);
		}

		/// <summary>
		/// Marks the object and its children dead and unhooks them without sending OnDisable or
		/// OnDestroy, where Unity sends both to the behaviours of any object it destroys.
		/// </summary>
		static void Kill(GameObject g) {
			if (g.destroyed) return;
			g.destroyed = true;
			foreach (Transform child in g.transform.children.ToArray()) Kill(child.gameObject);
			if (g.transform.parent != null && !g.transform.parent.IsDead) g.transform.SetParent(null);
			objects.Remove(g);
		}

		internal static void Added(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || loading || !c.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (c.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		/// <summary>Awake (first time only) and OnEnable for the components that just became active.</summary>
		internal static void Activated(GameObject g) {
			if (loading || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (!mb.awoken) {
					mb.awoken = true;
					Send(mb, "Awake");
				}
				if (g.activeInHierarchy) Send(mb, "OnEnable");
			}
			foreach (Transform child in g.transform.children.ToArray()) Activated(child.gameObject);
		}

		/// <summary>Coroutines stop when their object is no longer active.</summary>
		internal static void Deactivated() {
			// Only stops coroutines; no behaviour gets OnDisable here, while Unity sends OnDisable
			// to each enabled behaviour that leaves the active hierarchy.
			foreach (Coroutine c in coroutines)
				if (c.owner.IsDead || !c.owner.gameObject.activeInHierarchy) c.done = true;
		}

		internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation) {
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = Copy(source, null, map);
			root.name = source.name + "(Clone)";
			// Copies every instance field declared below MonoBehaviour or Component, private and
			// non-serialized ones included, keeping the same reference unless the value or an
			// array element maps to a cloned object; Unity's Instantiate copies only serialized
			// fields and leaves the rest at their defaults.
			foreach (KeyValuePair<object, object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
					for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			root.transform.position = position;
			root.transform.localRotation = rotation;
			Activated(root);
			return root;
		}

		static GameObject Copy(GameObject s, Transform parent, Dictionary<object, object> map) {
			GameObject g = new GameObject(s.name);
			g.tag = s.tag;
			g.layer = s.layer;
			g.active = s.active;
			g.transform.SetParent(parent);
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			map[s] = g;
			map[s.transform] = g.transform;
			foreach (Component c in s.components.Skip(1)) {
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in s.transform.children) Copy(child.gameObject, g.transform, map);
			return g;
		}

		// References inside the copied hierarchy point at the copies; others stay.
		static object Remap(object value, Dictionary<object, object> map) {
			object copy;
			if (value != null && map.TryGetValue(value, out copy)) return copy;
			Object[] array = value as Object[];
			if (array == null) return value;
			Array result = (Array)array.Clone();
			for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array[i], map), i);
			return result;
		}

		// ---- messages and coroutines ----

		static void Send(MonoBehaviour mb, string message, params object[] args) {
			Type type = mb.GetType();
			string key = type.FullName + "." + message;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods[key] = m;
			}
			if (m == null) return;
			try {
				object result = m.Invoke(mb, args.Length == 0 ? null : args);
				if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result, null);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName) {
			foreach (Coroutine c in coroutines)
				if (c.owner == owner && c.methodName == methodName) c.done = true;
		}

		static void Resume(Type phase) {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.owner.IsDead || !c.owner.gameObject.activeInHierarchy) {
					c.done = true;
					continue;
				}
				object w = c.waitingOn;
				bool ready;
				if (phase == typeof(WaitForFixedUpdate)) ready = w is WaitForFixedUpdate && fixedSteps > c.frame;
				else if (phase == typeof(WaitForEndOfFrame)) ready = w is WaitForEndOfFrame;
				else if (w is WaitForSeconds) ready = Time.time >= c.until && frameCount > c.frame;
				else if (w is Coroutine) ready = ((Coroutine)w).done && frameCount > c.frame;
				else ready = w == null && frameCount > c.frame;
				if (ready) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) {
					c.done = true;
					return;
				}
			} catch (Exception e) {
				c.done = true;
				Report(e);
				return;
			}
			object y = c.routine.Current;
			c.waitingOn = y is YieldInstruction ? y : null;
			c.frame = y is WaitForFixedUpdate ? fixedSteps : frameCount;
			if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
		}

		static void Guard(Action a) {
			try {
				a();
			} catch (Exception e) {
				Report(e);
			}
		}

		static void Report(Exception e) {
			string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			// Prints only the exception type, message and first stack line to standard output,
			// where Unity logs the exception with its whole trace to its own console.
			Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + " " + at);
		}

		sealed class MainThread : TaskScheduler {
			readonly List<Task> queue = new List<Task>();

			protected override void QueueTask(Task task) { lock (queue) queue.Add(task); }
			protected override bool TryExecuteTaskInline(Task task, bool previouslyQueued) { return TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

			internal void RunQueued() {
				Task[] tasks;
				lock (queue) {
					tasks = queue.ToArray();
					queue.Clear();
				}
				foreach (Task t in tasks) TryExecuteTask(t);
			}
		}
	}
}
