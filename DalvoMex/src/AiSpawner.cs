/*
 * Spawns and tracks enemy AI for single-player modes and drives each mode's counters, clock and
 * end condition. SetGameMode must run first: it reads the options, applies saved progress when a
 * Save instance exists, picks the state and sets the flag that Update waits for. Update then
 * either keeps topping the alive count up toward maxAi through the SpawnZombie or SpawnHuman
 * coroutines, or, in wave mode, spawns from the front wave, counts down between waves and drops
 * each finished wave. refTime and lastTimeWaveEnded hold seconds since DateTime.MinValue, so the
 * current such value minus either gives elapsed seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DalvoMex.Utilities.Unity.Singleton;


public class AiSpawner : Singleton<AiSpawner>
{
    /// <summary>
    /// Team 1's spawn points. Update reloads them each frame in the non-wave modes, and a spawn
    /// coroutine then picks one at random.
    /// </summary>
    private List<Transform> spawnPoints;

    /// <summary>
    /// The current game mode. SetGameMode maps its mode strings to these values; an unmatched
    /// string leaves the default value, SpFindObject.
    /// </summary>
    public enum AiSpawnerStates
    {
        SpFindObject,
        SpKillANumberOfZombies,
        SpTime,
        SpWave
    }
    private AiSpawnerStates _state;





    /// <summary>
    /// Shown kill count. Without a SinglePlayerGameManager, Update recomputes it each frame as
    /// aiSpawned minus aiAlive.Count and clamps it at zero. With one, Update leaves it as it was
    /// set.
    /// </summary>
    public int kills = 0;
    public Text killsText;

    public GameObject findObjectModeUI;
    public Text objectsRemainingText;

    public GameObject timeModeUI;

    public GameObject killNumberOfAiUI;
    public Text killsToFinishText;

    public GameObject waveUI;
    public Text currentWaveText;

    public Text aiRemainingText;
    public Text waveMessagePopupText;
    public Text timeBetweenWavesCountdownText;

    public AudioClip startWaveSound;
    public AudioClip endWaveSound;
    /// <summary>
    /// Read-only view of the mode; inside this class only SetGameMode changes it.
    /// </summary>
    public AiSpawnerStates state
    {
        get
        {
            return _state;
        }
    }



    // Fields filled via the interface
    // Begin section;


    public int timeBetweenWaves;
    /// <summary>
    /// Scaled seconds a non-wave spawn stays inactive before MoveAiAfterSpawnTime places and
    /// activates it.
    /// </summary>
    public int secondsInBetweenAiSpawn;
    /// <summary>
    /// Spawning runs only while aiAlive.Count differs from this value. TryParse sets it to 0 when
    /// the MaxAi option is missing or is not a number.
    /// </summary>
    public int maxAi;
    /// <summary>
    /// Compared with "Zombies", "Humans" and "ImZombie". The last two both use the human pool and
    /// the human waves, and any other value spawns nothing.
    /// </summary>
    public string enemyType;
    /// <summary>
    /// Kill target: kill mode ends once aiSpawned minus aiAlive.Count reaches it.
    /// </summary>
    public int aiToKill;
    /// <summary>
    /// Length of the timed mode in seconds. The option overwrites the default of 120, and a failed
    /// parse sets it to 0; a save then overrides both.
    /// </summary>
    public int matchTimeInSeconds = 120;
    // End section;



    // Inner fields
    // Begin section;


    [HideInInspector]
    public double refTime;


    /// <summary>
    /// Every spawned AI still counted as alive. Objects are added while still inactive, so spawns
    /// that are waiting to appear count toward maxAi. The kill count and wave completion both
    /// depend on entries leaving this list.
    /// </summary>
    public List<GameObject> aiAlive;

    /// <summary>
    /// Prefabs that the non-wave modes pick from at random.
    /// </summary>
    public List<GameObject> zombieAiPool;
    public List<GameObject> humanAiPool;

    public int currentWave;

    // All the waves in the game
    public List<Wave> zombieWaves;
    /// <summary>
    /// In both wave lists, index 0 is the wave in progress and finished waves are removed from the
    /// front, so Count is the number of waves left, including the current one.
    /// </summary>
    public List<Wave> humanWaves;

    /// <summary>
    /// Total AI spawned this match, seeded from the save in kill mode; kills are derived as this
    /// value minus aiAlive.Count.
    /// </summary>
    public int aiSpawned = 0;

    /// <summary>
    /// When the last wave ended, in the same seconds as refTime; wave mode counts the gap to the
    /// next wave from it.
    /// </summary>
    private double lastTimeWaveEnded;
    /// <summary>
    /// Set once the start sound has played for the current wave start.
    /// </summary>
    private bool firedOnce;

    /// <summary>
    /// Points that wave mode spawns at. Awake copies them into each wave, and they are copied again
    /// into the current wave whenever its own list runs empty.
    /// </summary>
    public List<Transform> waveSpawnPoints;
    /// <summary>
    /// False until SetGameMode finishes; Update does nothing before then.
    /// </summary>
    private bool initalized;


    /// <summary>
    /// Adds every wave spawn point to each wave's own list, because spawning removes each used
    /// point from the current wave's list. Each wave's spawnPoints list must already exist.
    /// </summary>
    public void Awake()
    {
        foreach (Wave wave in zombieWaves)
        {
            foreach (Transform sp in waveSpawnPoints)
            {
                wave.spawnPoints.Add(sp);
            }
        }
        foreach (Wave wave in humanWaves)
        {
            foreach (Transform sp in waveSpawnPoints)
            {
                wave.spawnPoints.Add(sp);
            }
        }
    }

    /// <summary>
    /// Starts a mode from string options such as MaxAi, EnemyType, AiToKill and Match time. A
    /// missing key leaves the string null, which makes the parsed number 0.
    /// </summary>
    public void SetGameMode(string gameMode, Dictionary<string, string> options)
    {
        if (Save.Instance)
        {
            // Current time rounded to whole seconds. Subtracting the saved spanTime backdates the
            // start so time already played counts; with 90 s saved, the elapsed clock shows 01:30
            // at once.
            refTime = System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds);
            refTime -= Save.Instance.spanTime;
        }
        else
        {
            refTime = System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds);
        }


        // There is no default case: an unknown mode reads no options and leaves the state at
        // SpFindObject, yet the spawner is still marked initialized below.
        switch (gameMode)
        {
            case "SpFind Object":

                string findMaxAiText = "";
                options.TryGetValue("MaxAi", out findMaxAiText);
                int.TryParse(findMaxAiText, out maxAi);

                options.TryGetValue("EnemyType", out enemyType);

                _state = AiSpawnerStates.SpFindObject;

                break;







            case "SpKill a number of zombies":

                string killMaxAiText = "";
                options.TryGetValue("MaxAi", out killMaxAiText);
                int.TryParse(killMaxAiText, out maxAi);

                options.TryGetValue("EnemyType", out enemyType);

                string aiToKillText = "";
                options.TryGetValue("AiToKill", out aiToKillText);
                int.TryParse(aiToKillText, out aiToKill);

                if (Save.Instance)
                {
                    // A save replaces the parsed target and derives aiSpawned from the kills still
                    // to make. Target 20 with 7 remaining gives aiSpawned 13, so the text reads
                    // Kill 7.
                    aiToKill = Save.Instance.aiToKill;
                    aiSpawned = aiToKill - Save.Instance.killRemain;
                }

                killNumberOfAiUI.SetActive(true);
                killsToFinishText.text = "Kill " + (aiToKill - aiSpawned) + " to finish this mission";


                _state = AiSpawnerStates.SpKillANumberOfZombies;





                break;

            case "SpTime":
                string timeMaxAiText = "";
                options.TryGetValue("MaxAi", out timeMaxAiText);
                int.TryParse(timeMaxAiText, out maxAi);

                options.TryGetValue("EnemyType", out enemyType);


                string matchTimeText = "";
                options.TryGetValue("Match time", out matchTimeText);
                int.TryParse(matchTimeText, out matchTimeInSeconds);

                if (Save.Instance)
                {
                    matchTimeInSeconds = Save.Instance.matchTimeInSeconds;


                    timeModeUI.SetActive(true);
                    // Integer division shows whole minutes only: 120 s total minus 30 s played
                    // gives 90, shown as 1 minute.
                    timeModeUI.transform.GetChild(0).GetComponent<Text>().text = "Try to survive " + (matchTimeInSeconds - (int)Save.Instance.spanTime) / 60 + " minutes";
                }
                else
                {
                    timeModeUI.SetActive(true);
                    timeModeUI.transform.GetChild(0).GetComponent<Text>().text = "Try to survive " + (matchTimeInSeconds) / 60 + " minutes";
                }

                _state = AiSpawnerStates.SpTime;

                break;

            case "SpWave":


                string waveMaxAiText = "";
                options.TryGetValue("MaxAi", out waveMaxAiText);
                int.TryParse(waveMaxAiText, out maxAi);

                options.TryGetValue("EnemyType", out enemyType);

                // Makes the first wave also wait timeBetweenWaves seconds from the mode start.
                lastTimeWaveEnded = refTime;

                // On a room restart, the stored wave number resumes the match: wave 3 drops the
                // first 2 waves from the list that matches enemyType. This branching uses the
                // enemyType parsed above, before the save overrides it below.
                if (ConnectMenu.instance.isRoomRestarting)
                {
                    int crtWave = int.Parse(ConnectMenu.instance.lastSpMatchDetail["CurrentWave"]);
                    currentWave = crtWave;

                    for (int i = 0; i < crtWave - 1; i++)
                    {
                        if (enemyType == "Humans" || enemyType == "ImZombie")
                        {
                            humanWaves.RemoveAt(0);
                        }
                        else if (enemyType == "Zombies")
                        {
                            zombieWaves.RemoveAt(0);
                        }
                    }


                }

                if (Save.Instance)
                {


                    // A save replaces the wave list with the saved waves. Each saved wave takes
                    // the spawn points of the wave at the same index in the current list, so the
                    // current list must be at least as long as the saved one.
                    currentWave = Save.Instance.currentWave;

                    if (enemyType == "Humans" || enemyType == "ImZombie")
                    {
                        int saveNr = 0;
                        List<Wave> newWaves = new List<Wave>();
                        foreach (var wave in Save.Instance.waves.xsw)
                        {
                            newWaves.Add(new Wave(wave.msg, wave.Ai));
                            newWaves[saveNr].spawnPoints = humanWaves[saveNr].spawnPoints;
                            saveNr++;
                        }
                        humanWaves = newWaves;
                    }

                    else if (enemyType == "Zombies")
                    {
                        int saveNr = 0;
                        List<Wave> newWaves = new List<Wave>();
                        foreach (var wave in Save.Instance.waves.xsw)
                        {
                            newWaves.Add(new Wave(wave.msg, wave.Ai));
                            newWaves[saveNr].spawnPoints = zombieWaves[saveNr].spawnPoints;
                            saveNr++;
                        }
                        zombieWaves = newWaves;
                    }
                }
                // The total is the current number plus the waves left after this one: wave 2 with
                // 4 waves listed reads 2/5.
                currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + (enemyType == "Humans" || enemyType == "ImZombie" ? humanWaves.Count : zombieWaves.Count) - 1);

                waveUI.SetActive(true);
                // Sums the planned spawns of the first wave for the remaining label, so the list
                // that matches enemyType must not be empty here.
                int aiToSpawn = 0;
                if (enemyType == "Humans" || enemyType == "ImZombie")
                {
                    foreach (WaveAi ai in humanWaves[0].Ai)
                    {
                        aiToSpawn += ai.numberToSpawn;

                    }
                }
                else if (enemyType == "Zombies")
                {
                    foreach (WaveAi ai in zombieWaves[0].Ai)
                    {
                        aiToSpawn += ai.numberToSpawn;

                    }
                }
                aiRemainingText.text = "Ai remaining: " + aiToSpawn.ToString();

                _state = AiSpawnerStates.SpWave;



                break;
        }

        // Saved values override the options after the switch, so the branching above ran on the
        // option's enemyType while Update uses the saved one.
        if (Save.Instance)
        {
            enemyType = Save.Instance.enemyType;
            maxAi = Save.Instance.maxAi;
            kills = Save.Instance.kills;
        }

        //restart
        ConnectMenu.instance.lastSpMatchDetail.Clear();
        // Restart data is consumed here, so a later SetGameMode starts fresh.
        ConnectMenu.instance.isRoomRestarting = false;
        initalized = true;
    }


    /// <summary>
    /// Runs every frame: updates the kill label and the clock, then runs either the non-wave mode
    /// loop or the wave loop.
    /// </summary>
    public void Update()
    {

        if (!initalized)
        {
            return;
        }



        // When the manager exists, the non-wave branches below also dereference it without a
        // check.
        if (!SinglePlayerGameManager.Instance)
        {
            kills = aiSpawned - aiAlive.Count;
        }
        if (kills < 0)
        {
            kills = 0;
        }
        killsText.text = "Kills: " + kills;

        if (state != AiSpawnerStates.SpTime && SinglePlayerGameManager.Instance)
        {
            // Elapsed clock: 125 s shows 02:05. The % 60 makes the minutes wrap after 59.
            double elapsedTime = System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds) - refTime;
            double seconds = System.Math.Floor(elapsedTime % 60);
            double minutes = System.Math.Floor(elapsedTime / 60 % 60);
            SinglePlayerGameManager.Instance.timeText.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }



        if (state == AiSpawnerStates.SpFindObject ||
            state == AiSpawnerStates.SpKillANumberOfZombies ||
            state == AiSpawnerStates.SpTime)
        {

            switch (state)
            {
                case AiSpawnerStates.SpFindObject:
                    // Find-object mode ends once the manager's spawned collectible count reaches
                    // its target.
                    if (SinglePlayerGameManager.Instance.collectibleObjectSspnawed >= SinglePlayerGameManager.Instance.numberOfCollectibleObjectsToSpawn)
                    {
                        SinglePlayerGameManager.Instance.EndGame(true);
                        return;
                    }
                    break;
                case AiSpawnerStates.SpKillANumberOfZombies:
                    // Kills here are spawns that are no longer in aiAlive.
                    if (aiSpawned - aiAlive.Count >= aiToKill)
                    {
                        SinglePlayerGameManager.Instance.EndGame(true);
                        return;
                    }
                    // Shows kills so far against the target, e.g. 13/20.
                    killNumberOfAiUI.transform.GetChild(0).GetComponent<Text>().text = "Ai remaining: " + (aiSpawned - aiAlive.Count) + "/" + aiToKill;

                    break;
                case AiSpawnerStates.SpTime:

                    // While time scale is 0, this branch runs instead of the end check and the
                    // display update, and moves refTime on with the real time so the clock stands.
                    if (Time.timeScale == 0)
                    {
                        refTime += Time.unscaledDeltaTime;
                    }
                    else if (System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds - refTime) >= matchTimeInSeconds)
                    {
                        SinglePlayerGameManager.Instance.timeText.GetComponent<Text>().text = "00:00";
                        SinglePlayerGameManager.Instance.EndGame(true);
                    }
                    else
                    {
                        // Counts down from the match length: 120 s with 45 s elapsed leaves 75,
                        // shown as 01:15.
                        double remainingTime = (matchTimeInSeconds - (System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds - refTime)));
                        double seconds = System.Math.Floor(remainingTime % 60);
                        double minutes = System.Math.Floor(remainingTime / 60 % 60);
                        SinglePlayerGameManager.Instance.timeText.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", minutes, seconds);
                    }







                    break;
            }







            // Runs each frame while the alive count differs from maxAi. When its point is free, a
            // coroutine adds its AI to aiAlive before yielding, so the next frame's check already
            // sees it.
            if (aiAlive.Count != maxAi)
            {
                // Re-read each frame before the coroutines pick a point from it.
                spawnPoints = RoomMultiplayerMenu.instance.team_1.spawnPoints;
                if (enemyType == "Zombies")
                {
                    StartCoroutine(SpawnZombie());
                }
                else if (enemyType == "Humans" || enemyType == "ImZombie")
                {
                    StartCoroutine(SpawnHuman());
                }


                if (state == AiSpawnerStates.SpKillANumberOfZombies)
                {
                    // Example: target 20, aiSpawned 8 and maxAi 5 give Kill 17.
                    killsToFinishText.text = "Kill " + (aiToKill - (aiSpawned - maxAi)) + " to finish this mission";
                }
            }
        }

        else if (state == AiSpawnerStates.SpWave)
        {
            // During the gap after a wave, only the countdown shows and nothing spawns; with
            // timeBetweenWaves 10 and 4 s gone it shows 6 seconds.
            if (System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds - lastTimeWaveEnded) < timeBetweenWaves)
            {
                timeBetweenWavesCountdownText.gameObject.SetActive(true);
                timeBetweenWavesCountdownText.text = "The next wave begins in " + (timeBetweenWaves - (System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds - lastTimeWaveEnded))) + " seconds.";
                firedOnce = false;
                return;
            }

            // The popup and wave music start in the first frame where the rounded gap equals
            // timeBetweenWaves exactly. firedOnce keeps them and the start sound to one play in
            // that second, and it is cleared in the countdown and once the gap is passed.
            if (System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds - lastTimeWaveEnded) == timeBetweenWaves && !firedOnce)
            {
                timeBetweenWavesCountdownText.gameObject.SetActive(false);

                if (enemyType == "Zombies")
                {
                    currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + zombieWaves.Count - 1);
                    waveMessagePopupText.gameObject.SetActive(true);
                    waveMessagePopupText.text = zombieWaves[0].msg;
                    StartCoroutine(WaitForSecondsRealtime(2.0f, HideWavePopupMessage));
                    RoomMultiplayerMenu.instance.gameObject.GetComponent<AudioSource>().clip = zombieWaves[0].sound;
                }
                else if (enemyType == "Humans" || enemyType == "ImZombie")
                {
                    currentWaveText.text = "Wave#: " + currentWave + "/" + (currentWave + humanWaves.Count - 1);
                    waveMessagePopupText.gameObject.SetActive(true);
                    waveMessagePopupText.text = humanWaves[0].msg;
                    StartCoroutine(WaitForSecondsRealtime(2.0f, HideWavePopupMessage));
                    RoomMultiplayerMenu.instance.gameObject.GetComponent<AudioSource>().clip = humanWaves[0].sound;
                }
                RoomMultiplayerMenu.instance.gameObject.GetComponent<AudioSource>().Play();

                if (!firedOnce)
                {
                    Audio.instance.PlaySound(startWaveSound, 1.0f, transform.position);
                    firedOnce = true;
                }
            }
            else if (System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds - lastTimeWaveEnded) > timeBetweenWaves)
            {
                firedOnce = false;
            }

            // Wave spawning and completion checks run only while the alive count differs from
            // maxAi, and they spawn one AI per frame with no delay.
            if (aiAlive.Count != maxAi)
            {

                if (enemyType == "Zombies")
                {
                    // The label adds planned spawns to those still alive: 3 left to spawn and 2
                    // alive show 5.
                    int remainingAi = 0;
                    foreach (var waveAi in zombieWaves[0].Ai)
                    {
                        remainingAi += waveAi.numberToSpawn;
                    }




                    aiRemainingText.text = "Ai remaining: " + (remainingAi + aiAlive.Count).ToString();

                    // A wave is done when all its WaveAi entries have been removed, meaning
                    // everything was spawned, and no AI remains alive. Removing the last wave wins
                    // the game.
                    if (zombieWaves[0].Ai.Count + aiAlive.Count == 0)
                    {
                        zombieWaves.RemoveAt(0);
                        if (zombieWaves.Count == 0)
                        {
                            SinglePlayerGameManager.Instance.EndGame(true);
                            return;
                        }
                        else
                        {
                            // Restarts the gap countdown from now.
                            lastTimeWaveEnded = System.Math.Round(System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds);
                            currentWave++;
                            Audio.instance.PlaySound(endWaveSound, 1.0f, transform.position);
                            RoomMultiplayerMenu.instance.gameObject.GetComponent<AudioSource>().Stop();
                        }
                    }
                    else
                    {
                        if (zombieWaves[0].Ai.Count != 0)
                        {
                            // Each spawn removes its point, so an emptied list is refilled from
                            // waveSpawnPoints; with 4 points, the fifth spawn of a wave begins a
                            // new round.
                            if (zombieWaves[0].spawnPoints.Count == 0)
                            {
                                foreach (Transform sp in waveSpawnPoints)
                                {
                                    zombieWaves[0].spawnPoints.Add(sp);

                                }
                            }

                            int spIndex = Random.Range(0, zombieWaves[0].spawnPoints.Count);
                            // The AI type comes from a System.Random seeded with the current
                            // millisecond, so picks made within the same millisecond repeat.
                            int aiIndex = new System.Random(System.DateTime.Now.Millisecond).Next(0, zombieWaves[0].Ai.Count);

                            GameObject enemy = Instantiate(zombieWaves[0].Ai[aiIndex].prefab, zombieWaves[0].spawnPoints[spIndex].position, Quaternion.identity);
                            aiAlive.Add(enemy);
                            aiSpawned++;
                            // Counting down and dropping empty entries keeps Ai.Count at zero
                            // exactly when the wave has nothing left to spawn.
                            zombieWaves[0].Ai[aiIndex].numberToSpawn--;
                            zombieWaves[0].spawnPoints.RemoveAt(spIndex);
                            if (zombieWaves[0].Ai[aiIndex].numberToSpawn == 0)
                            {
                                zombieWaves[0].Ai.RemoveAt(aiIndex);
                            }

                        }
                    }





                }
                else if (enemyType == "Humans" || enemyType == "ImZombie")
                {
                    int remainingAi = 0;
                    foreach (var waveAi in humanWaves[0].Ai)
                    {
                        remainingAi += waveAi.numberToSpawn;
                    }




                    aiRemainingText.text = "Ai remaining: " + (remainingAi + aiAlive.Count).ToString();
                    if (humanWaves[0].Ai.Count + aiAlive.Count == 0)
                    {
                        humanWaves.RemoveAt(0);
                        if (humanWaves.Count == 0)
                        {
                            SinglePlayerGameManager.Instance.EndGame(true);
                            return;
                        }
                        else
                        {
                            // Unlike the zombie branch, this stores the unrounded time and neither
                            // plays the end sound nor stops the music.
                            lastTimeWaveEnded = System.DateTime.Now.Subtract(System.DateTime.MinValue).TotalSeconds;
                            currentWave++;
                        }
                    }

                    else
                    {
                        if (humanWaves[0].Ai.Count != 0)
                        {
                            // Same refill and spawn step as the zombie branch, but both picks come
                            // from UnityEngine.Random.
                            if (humanWaves[0].spawnPoints.Count == 0)
                            {
                                foreach (Transform sp in waveSpawnPoints)
                                {
                                    humanWaves[0].spawnPoints.Add(sp);

                                }
                            }
                            {
                                int spIndex = Random.Range(0, humanWaves[0].spawnPoints.Count);
                                int aiIndex = Random.Range(0, humanWaves[0].Ai.Count);

                                GameObject enemy = Instantiate(humanWaves[0].Ai[aiIndex].prefab, humanWaves[0].spawnPoints[spIndex].position, Quaternion.identity);
                                aiAlive.Add(enemy);
                                aiSpawned++;
                                humanWaves[0].Ai[aiIndex].numberToSpawn--;
                                humanWaves[0].spawnPoints.RemoveAt(spIndex);
                                if (humanWaves[0].Ai[aiIndex].numberToSpawn == 0)
                                {
                                    humanWaves[0].Ai.RemoveAt(aiIndex);
                                }

                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Waits secondsInBetweenAiSpawn scaled seconds, then moves the inactive AI onto its point and
    /// activates it. Unity's null check skips this if the spawner or the AI was destroyed in the
    /// meantime.
    /// </summary>
    IEnumerator MoveAiAfterSpawnTime(GameObject go, Vector3 spawnPoint)
    {
        yield return new WaitForSeconds(secondsInBetweenAiSpawn);

        if (this.gameObject && go)
        {
            go.transform.position = spawnPoint;
            go.SetActive(true);
        }
    }




    /// <summary>
    /// Waits whole real-time seconds, unaffected by timeScale, then runs the callback. Fractions
    /// round up: 2.0 waits 2 s and 2.5 waits 3 s.
    /// </summary>
    public static IEnumerator WaitForSecondsRealtime(float seconds, System.Action callback)
    {
        for (int i = 0; i < seconds; i++)
        {
            yield return new WaitForSecondsRealtime(1f);
        }
        callback();
    }


    /// <summary>
    /// Callback that closes the wave popup two seconds after it opens.
    /// </summary>
    private void HideWavePopupMessage()
    {
        waveMessagePopupText.gameObject.SetActive(false);
    }


    /// <summary>
    /// Picks a random team spawn point and spawns a random pooled zombie there, unless an alive AI
    /// stands within its NavMeshAgent radius of the point. Every live AI in aiAlive needs that
    /// component.
    /// </summary>
    private IEnumerator SpawnZombie()
    {
        if (aiAlive.Count != maxAi)
        {

            Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)].transform;
            bool spawnPointOccupied = false;
            foreach (var aiObject in aiAlive)
            {
                if (aiObject && Vector3.Distance(aiObject.transform.position, spawnPoint.transform.position) < aiObject.GetComponent<UnityEngine.AI.NavMeshAgent>().radius)
                {
                    spawnPointOccupied = true;
                    break;
                }
            }

            // Wait for another random point open
            if (spawnPointOccupied)
            {
                // An occupied point waits one physics step, then retries with a fresh random pick
                // that rechecks the maxAi limit.
                yield return new WaitForFixedUpdate();
                StartCoroutine(SpawnZombie());
            }
            else
            {
                // Created inactive far below the level and placed after the spawn delay; adding it
                // to aiAlive now makes it count toward maxAi while it waits.
                GameObject z = Instantiate(
                    zombieAiPool[UnityEngine.Random.Range(0, zombieAiPool.Count)],
                    new Vector3(0, -1000, 0),
                    Quaternion.identity);
                z.SetActive(false);
                aiAlive.Add(z);
                aiSpawned++;



                StartCoroutine(MoveAiAfterSpawnTime(z, spawnPoint.transform.position));
            }
        }
    }

    /// <summary>
    /// Same as SpawnZombie, but uses the human pool and creates the AI at the spawn point itself.
    /// </summary>
    private IEnumerator SpawnHuman()
    {
        if (aiAlive.Count != maxAi)
        {

            Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)].transform;
            bool spawnPointOccupied = false;
            foreach (var aiObject in aiAlive)
            {
                if (Vector3.Distance(aiObject.transform.position, spawnPoint.transform.position) < aiObject.GetComponent<UnityEngine.AI.NavMeshAgent>().radius)
                {
                    spawnPointOccupied = true;
                    break;
                }
            }

            // Wait for another random point open
            if (spawnPointOccupied)
            {
                yield return new WaitForFixedUpdate();
                StartCoroutine(SpawnHuman());
            }
            else
            {

                GameObject h = Instantiate(
                   humanAiPool[UnityEngine.Random.Range(0, humanAiPool.Count)],
                   spawnPoint.transform.position,
                   Quaternion.identity);
                h.SetActive(false);
                aiAlive.Add(h);
                aiSpawned++;

                StartCoroutine(MoveAiAfterSpawnTime(h, spawnPoint.transform.position));
            }
        }
    }

}
