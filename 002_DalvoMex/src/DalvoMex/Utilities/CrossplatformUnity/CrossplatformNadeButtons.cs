using UnityEngine;
using UnityEngine.UI;
using DalvoMex.Utilities.Unity.Singleton;

namespace DalvoMex.Utilities.CrossplatformUnity
{
	/// <summary>
	/// The grenade button of the HUD; its child Text shows the grenades left.
	/// </summary>
	public class CrossplatformNadeButtons : Singleton<CrossplatformNadeButtons>
	{
		public Text countText;

		void Awake()
		{
			if (!countText)
				countText = GetComponentInChildren<Text>();
		}
	}
}
