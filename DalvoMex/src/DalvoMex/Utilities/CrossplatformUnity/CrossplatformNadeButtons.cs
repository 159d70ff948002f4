using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DalvoMex.Utilities.Unity.Singleton;

namespace DalvoMex.Utilities.CrossplatformUnity
{
	/// <summary>
	/// The grenade button of the HUD; its child Text shows the grenades left, a click (touch)
	/// throws one.
	/// </summary>
	public class CrossplatformNadeButtons : Singleton<CrossplatformNadeButtons>, IPointerClickHandler
	{
		public Text countText;

		void Awake()
		{
			if (!countText)
				countText = GetComponentInChildren<Text>();
		}

		public void OnPointerClick(PointerEventData data)
		{
			if (WeaponManager.instance)
				WeaponManager.instance.QuickUse(1);
		}
	}
}
