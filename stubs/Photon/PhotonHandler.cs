// Stand-in for PUN's hidden handler object: a DontDestroyOnLoad GameObject whose Update runs the network work on the main thread.
using UnityEngine;

internal class PhotonHandler : MonoBehaviour
{
	static PhotonHandler instance;

	internal static void Ensure()
	{
		if (instance != null) return;
		GameObject go = new GameObject("PhotonMono");
		DontDestroyOnLoad(go);
		instance = go.AddComponent<PhotonHandler>();
	}

	void Update()
	{
		PhotonNetwork.Pump();
	}

	void OnLevelWasLoaded(int level)
	{
		PhotonNetwork.LevelLoaded();
	}
}
