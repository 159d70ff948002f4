/*
 * Spawns the local player when this spawn point's mode matches the mode chosen in ConnectMenu, and
 * otherwise disables itself.
 */
using UnityEngine;

public class SingleplayerPlayerSpawn : MonoBehaviour {
    public AiSpawner.AiSpawnerStates gameMode;
    public GameObject humanPlayerPrefab;
    public GameObject zombiePlayerPrefab;

    private void Start()
    {
        // && binds tighter than ||, so these are three mode pairs; no pair is given for the wave
        // state, so spawn points set to it are disabled.
        if (gameMode == AiSpawner.AiSpawnerStates.SpFindObject && ConnectMenu.instance.gameMode == "SpFind Object" ||
            gameMode == AiSpawner.AiSpawnerStates.SpKillANumberOfZombies && ConnectMenu.instance.gameMode == "SpKill a number of zombies" ||
            gameMode == AiSpawner.AiSpawnerStates.SpTime && ConnectMenu.instance.gameMode == "SpTime")
        {
            var save = Save.Instance;
            // A Save instance takes priority over enemy type: the human prefab is placed at the
            // saved position with the saved health. An enemy type outside the three names checked
            // spawns nothing.
            if (save)
            {
                GameObject player = Instantiate(humanPlayerPrefab, save.playerPos, Quaternion.identity);
                player.GetComponentInParent<SinglePlayerDamage>().hp = save.playerHealth;
            }
            else if (ConnectMenu.instance.enemyType == "ImZombie")
            {
                Instantiate(zombiePlayerPrefab, transform.position, Quaternion.identity);
            }
            else if (ConnectMenu.instance.enemyType == "Humans" || ConnectMenu.instance.enemyType == "Zombies")
            {
                Instantiate(humanPlayerPrefab, transform.position, Quaternion.identity);
            }
        }
        else
        {
            enabled = false;
        }
    }
}
