// Stand-in for the Unity engine: UnityEngine.SceneManagement (loads take effect at the end of the frame).
using System;
using UnityEngine;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public struct Scene {
		internal string m_Name; internal int m_Handle;
		public string name { get { return m_Name; } }
		public int buildIndex { get { return m_Handle; } }
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return m_Name != null; }
		public GameObject[] GetRootGameObjects() { return System.Linq.Enumerable.ToArray(World.Roots()); }
	}

	public static class SceneManager {
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCount { get { return 1; } }
		public static Scene GetActiveScene() { return new Scene { m_Name = World.s_ActiveScene, m_Handle = World.s_SceneIndex }; }
		public static void LoadScene(string sceneName) { World.LoadScene(sceneName); }
		/// <summary>
		/// The mode is ignored here, so an additive load replaces the scene just as Single does.
		/// sceneCount also stays 1.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { World.LoadScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
			World.LoadScene(sceneName);
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
		internal static void RaiseLoaded(string name) {
			Time.MarkLevelLoad();
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}
		internal static void ClearEvents() { sceneLoaded = null; }
	}
}
