using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A single-player match to resume on the next map load. Its readers take their values from it
/// when one exists; nothing in the game makes one yet.
/// </summary>
public class Save : MonoBehaviour
{
	public static Save Instance;

	/// <summary>
	/// Seconds of the match already played.
	/// </summary>
	public double spanTime;
	public int aiToKill;
	public int killRemain;
	public int matchTimeInSeconds;
	public int currentWave;
	public XmlWaves waves = new XmlWaves();
	public string enemyType;
	public int maxAi;
	public int kills;
	public int upgradePoints;
	public int numberOfCollectibleObjectsToSpawn;
	public int remainingObjects;
	public Vector3 playerPos;
	public int playerHealth;

	[System.Serializable]
	public class XmlWaves
	{
		public List<XmlWave> xsw = new List<XmlWave>();
	}

	/// <summary>
	/// A wave still to play: its message and its AI entries, each JSON of an XmlWaveAi.
	/// </summary>
	[System.Serializable]
	public class XmlWave
	{
		public string msg;
		public string[] Ai;
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
