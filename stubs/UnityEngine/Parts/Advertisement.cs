// Stand-in for the Unity engine: the ad service (UnityEngine.Advertisements); Initialize prints what it would do.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }
		public static void Initialize(string gameId, bool testMode = false)
		{
			System.Console.WriteLine("[ads] Initialize " + gameId);
			isInitialized = true;
		}
	}
}
