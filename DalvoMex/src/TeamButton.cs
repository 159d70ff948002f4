using UnityEngine;

/// <summary>
/// Switches the in-game character panels: 1 team A (SWAT), 2 team B (Mercenary), 3 Zombies,
/// 4 Humans (also used in DM). Any other value hides them all.
/// </summary>
public class TeamButton : MonoBehaviour
{
	public static TeamButton instance;

	public GameObject TeamA;
	public GameObject TeamB;
	public GameObject Zombies;
	public GameObject Humans;

	public int curScreen;

	void Awake()
	{
		instance = this;
	}

	public void SetScreen(int i)
	{
		curScreen = i;

		if (TeamA)
			TeamA.SetActive(i == 1);
		if (TeamB)
			TeamB.SetActive(i == 2);
		if (Zombies)
			Zombies.SetActive(i == 3);
		if (Humans)
			Humans.SetActive(i == 4);
	}
}
