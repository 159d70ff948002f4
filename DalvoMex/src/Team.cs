using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One side of a match: its name ("SWAT"/"Mercenary" in TDM, "Humans"/"Zombies" in the zombie
/// modes) and where its players spawn.
/// </summary>
[System.Serializable]
public class Team
{
	public string teamName;
	public List<Transform> spawnPoints = new List<Transform>();
}
