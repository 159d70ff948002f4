using UnityEngine;

namespace DalvoMex.Utilities.Unity.DontDestroyOnLoad
{
	/// <summary>
	/// Keeps its object across scene loads.
	/// </summary>
	public class DontDestroyOnLoad : MonoBehaviour
	{
		void Awake()
		{
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}
	}
}
