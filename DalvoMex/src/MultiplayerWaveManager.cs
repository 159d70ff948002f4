/*
 * Runs the wave-survival mode over Photon. The master client keeps the wave schedule, spawns AI
 * and decides when each wave ends. It tells every client through buffered RPCs that set the wave
 * number, the countdown start time and the AI count. All clients measure the countdown against
 * lastTimeWaveEnded using the shared network time. The master removes each finished wave from
 * zombieWaves, so index 0 is its current wave; other clients keep the whole list and index it by
 * currentWave - 1, and OnMasterClientSwitched trims a new master's list to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class MultiplayerWaveManager : MonoBehaviour
{
    public static MultiplayerWaveManager instance;
    public int timeBetweenWaves;
    public Text timeBetweenWavesCountdownText;
    public Text waveMessagePopupText;
    /// <summary>
    /// Networked AI objects spawned by the master; a wave ends only when this list and the current
    /// wave's remaining entries are both empty.
    /// </summary>
    public List<GameObject> aiAlive;
    /// <summary>
    /// On the master, finished waves are removed from the front; other clients keep the full list.
    /// </summary>
    public List<Wave> zombieWaves;
    /// <summary>
    /// Recomputed each master frame from ConnectMenu's per-player value times the room's player
    /// count, capped at maxAILimit.
    /// </summary>
    public int maxAi = 1;
    public AudioClip startWaveSound, endWaveSound;
    private int currentWave = 1, aiSpawned = 0;
    [HideInInspector]
    public double lastTimeWaveEnded;
    /// <summary>
    /// The master's count of AI still to spawn plus AI alive, mirrored to clients through
    /// SetAiRemaining.
    /// </summary>
    private int aiRemaining;
    public Text currentWaveText, aiRemainingText, survivorsAliveText, spectatorsText, killsText;
    public int maxAILimit = 25;
    bool firedOnce;
    public GameObject popup;
    public void Awake()
    {
        instance = this;
        StartCoroutine(InitWhenTimeReady());
    }
    IEnumerator InitWhenTimeReady()
    {
        // PhotonNetwork.time reads 0 until the client is synchronised, so this waits in one-second
        // steps before reading room properties or sending init.
        while (Math.Round(PhotonNetwork.time) == 0)
        {
            yield return new WaitForSeconds(1);
        }
        if (PhotonNetwork.room.customProperties["GameMode"].ToString() != "WaveZombies")
            enabled = false;
        else
        {
            GameResources.instance.CursorLocked = false;
            // Only the master sends init, buffered so players joining later get the same start
            // time, rounded to whole seconds like every later comparison.
            if (PhotonNetwork.isMasterClient)
                gameObject.GetPhotonView().RPC("init", PhotonTargets.AllBuffered, Math.Round(PhotonNetwork.time));
        }
    }
    [PunRPC]
    void init(double t)
    {
        currentWave = 1;
        lastTimeWaveEnded = t;
    }
    [PunRPC]
    void Respawn()
    {
        // Only a client without a live player object is spawned, onto team_1, with the chooser
        // panels hidden; SendMessage reports the join without needing a receiver.
        if (!RoomMultiplayerMenu.instance.Player)
        {
            IngameInterface.instance.InitalCharacterChooserWeapons.SetActive(false);
            IngameInterface.instance.InitalCharacterChooserZombiesTeamHumans.SetActive(false);
            IngameInterface.instance.InitalCharacterChooserZombiesTeamZombies.SetActive(false);
            RoomMultiplayerMenu.instance.SpawnPlayer(RoomMultiplayerMenu.instance.team_1.teamName);
            RoomMultiplayerMenu.instance.SendMessage("PlayerJoinedTeam", RoomMultiplayerMenu.instance.team_1.teamName, SendMessageOptions.DontRequireReceiver);
        }
    }
    [PunRPC]
    void SetCurrentWave(int waveNumber, double time)
    {
        // Setting lastTimeWaveEnded to the send time restarts the countdown on every client; the
        // wave music stops until WaveStarted plays the next one.
        currentWave = waveNumber;
        lastTimeWaveEnded = time;
        GetComponent<AudioSource>().Stop();
    }
    [PunRPC]
    void GameOver()
    {
        GetComponent<AudioSource>().Stop();
        RoomMultiplayerMenu.instance.gameOver = true;
        // Each HUD is read before its manager component is destroyed, because the reference comes
        // from that component.
        var hud = WaveZombieSpectatorManager.instance.HUD;
        Destroy(WaveZombieSpectatorManager.instance);
        Destroy(hud);
        hud = WaveHumanSpectatorManager.instance.HUD;
        Destroy(WaveHumanSpectatorManager.instance);
        Destroy(hud);
        Audio.instance.PlaySound(RoomMultiplayerMenu.instance.waveMultiplayerWinSound, 1, transform.position);
        RoomMultiplayerMenu.instance.StartCoroutine(RoomMultiplayerMenu.instance.Restart(10));
        RoomMultiplayerMenu.instance.ShowGameOverUIWave(true);
        // Disabling stops Update, so no further spawning or HUD updates happen here.
        enabled = false;
    }
    [PunRPC]
    void SetAiRemaining(int remaining)
    {
        aiRemaining = remaining;
    }
    [PunRPC]
    void AiSpawned(int id)
    {
        // The id is the spawned AI's Photon view id; any exception from the zombie spectator
        // manager is ignored.
        try
        {
            WaveZombieSpectatorManager.instance.ZombieSpawned(id);
        }
        catch { }
    }
    [PunRPC]
    void WaveStarted(int waveNumber)
    {
        // On the master, finished waves have been removed, so the current wave is at index 0.
        int wave = PhotonNetwork.isMasterClient ? 0 : currentWave - 1;
        // The wave's own sound plays only if the list reaches that index.
        if (zombieWaves.Count > wave)
        {
            GetComponent<AudioSource>().clip = zombieWaves[wave].sound;
            GetComponent<AudioSource>().Play();
        }
    }
    void Update()
    {
        // Nothing runs before the wave start time arrives (init), nor in other game modes.
        if (lastTimeWaveEnded == 0)
            return;
        survivorsAliveText.text = "Survivors alive: " + WaveHumanSpectatorManager.instance.players.Count;
        // Spectators are room players without an entry in playerData.
        spectatorsText.text = "Spectators alive: " + (PhotonNetwork.room.playerCount - RoomMultiplayerMenu.instance.playerData.Count);
        killsText.text = "Kills: " + PhotonNetwork.player.customProperties["Kills"];
        // Example: with timeBetweenWaves 10, 4.3 s elapsed rounds to 4 and shows "begins in 6
        // seconds".
        if (Math.Round(PhotonNetwork.time - lastTimeWaveEnded) < timeBetweenWaves)
        {
            firedOnce = false;
            timeBetweenWavesCountdownText.gameObject.SetActive(true);
            timeBetweenWavesCountdownText.text = "The next wave begins in " + (timeBetweenWaves - Math.Round(PhotonNetwork.time - lastTimeWaveEnded)) + " seconds.";
            if (PhotonNetwork.isMasterClient)
            {
                // The master's list holds only the current and later waves, so the total is
                // currentWave + Count - 1; for example, wave 3 with 3 waves left gives 3/5.
                // Returning here keeps the master from spawning during the countdown.
                currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + zombieWaves.Count - 1);
                return;
            }
        }
        else
        {
            // Rounding makes this hold for every frame in about one second. firedOnce keeps the
            // wave start (RPCs, popup, start sound) to the first frame of that window. It is reset
            // in the countdown and once the elapsed time goes past the mark.
            if (Math.Round(PhotonNetwork.time - lastTimeWaveEnded) == timeBetweenWaves && !firedOnce)
            {
                // Players are spawned by this RPC only at the first wave; later waves get Respawn
                // when the previous wave ends.
                if (currentWave == 1 && PhotonNetwork.isMasterClient)
                    gameObject.GetPhotonView().RPC("Respawn", PhotonTargets.All);
                timeBetweenWavesCountdownText.gameObject.SetActive(false);
                currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + zombieWaves.Count - 1);
                waveMessagePopupText.gameObject.SetActive(true);
                // The master reads index 0 because finished waves are removed from its list;
                // clients index their full list by wave number.
                if (PhotonNetwork.isMasterClient)
                    waveMessagePopupText.text = zombieWaves[0].msg;
                else
                    waveMessagePopupText.text = zombieWaves[currentWave - 1].msg;
                // Hides the popup after two seconds of real time.
                StartCoroutine(AiSpawner.WaitForSecondsRealtime(2, HideWavePopupMessage));
                // Only the master announces the start, sent through the server and buffered for
                // late joiners.
                if (PhotonNetwork.isMasterClient)
                    gameObject.GetPhotonView().RPC("WaveStarted", PhotonTargets.AllBufferedViaServer, currentWave);
                if (!firedOnce)
                {
                    Audio.instance.PlaySound(startWaveSound, 1, transform.position);
                    firedOnce = true;
                }
            }
            else
            {
                if (Math.Round(PhotonNetwork.time - lastTimeWaveEnded) > timeBetweenWaves)
                {
                    firedOnce = false;
                }
            }
        }
        if (PhotonNetwork.isMasterClient)
        {
            // Example: 6 per player with 5 players gives 30, cut to the default limit of 25.
            maxAi = ConnectMenu.instance.maxAi * PhotonNetwork.room.playerCount;
            if (maxAi > maxAILimit)
                maxAi = maxAILimit;
            // At most one AI spawns per frame, and only while fewer than maxAi are alive; at or
            // above the cap, none of this runs, including the remaining-count update.
            if (aiAlive.Count != maxAi)
            {
                if (aiAlive.Count < maxAi)
                {
                    int toSpawn = 0;
                    foreach (WaveAi w in zombieWaves[0].Ai)
                    {
                        toSpawn += w.numberToSpawn;
                    }
                    // The RPC goes out only when the count changes.
                    if (toSpawn + aiAlive.Count != aiRemaining)
                    {
                        aiRemainingText.text = "Ai remaining: " + (toSpawn + aiAlive.Count);
                        gameObject.GetPhotonView().RPC("SetAiRemaining", PhotonTargets.AllBuffered, toSpawn + aiAlive.Count);
                    }
                    // Entries are removed as they reach zero, so an empty list with no live AI
                    // means the wave is over.
                    if (zombieWaves[0].Ai.Count + aiAlive.Count == 0)
                    {
                        zombieWaves.RemoveAt(0);
                        if (zombieWaves.Count == 0)
                        {
                            gameObject.GetPhotonView().RPC("GameOver", PhotonTargets.AllBuffered);
                        }
                        else
                        {
                            // Sending the current time restarts the countdown for the next wave;
                            // Respawn brings back players without a live object.
                            gameObject.GetPhotonView().RPC("SetCurrentWave", PhotonTargets.AllBuffered, currentWave + 1, Math.Round(PhotonNetwork.time));
                            gameObject.GetPhotonView().RPC("Respawn", PhotonTargets.AllViaServer);
                            Audio.instance.PlaySound(endWaveSound, 1, transform.position);
                        }
                    }
                    else if (zombieWaves[0].Ai.Count != 0)
                    {
                        // Picks a random spawn point and a random still-spawnable entry of the
                        // current wave.
                        int spawnPoint = UnityEngine.Random.Range(0, zombieWaves[0].spawnPoints.Count);
                        int entry = new System.Random(System.DateTime.Now.Millisecond).Next(0, zombieWaves[0].Ai.Count);
                        // Instantiated over the network by prefab name at the chosen point.
                        var g = PhotonNetwork.Instantiate(zombieWaves[0].Ai[entry].prefab.name, zombieWaves[0].spawnPoints[spawnPoint].position, Quaternion.identity, 0);
                        aiAlive.Add(g);
                        aiSpawned++;
                        zombieWaves[0].Ai[entry].numberToSpawn--;
                        // Removing exhausted entries keeps the random pick and the end-of-wave
                        // test valid.
                        if (zombieWaves[0].Ai[entry].numberToSpawn == 0)
                        {
                            zombieWaves[0].Ai.RemoveAt(entry);
                        }
                        // Tells every client, including later joiners, which view id belongs to
                        // the new AI.
                        gameObject.GetPhotonView().RPC("AiSpawned", PhotonTargets.AllBuffered, g.GetPhotonView().viewID);
                    }
                }
            }
        }
        else
        {
            aiRemainingText.text = "Ai remaining: " + aiRemaining;
            // Clients keep the full wave list, so its count is the total.
            currentWaveText.text = "Wave#: " + currentWave + "/" + zombieWaves.Count;
        }
    }
    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (WaveHumanSpectatorManager.instance)
        {
            // The popup shows unless exactly one survivor is listed.
            if (WaveHumanSpectatorManager.instance.players.Count - 1 != 0)
            {
                popup.SetActive(true);
                if (PhotonNetwork.isMasterClient)
                {
                    // Example: at wave 3 the new master drops two entries, so index 0 is wave 3,
                    // matching the master's indexing.
                    for (int i = 0; i < currentWave - 1; i++)
                    {
                        zombieWaves.RemoveAt(0);
                    }
                    // Resending the same wave with the current time restarts that wave's countdown
                    // on all clients.
                    gameObject.GetPhotonView().RPC("SetCurrentWave", PhotonTargets.AllBuffered, currentWave, Math.Round(PhotonNetwork.time));
                }
            }
        }
    }
    void HideWavePopupMessage()
    {
        waveMessagePopupText.gameObject.SetActive(false);
    }
}
