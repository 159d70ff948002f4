/*
 * Describes one enemy wave: a popup message, the enemy prefabs with how many of each to spawn, the
 * points to spawn them at, and a sound clip. The spawner takes one AI at a time from the front
 * wave, decrementing WaveAi counts and removing spent entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Wave
{
    public string msg;

    //aiToSpawn data container
    public List<WaveAi> Ai;

    public List<Transform> spawnPoints;

    public AudioClip sound;

    public Wave(string msg, string[] ai)
    {
        //msg assignment
        this.msg = msg;

        //instance the ai list variable
        List<WaveAi> waveAis = new List<WaveAi>();

        //data processing of the ai
        foreach (string s in ai)
        {
            // Each string is parsed as JSON, and its prefab is loaded from Resources by name.
            // Entries that load the same prefab merge, so counts of 3 and 2 become one entry of 5.
            // spawnPoints and sound stay unset.
            bool merged = false;
            foreach (WaveAi a in waveAis)
            {
                if (a.prefab == Resources.Load<GameObject>(JsonUtility.FromJson<XmlWaveAi>(s).prefab))
                {
                    a.numberToSpawn += JsonUtility.FromJson<XmlWaveAi>(s).numberToSpawn;
                    merged = true;
                    break;
                }
            }
            if (!merged)
            {
                waveAis.Add(new WaveAi(Resources.Load<GameObject>(JsonUtility.FromJson<XmlWaveAi>(s).prefab), JsonUtility.FromJson<XmlWaveAi>(s).numberToSpawn));
            }
        }

        //assignment of the ai
        Ai = waveAis;
    }
}
[System.Serializable]
public class WaveAi
{
    public GameObject prefab;
    /// <summary>
    /// Counted down per spawn; the spawner removes the entry at zero.
    /// </summary>
    public int numberToSpawn;

    public WaveAi(GameObject prefab, int numberToSpawn)
    {
        this.prefab = prefab;
        this.numberToSpawn = numberToSpawn;
    }
}
