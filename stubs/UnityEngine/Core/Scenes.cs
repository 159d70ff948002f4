// Stand-in for the Unity engine: SceneManagement (scenes are builders the host registers with Engine.RegisterScene).
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int index;
		public string name => Engine.SceneName(index) ?? "";
		public int buildIndex => index;
		public bool isLoaded => index == Engine.activeSceneIndex;
		public bool IsValid() => index >= 0;
		public string path => "Assets/Scenes/" + name + ".unity";
		public static bool operator ==(Scene a, Scene b) => a.index == b.index;
		public static bool operator !=(Scene a, Scene b) => a.index != b.index;
		public override bool Equals(object o) => o is Scene s && s.index == index;
		public override int GetHashCode() => index;
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		internal static void ClearHandlers() { sceneLoaded = null; }
		internal static void RaiseLoaded(Scene s)
		{
			try { sceneLoaded?.Invoke(s, LoadSceneMode.Single); } catch (Exception e) { Debug.LogException(e); }
		}
		public static int sceneCount => Engine.activeSceneIndex >= 0 ? 1 : 0;
		public static int sceneCountInBuildSettings => Engine.SceneCount;
		public static Scene GetActiveScene() => new Scene { index = Engine.activeSceneIndex };
		public static Scene GetSceneByName(string name) => new Scene { index = Engine.SceneIndex(name) };
		public static Scene GetSceneByBuildIndex(int index) => new Scene { index = Engine.SceneName(index) != null ? index : -1 };
		public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, null);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
		public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.SceneName(sceneBuildIndex) ?? ("#" + sceneBuildIndex));
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			if (Engine.SceneIndex(sceneName) >= 0) Engine.RequestLoad(sceneName, op);
			else { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); op.isDone = true; }
			return op;
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(Engine.SceneName(sceneBuildIndex) ?? ("#" + sceneBuildIndex));
	}
}
