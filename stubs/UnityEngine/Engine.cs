// Part of the Unity engine stand-in: the player loop that the host drives (not a Unity API).
// It keeps the scene's objects, runs Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy,
// coroutines and Invoke, advances Time by a fixed step, destroys at the end of the frame, and loads scenes
// through the builders that the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameStep = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<(Object obj, float time)> timedDestroy = new List<(Object, float)>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly Coroutines coroutines = new Coroutines();
		internal static readonly Invokes invokes = new Invokes();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
		static List<Component> deferredAwake;
		static int buildingAsset;

		/// Every scene name that the game asked to load, in order.
		public static readonly List<string> sceneRequests = new List<string>();
		/// Every exception and error that the game logged.
		public static readonly List<string> errors = new List<string>();
		public static string activeScene = "";

		/// Points PlayerPrefs and Application.persistentDataPath at a folder, destroys every object and starts time again.
		public static void Reset(string dataPath)
		{
			foreach (GameObject go in objects.ToArray()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); toDestroy.Clear(); timedDestroy.Clear(); pendingLoads.Clear();
			coroutines.Clear(); invokes.Clear(); prefabs.Clear(); Physics.Reset();
			sceneRequests.Clear(); errors.Clear();
			activeScene = "";
			deferredAwake = null;
			Time.Reset();
			Application.SetDataPath(dataPath);
			SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
			Random.InitState(Guid.NewGuid().GetHashCode());
			PlayerPrefs.Load();
		}

		// --- Registration by the host ---
		public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;
		public static bool HasScene(string name) => sceneBuilders.ContainsKey(name);
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

		internal static GameObject LoadPrefab(string path)
		{
			if (prefabs.TryGetValue(path, out GameObject go) && go != null) return go;
			if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
			buildingAsset++;
			try { go = build(); }
			finally { buildingAsset--; }
			go.name = path.Split('/').Last();
			return prefabs[path] = go;
		}

		// --- Objects ---
		internal static void Register(GameObject go)
		{
			if (buildingAsset > 0) { go.isAsset = true; return; }
			go.sceneName = activeScene;
			objects.Add(go);
		}
		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed).ToArray();
		public static IEnumerable<GameObject> RootObjects() => SceneObjects().Where(g => g.transform.parent == null);

		internal static void OnComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (go.isAsset) return;
			if (deferredAwake != null) { deferredAwake.Add(c); return; }
			if (go.activeInHierarchy) Awaken(c);
		}

		static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (c is MonoBehaviour) Messages.Call(c, "Awake");
			else Messages.Invoke(c, "Awake", null, out _); // the engine's own components (a particle system plays on awake)
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				if (c is MonoBehaviour) Messages.Call(c, "OnEnable");
				else Messages.Invoke(c, "OnEnable", null, out _);
			}
		}

		/// Runs the builder with Awake and OnEnable held back until every object it makes exists, as a scene load does.
		public static void BuildAwake(Action build)
		{
			var outer = deferredAwake;
			deferredAwake = new List<Component>();
			List<Component> created;
			try { build(); }
			finally { created = deferredAwake; deferredAwake = outer; }
			foreach (Component c in created)
				if (c.gameObject.activeInHierarchy) { if (outer != null) outer.Add(c); else Awaken(c); }
		}

		internal static void OnActiveChanged(GameObject root, bool nowActive)
		{
			foreach (GameObject go in root.SelfAndDescendants(true).ToArray())
			{
				if (go != root && !go.activeSelf) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || go.isAsset) continue;
					if (nowActive)
					{
						if (!c.awoken) { if (deferredAwake != null) deferredAwake.Add(c); else Awaken(c); }
						else if (c is Behaviour b && b.enabled) Messages.Call(c, "OnEnable");
					}
					else
					{
						if (c.awoken && c is Behaviour b && b.enabled) Messages.Call(c, "OnDisable");
						if (c is MonoBehaviour mb) coroutines.StopAll(mb);
					}
				}
			}
		}

		// --- Destroy ---
		internal static void MarkForDestroy(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }
		internal static void DestroyLater(Object obj, float time) => timedDestroy.Add((obj, time));

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in go.SelfAndDescendants(true).ToArray()) // the parent first: its OnDestroy still finds its children's components, as in the engine
				{
					bool active = g.activeInHierarchy;
					foreach (Component c in g.components.ToArray()) DestroyComponent(c, active);
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform?.m_Parent?.children.Remove(go.transform);
				if (go.transform != null) go.transform.m_Parent = null;
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c)
			{
				DestroyComponent(c, c.gameObject != null && c.gameObject.activeInHierarchy);
				c.gameObject?.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed) return;
			if (active && c.awoken && c is Behaviour b && b.enabled) Messages.Call(c, "OnDisable");
			if (c.awoken && c is MonoBehaviour) Messages.Call(c, "OnDestroy");
			if (c is MonoBehaviour mb) { coroutines.StopAll(mb); invokes.Cancel(mb, null); }
			c.destroyed = true;
		}

		static void ProcessDestroys()
		{
			for (int i = timedDestroy.Count - 1; i >= 0; i--)
				if (timedDestroy[i].time <= Time.time) { MarkForDestroy(timedDestroy[i].obj); timedDestroy.RemoveAt(i); }
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		// --- Scenes ---
		internal static AsyncOperation RequestScene(string name, LoadSceneMode mode)
		{
			sceneRequests.Add(name);
			if (!sceneBuilders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			pendingLoads.Add((name, mode, op));
			return op;
		}

		/// Loads a scene at once (the host's first scene, and tests).
		public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			sceneRequests.Add(name);
			LoadScene(name, mode);
		}

		static void LoadScene(string name, LoadSceneMode mode)
		{
			if (!sceneBuilders.TryGetValue(name, out Action build)) throw new ArgumentException("Unknown scene: " + name);
			if (mode == LoadSceneMode.Single)
			{
				Scene old = SceneManager.GetActiveScene();
				foreach (GameObject go in RootObjects().Where(g => !g.dontDestroyOnLoad).ToArray()) DestroyNow(go);
				SceneManager.RaiseUnloaded(old);
				Time.timeSinceLevelLoadStart = Time.time;
			}
			string previous = activeScene;
			activeScene = name;
			BuildAwake(build);
			ProcessDestroys(); // what the scene's Awake destroys (a duplicate of a kept manager) is gone before its first frame
			if (mode == LoadSceneMode.Additive) activeScene = previous;
			SceneManager.RaiseLoaded(new Scene(name), mode);
		}

		// --- The frame ---
		public static void Step()
		{
			Time.Advance(FrameStep);
			// Every queued asynchronous load is built and finished at the start of the next Step.
			// In Unity, an asynchronous scene load can span several frames.
			while (pendingLoads.Count > 0)
			{
				var load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.name, load.mode);
				load.op.Finish();
			}

			RunStarts();
			// FixedUpdate runs exactly once per Step, with a fixed 0.02-second step. In Unity,
			// FixedUpdate can run zero, one or several times in a rendered frame, depending on how
			// long that frame took.
			ForEachBehaviour("FixedUpdate");
			coroutines.Resume(Coroutines.Phase.Fixed);
			foreach (AI.NavMeshAgent agent in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<AI.NavMeshAgent>()).Where(a => a.enabled).ToArray()) agent.Step(FrameStep);
			Physics.Simulate(FrameStep);
			ForEachBehaviour("Update");
			foreach (Animator animator in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Animator>()).Where(a => a.enabled).ToArray()) animator.Step(Time.deltaTime);
			invokes.Run();
			coroutines.Resume(Coroutines.Phase.Update);
			ForEachBehaviour("LateUpdate");
			coroutines.Resume(Coroutines.Phase.EndOfFrame);
			ProcessDestroys();
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		/// Runs frames until the condition holds or the frames run out; returns whether it held.
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
			return condition();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (!mb.started && mb.awoken)
				{
					mb.started = true;
					Messages.Call(mb, "Start");
				}
		}

		static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) list.Add(mb);
			}
			return list;
		}

		static void ForEachBehaviour(string message)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.destroyed || !mb.isActiveAndEnabled) continue;
				if (!mb.started) { mb.started = true; Messages.Call(mb, "Start"); if (mb.destroyed || !mb.isActiveAndEnabled) continue; }
				Messages.Invoke(mb, message, null, out _);
			}
		}
	}
}
