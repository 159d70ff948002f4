/// <summary>
/// One entry of a saved wave (read with JsonUtility): the Resources path of the AI prefab and how
/// many to spawn.
/// </summary>
[System.Serializable]
public class XmlWaveAi
{
	public string prefab;
	public int numberToSpawn;
}
