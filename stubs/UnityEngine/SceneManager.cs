// Part of the Unity engine stand-in: SceneManager loads a scene by calling the builder that the host registered for its name (Engine.RegisterScene).
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string m_Name;
		internal Scene(string name) { m_Name = name; }
		public string name => m_Name ?? "";
		public bool IsValid() => !string.IsNullOrEmpty(m_Name);
		public bool isLoaded => IsValid();
		/// <summary>
		/// This stub always gives -1; Unity gives the scene's index in the build settings and -1
		/// only for a scene not in them.
		/// </summary>
		public int buildIndex => -1;
		public GameObject[] GetRootGameObjects()
		{
			string n = name;
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Engine.RootObjects(), g => g.sceneName == n));
		}
		public static bool operator ==(Scene a, Scene b) => a.name == b.name;
		public static bool operator !=(Scene a, Scene b) => a.name != b.name;
		public override bool Equals(object other) => other is Scene s && s == this;
		public override int GetHashCode() => name.GetHashCode();
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
		internal static void RaiseUnloaded(Scene scene) { if (scene.IsValid()) sceneUnloaded?.Invoke(scene); }

		public static Scene GetActiveScene() => new Scene(Engine.activeScene);
		/// <summary>
		/// The count is fixed at 1 here even after an additive load; Unity counts every loaded
		/// scene.
		/// </summary>
		public static int sceneCount => 1;

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName, mode);
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			foreach (GameObject go in Engine.RootObjects())
				if (go.sceneName == sceneName) Object.Destroy(go);
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}
}
