// Stand-in for the Unity engine: SceneManagement (scenes are builders the host registers with Engine.RegisterScene).
using System;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Only Single is defined in this stub, while Unity's LoadSceneMode also has Additive, so
	/// RaiseLoaded always reports Single.
	/// </summary>
	public enum LoadSceneMode { Single = 0 }

	public struct Scene
	{
		internal int index;
		public string name => Engine.SceneName(index) ?? "";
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
		public static Scene GetActiveScene() => new Scene { index = Engine.activeSceneIndex };
		public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, null);
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			if (Engine.SceneIndex(sceneName) >= 0) Engine.RequestLoad(sceneName, op);
			else { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); op.isDone = true; }
			return op;
		}
	}
}
