using UnityEngine;
using UnityEngine.UI;

public class SpProfile : MonoBehaviour {
    public Text text;

	/// <summary>
	/// Shows the account's singleplayer zombie kills, soldier kills and deaths, one per line, each
	/// time the object is enabled.
	/// </summary>
	void OnEnable()
    {
        text.text = "Kills zombie: " + Authentication.instance.MyAccount.KillZombieSp
            + System.Environment.NewLine + "Kills soldier: " + Authentication.instance.MyAccount.KillSoldierSp
            + System.Environment.NewLine + "Total death: " + Authentication.instance.MyAccount.TotalDeathSp;
    }
}
