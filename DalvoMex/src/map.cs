using UnityEngine;

/// <summary>
/// One multiplayer map: the name shown and stored in the room, its preview, and the scene loaded.
/// </summary>
[System.Serializable]
public class map
{
	public string mapName;
	public Texture2D mapPreview;
	public string sceneName;
}
