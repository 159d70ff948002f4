using UnityEngine;

/// <summary>
/// The other half of MainMenu: when isQuit is set, every link handler quits the game instead of
/// opening its page.
/// </summary>
public partial class MainMenu : MonoBehaviour
{
	public bool isQuit;
}
