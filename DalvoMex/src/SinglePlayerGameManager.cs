/*
 * Runs one single-player match from start to end screen. Start loads saved upgrade points, passes
 * the mode chosen in ConnectMenu to AiSpawner as string pairs, and places collectibles for the
 * find-object mode. During play, Update opens the tab menu and refreshes the object counter, and
 * the upgradePoints setter shows a popup for each gain. EndGame starts a coroutine whose body runs
 * only while gameOver is still false. That coroutine writes unlocks and best times to PlayerPrefs,
 * where unlock progress is kept as ";"-separated strings keyed by enemy type and mode, and then
 * fills the win screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DalvoMex.Utilities.Unity.Singleton;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SinglePlayerGameManager : Singleton<SinglePlayerGameManager>
{
    /// <summary>
    /// Written as the only entry of a mode's unlocked-map list when a win unlocks that mode, so
    /// each newly unlocked mode starts on this map.
    /// </summary>
    public string firstMapName = "SpEmpire";

	/// <summary>
	/// Activated on the end screen only when a win on a mode's last map unlocks something or
	/// finishes the whole chain.
	/// </summary>
	public Text unlockedMessage;

    /// <summary>
    /// An empty value means the current map is the mode's last. A win then unlocks the next mode or
    /// enemy type and disconnects on its own after 10 seconds. Otherwise this name is appended once
    /// to the unlocked-map list.
    /// </summary>
    public string nextMap;

    /// <summary>
    /// Set from the EndGame argument on every call, even one made after the match is already over.
    /// </summary>
    public bool wonGame;

    public GameObject healthRegenCountdown;

    public GameObject floatingDamageTextPrefab;

    public GameObject canvas;

    public Camera roomCam;

    public AudioListener roomAL;

    public GameObject settingsMenu;

    public GameObject buyMenu, buyGunMenu, weaponsAvailableGrid;

    public Text interactionText, hpText, grenadeCountText, ammoText;

    public int killstreak;

    public double timeLastKill;

    /// <summary>
    /// Read and cleared by the upgradePoints setter, so it labels only the next point gain, not
    /// every later one.
    /// </summary>
    [HideInInspector]
    public bool headshot;

    public AudioClip winSound, looseSound;

	public Text killingSpreeText, expForKillText, upgradePointsText;

    public GameObject winScreen;

    public GameObject timeText;

    /// <summary>
    /// Holds every collectible spawned so far. Spawning compares positions against this list so
    /// that no two objects share a spawn point.
    /// </summary>
    public List<GameObject> activeCollectibleObjects;

    public GameObject[] collectibleObjects;

    /// <summary>
    /// Total objects for the mission, shown as the counter's denominator. SpawnCollectibleObjects
    /// lowers it for a moment when a save exists.
    /// </summary>
    public int numberOfCollectibleObjectsToSpawn;
    public Transform[] collectibleObjectsSpawnPoints;

    /// <summary>
    /// Number of objects already found. Set from the save as total minus remaining, and shown by
    /// Update as the counter's numerator.
    /// </summary>
    public int collectibleObjectSspnawed;

    /// <summary>
    /// Set inside IeEndGame before its first wait, so any later EndGame call skips the whole end
    /// sequence.
    /// </summary>
    public bool gameOver = false;

    /// <summary>
    /// Backing value of upgradePoints. Start replaces it with the saved amount when a save exists.
    /// </summary>
    public int _upgradePoints = 1000;

    public
    int upgradePoints
    {
        get
        {
            return _upgradePoints;
        }
        set
        {
            // Only gains show the popup, while spending just refreshes the text. Going from 1000
            // to 1150 shows "+$150".
            if (value > _upgradePoints)
            {
				if (headshot)
				{
					expForKillText.text = "+$" + (value - _upgradePoints).ToString() + "<color=red> HEADSHOT !!!</color>";
					headshot = false;
				}
				else
					expForKillText.text = "+$" + (value - _upgradePoints).ToString();
				expForKillText.gameObject.SetActive(true);
				// Hides the popup after 2 seconds of real time, so it still goes away while
				// timeScale is 0.
				StartCoroutine(WaitForSecondsRealtime(2, HideExpForKillPopup));
            }
            // Refreshed on every assignment, including one that keeps the same value.
            upgradePointsText.text = "Upgrade points: " + value.ToString();
            _upgradePoints = value;
        }
    }

    public Image VehicleCrosshair;

    public Image ReloadingSprite;

    public void ShowCrosshair(Sprite crosshairSprite)
    {
        VehicleCrosshair.sprite = crosshairSprite;

        VehicleCrosshair.enabled = true;
    }

    public void HideCrosshair()
    {
        VehicleCrosshair.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        if (Save.Instance)
        {
            _upgradePoints = Save.Instance.upgradePoints;
        }
        GameResources.instance.CursorLocked = true;

        // Assigning through the property refreshes the label. The value equals the backing field,
        // so no gain popup appears.
        upgradePoints = _upgradePoints;

        // The mode string picks the spawner setup, and a string matching no case leaves AiSpawner
        // without a mode.
        switch (ConnectMenu.instance.gameMode)
        {
            case "SpFind Object":
                AiSpawner.Instance.SetGameMode("SpFind Object", new Dictionary<string, string>() { { "MaxAi", ConnectMenu.instance.maxAi.ToString() }, { "EnemyType", ConnectMenu.instance.enemyType } });
                if (Save.Instance)
                {
                    numberOfCollectibleObjectsToSpawn = Save.Instance.numberOfCollectibleObjectsToSpawn;
                    AiSpawner.Instance.findObjectModeUI.SetActive(true);
                    AiSpawner.Instance.findObjectModeUI.transform.GetChild(1).GetComponent<Text>().text = "Find " + Save.Instance.remainingObjects + " Objects Hidded In Map To Complete Mission.";
                    // With 5 objects in total and 2 remaining in the save, this shows "Object#:
                    // 3/5" and the next line marks 3 as found.
                    AiSpawner.Instance.objectsRemainingText.text = "Object#: " + (numberOfCollectibleObjectsToSpawn - Save.Instance.remainingObjects) + "/" + numberOfCollectibleObjectsToSpawn;
                    collectibleObjectSspnawed = (numberOfCollectibleObjectsToSpawn - Save.Instance.remainingObjects);
                }
                else
                {
                    numberOfCollectibleObjectsToSpawn = ConnectMenu.instance.objectsToFind;
                    AiSpawner.Instance.findObjectModeUI.SetActive(true);
                    AiSpawner.Instance.findObjectModeUI.transform.GetChild(1).GetComponent<Text>().text = "Find " + numberOfCollectibleObjectsToSpawn + " Objects Hidded In Map To Complete Mission.";
                    AiSpawner.Instance.objectsRemainingText.text = "Object#: 0/" + numberOfCollectibleObjectsToSpawn;
                }
                // Must run after collectibleObjectSspnawed is set above, because with a save it
                // spawns only the objects not yet found.
                SpawnCollectibleObjects();
                break;
            case "SpKill a number of zombies":
                AiSpawner.Instance.SetGameMode("SpKill a number of zombies", new Dictionary<string, string>() { { "MaxAi", ConnectMenu.instance.maxAi.ToString() }, { "EnemyType", ConnectMenu.instance.enemyType }, { "AiToKill", ConnectMenu.instance.zombiesToKill.ToString() } });
                break;
            case "SpTime":
                // MatchTime is multiplied by 60 before it is sent, so a MatchTime of 3 reaches the
                // spawner as "180".
                AiSpawner.Instance.SetGameMode("SpTime", new Dictionary<string, string>() { { "MaxAi", ConnectMenu.instance.maxAi.ToString() }, { "EnemyType", ConnectMenu.instance.enemyType }, { "Match time", (ConnectMenu.instance.MatchTime * 60).ToString() } });
                break;
            case "SpWave":
                AiSpawner.Instance.SetGameMode("SpWave", new Dictionary<string, string>() { { "MaxAi", ConnectMenu.instance.maxAi.ToString() }, { "EnemyType", ConnectMenu.instance.enemyType } });
                break;
        }
    }

    /// <summary>
    /// Ends the match. A win records unlocks, a loss waits and clears the AI, and both then show
    /// the win screen with time, kills and icon.
    /// </summary>
    IEnumerator IeEndGame(bool Won)
    {
        wonGame = Won;
        // Runs before the gameOver guard, so every call hides the weapons grid, even a repeated
        // one.
        weaponsAvailableGrid.SetActive(false);
        if (!gameOver)
        {
            if (Won)
            {
                Audio.instance.PlaySound(winSound, 1.0f, transform.position);
                // Any exception from the vehicle lookup or exit is swallowed, so a missing
                // detector cannot stop the end sequence.
                try
                {
                    if (VehicleDetector.instance.CurrentVehicle)
                        VehicleDetector.instance.CurrentVehicle.SendMessage("ExitVehicle");
                }
                catch
                {
                }
                // Unlocked maps are kept as one ";"-separated list per enemy type and mode, and
                // each map that has a next one appends it here once.
                if (!string.IsNullOrEmpty(nextMap))
                {
					// The Contains check keeps entries unique. A stored "SpEmpire;" plus a new map
					// "X" becomes "SpEmpire;X;".
					if (!new List<string>(PlayerPrefs.GetString(ConnectMenu.instance.enemyType + ConnectMenu.instance.gameMode + "UnlockedMaps").Split(";".ToCharArray())).Contains(nextMap))
						PlayerPrefs.SetString(ConnectMenu.instance.enemyType + ConnectMenu.instance.gameMode + "UnlockedMaps", PlayerPrefs.GetString(ConnectMenu.instance.enemyType + ConnectMenu.instance.gameMode + "UnlockedMaps") + nextMap + ";");
				}
                else
				{
                    // Reached after a win on a mode's last map. Modes unlock in the order find
                    // object, kill count, time, wave, and the wave mode then unlocks enemy types
                    // from Zombies to Humans to ImZombie.
                    string gameModeToUnlock = string.Empty;
                    List<string> playerUnlockedGameModes;
                    switch (ConnectMenu.instance.gameMode)
					{
                        case "SpFind Object":
							playerUnlockedGameModes = new List<string>(PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes").Split(";".ToCharArray()));
                            if(!playerUnlockedGameModes.Contains("SpKill a number of zombies"))
							{
                                gameModeToUnlock = "SpKill a number of zombies";
								unlockedMessage.gameObject.SetActive(true);
                                unlockedMessage.text = "Congratulations you have completed every map for find object mode and have unlocked the number survival mode!";
                            }
                            break;
                        case "SpKill a number of zombies":
							playerUnlockedGameModes = new List<string>(PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes").Split(";".ToCharArray()));
							if(!playerUnlockedGameModes.Contains("SpTime"))
							{
                                gameModeToUnlock = "SpTime";
                                unlockedMessage.gameObject.SetActive(true);
                                unlockedMessage.text = "Congratulations you have completed every map for the number survival mode and have unlocked the time survival mode!";
                            }
                            break;
                        case "SpTime":
							playerUnlockedGameModes = new List<string>(PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes").Split(";".ToCharArray()));
							if(!playerUnlockedGameModes.Contains("SpWave"))
							{
                                gameModeToUnlock = "SpWave";
                                unlockedMessage.gameObject.SetActive(true);
                                unlockedMessage.text = "Congratulations you have completed every map for the time survival mode and have unlocked the wave survival mode!";
                            }
                            break;
                        case "SpWave":
							switch (ConnectMenu.instance.enemyType)
							{
								case "Zombies":
									// Enemy types are written here directly and leave
									// gameModeToUnlock empty, so the mode-unlock block below is
									// skipped.
									playerUnlockedGameModes = new List<string>(PlayerPrefs.GetString("UnlockedEnemys").Split(";".ToCharArray()));
									if(!playerUnlockedGameModes.Contains("Humans"))
									{
										PlayerPrefs.SetString("UnlockedEnemys", PlayerPrefs.GetString("UnlockedEnemys") + "Humans;");
										unlockedMessage.gameObject.SetActive(true);
										unlockedMessage.text = "Congratulations you have completed every map for every mode of the zombies enemy type!";
									}
									break;
								case "Humans":
									playerUnlockedGameModes = new List<string>(PlayerPrefs.GetString("UnlockedEnemys").Split(";".ToCharArray()));
									if(!playerUnlockedGameModes.Contains("ImZombie"))
									{
										PlayerPrefs.SetString("UnlockedEnemys", PlayerPrefs.GetString("UnlockedEnemys") + "ImZombie;");
										unlockedMessage.gameObject.SetActive(true);
										unlockedMessage.text = "Congratulations you have completed every map for every mode of the zombie vs human enemy type!";
									}
									break;
								case "ImZombie":
									unlockedMessage.gameObject.SetActive(true);
									unlockedMessage.text = "Congratulations you have completed every map for every game mode!";
									break;
							}
                            break;
                    }
                    // Runs only when a case above chose a mode. The list is read and checked again
                    // before the mode is appended.
                    if (!string.IsNullOrEmpty(gameModeToUnlock))
					{
						playerUnlockedGameModes = new List<string>(PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes").Split(";".ToCharArray()));
						if(!playerUnlockedGameModes.Contains(gameModeToUnlock))
						{
                            Debug.Log("Enemy type: " + ConnectMenu.instance.enemyType);
                            Debug.Log("Next mod: " + gameModeToUnlock);
                            Debug.Log("String to set: " + PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes") + gameModeToUnlock + ";");
                            PlayerPrefs.SetString(ConnectMenu.instance.enemyType + "UnlockedGameModes", PlayerPrefs.GetString(ConnectMenu.instance.enemyType + "UnlockedGameModes") + gameModeToUnlock + ";");
                            // Replaces any existing map list for the unlocked mode with only the
                            // first map.
                            PlayerPrefs.SetString(ConnectMenu.instance.enemyType + gameModeToUnlock + "UnlockedMaps", firstMapName + ";");
                        }
                    }
                }
                
			}
            else
            {
                HideCrosshair();
                Audio.instance.PlaySound(looseSound, 1.0f, transform.position);
            }

            // Set before the waits below, so an EndGame call made during those waits finds the
            // match already over.
            gameOver = true;
            if (!wonGame)
            {
                // On a loss, waits 4 seconds, switches to the room camera and destroys every AI
                // still in the alive list.
                yield return new WaitForSeconds(4);
                roomCam.enabled = true;
                foreach (GameObject ai in AiSpawner.Instance.aiAlive)
                {
                    Destroy(ai);
                }
            }

            winScreen.SetActive(true);
            tabmenusp.Instance.gameObject.SetActive(false);

            // Stays 0 when the mission was failed or the mode keeps no best time, as in SpTime,
            // which hides the best-time text.
            int recordTime = 0;
            if (wonGame)
            switch (ConnectMenu.instance.gameMode)
            {
                case "SpFind Object":
                    if (PlayerPrefs.HasKey("SpFind Object best time"))
                    {
                        // Elapsed time is the current time in seconds since DateTime.MinValue
                        // minus AiSpawner.refTime, so refTime must use the same scale. The int
                        // cast drops the fraction first, so 1000.7 seconds becomes 1000. The
                        // stored best is replaced only by a strictly shorter time.
                        if (PlayerPrefs.GetInt("SpFind Object best time") > Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)))
                        {
                            PlayerPrefs.SetInt("SpFind Object best time", Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)));
                            recordTime = Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime));
                        }
                        else
                        {
                            recordTime = PlayerPrefs.GetInt("SpFind Object best time");
                        }
                    }
                    else
                    {
                        recordTime = Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime));
                        PlayerPrefs.SetInt("SpFind Object best time", Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)));
                    }
                    break;
                case "SpKill a number of zombies":
                    if (PlayerPrefs.HasKey("SpKill a number of zombies best time"))
                    {
                        if (PlayerPrefs.GetInt("SpKill a number of zombies best time") > Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)))
                        {
                            recordTime = Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime));
                            PlayerPrefs.SetInt("SpKill a number of zombies best time", Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)));
                        }
                        else
                        {
                            recordTime = PlayerPrefs.GetInt("SpKill a number of zombies best time");
                        }
                    }
                    else
                    {
                        recordTime = Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime));
                        PlayerPrefs.SetInt("SpKill a number of zombies best time", Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)));
                    }
                    break;
                case "SpWave":
                    if (PlayerPrefs.HasKey("SpWave best time"))
                    {
                        if (PlayerPrefs.GetInt("SpWave best time") > Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)))
                        {
                            recordTime = Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime));
                            PlayerPrefs.SetInt("SpWave best time", Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)));
                        }
                        else
                        {
                            recordTime = PlayerPrefs.GetInt("SpWave best time");
                        }
                    }
                    else
                    {
                        recordTime = Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime));
                        PlayerPrefs.SetInt("SpWave best time", Mathf.CeilToInt((int)(DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds - AiSpawner.Instance.refTime)));
                    }
                    break;
            }

                // Runs after a loss as well, where recordTime is still 0.
                if (recordTime == 0)
                {
                    SingleplayerWinScreen.Instance.bestTimeText.SetActive(false);
                }
                else
                {
                    // 135 seconds shows as 02:15. Whole hours are dropped by the % 60, so 3725
                    // seconds shows as 02:05.
                    int seconds = Mathf.FloorToInt(recordTime % 60);
                    int minutes = Mathf.FloorToInt(recordTime / 60 % 60);
                    SingleplayerWinScreen.Instance.bestTimeText.GetComponent<Text>().text = "Your best time: " + string.Format("{0:00}:{1:00}", minutes, seconds);
                }
            
            // Counts every spawned AI that is no longer in the alive list as a kill.
            SingleplayerWinScreen.Instance.killsText.GetComponent<Text>().text = "Kills: " + (AiSpawner.Instance.aiSpawned - AiSpawner.Instance.aiAlive.Count).ToString();
            

            // Stops further spawning and frees the cursor so the end screen can be clicked.
            AiSpawner.Instance.enabled = false;
            GameResources.instance.CursorLocked = false;

            if (Won)
            {
                SingleplayerWinScreen.Instance.winIon.SetActive(true);

                SingleplayerWinScreen.Instance.looseIcon.SetActive(false);
            }
            else
            {
                SingleplayerWinScreen.Instance.winIon.SetActive(false);

                SingleplayerWinScreen.Instance.looseIcon.SetActive(true);
            }

            // After a win on a mode's last map, the end screen stays for 10 seconds and the game
            // then leaves through the tab menu's disconnect coroutine.
            if(string.IsNullOrEmpty(nextMap) && Won)
			{
                yield return new WaitForSeconds(10);

                StartCoroutine(tabmenusp.Instance._IngameDisconnect());
		    }

            yield return new WaitForEndOfFrame();

            
        }
    }
	

    /// <summary>
    /// Public entry point. It only starts IeEndGame, and gameOver makes any call after the first
    /// skip the end sequence.
    /// </summary>
    public void EndGame(bool Won)
    {
        StartCoroutine(IeEndGame(Won));
    }

    public void Restart()
    {
        Feedback.ClosePopup();
        ConnectMenu.instance.isRoomRestarting = true;
        // Stores the current wave with the last match details before the same scene is reloaded
        // with the restart flag set.
        ConnectMenu.instance.lastSpMatchDetail.Add("CurrentWave", AiSpawner.Instance.currentWave.ToString());
        Feedback.ShowPopup("Loading...", 10);
        Application.LoadLevel(Application.loadedLevelName);
        // Sets timeScale back to 1 so the reloaded scene does not start slowed or paused.
        Time.timeScale = 1;
    }

    /// <summary>
    /// Places one random prefab on each of several distinct random spawn points. With a save, the
    /// total is lowered by the found count so only the remaining objects spawn, and it is raised
    /// again at the end. With 5 in total and 3 found, it spawns 2 and the total returns to 5.
    /// </summary>
    public void SpawnCollectibleObjects()
    {
        if (Save.Instance)
        {
            numberOfCollectibleObjectsToSpawn = numberOfCollectibleObjectsToSpawn - collectibleObjectSspnawed;
        }
            // The retry loop below needs a free spawn point for every object, so more objects than
            // points are refused.
            if (numberOfCollectibleObjectsToSpawn > collectibleObjectsSpawnPoints.Length)
            {
                Debug.LogError("There are less spawn points for collectible objects then the amount of collectible objects to spawn aborting...");

                return;
            }

        for (int n = 0; n < numberOfCollectibleObjectsToSpawn; n++)
        {
            Transform spawnPoint = collectibleObjectsSpawnPoints[Random.Range(0, collectibleObjectsSpawnPoints.Length)];

            bool isSameSpawnPoint = false;

            foreach (GameObject activeObject in activeCollectibleObjects)
            {
                if (activeObject.transform.position == spawnPoint.transform.position)
                {
                    isSameSpawnPoint = true;

                    break;
                }
            }

            // Always picks again at least once, and repeats until the chosen position matches no
            // active collectible.
            do
            {
                spawnPoint = collectibleObjectsSpawnPoints[Random.Range(0, collectibleObjectsSpawnPoints.Length)];

                foreach (GameObject activeObject in activeCollectibleObjects)
                {
                    if (activeObject.transform.position == spawnPoint.transform.position)
                    {
                        isSameSpawnPoint = true;

                        break;
                    }
                    else
                    {
                        // Reset for each compared object, but the break on a match means the final
                        // value shows whether any object sits on this point.
                        isSameSpawnPoint = false;
                    }
                }
            }
            while (isSameSpawnPoint);
            // Spawns a random prefab at the chosen point with no rotation.
            GameObject collectibleObject = Instantiate(collectibleObjects[Random.Range(0, collectibleObjects.Length)], spawnPoint.position, Quaternion.identity);

            activeCollectibleObjects.Add(collectibleObject);
        }

        if (Save.Instance)
        {
            numberOfCollectibleObjectsToSpawn = numberOfCollectibleObjectsToSpawn + collectibleObjectSspnawed;
        }
    }

    public void Update()
    {
            // Tab opens the tab menu only when the settings and win screens are closed and the
            // match is still running.
            if (CFInput.GetKeyDown(KeyCode.Tab) && !settingsMenu.activeInHierarchy && !winScreen.activeInHierarchy && Instance.gameOver == false)
            {
                if (ConnectMenu.instance.enemyType == "ImZombie")
                {
                    weaponsAvailableGrid.SetActive(false);
                    tabmenusp.Instance.Show();
                }
                else
				{
					try
					{
                        // Outside ImZombie, the menu also waits for both buy menus to be closed.
                        // If this lookup throws, the catch opens the menu anyway.
                        if(!SingleplayerBuyGunMenu.Instance || (!SingleplayerBuyGunMenu.Instance.buyMenu.activeInHierarchy && !SingleplayerBuyHpAndAmmoMenu.Instance.buyMenu.activeInHierarchy) )
						{
                            weaponsAvailableGrid.SetActive(false);
                            tabmenusp.Instance.Show();
                        }
                    }catch
					{
                        weaponsAvailableGrid.SetActive(false);
                        tabmenusp.Instance.Show();
                    }
                }
            }
            else if (CFInput.GetKeyDown(KeyCode.Tab) && settingsMenu.activeInHierarchy)
            {
                tabmenusp.Instance.gameObject.SetActive(true);
                settingsMenu.gameObject.SetActive(false);
            }
		// Refreshed every frame so the counter follows collectibleObjectSspnawed as objects are
		// found.
		AiSpawner.Instance.objectsRemainingText.text = "Object#: " + collectibleObjectSspnawed + "/" + numberOfCollectibleObjectsToSpawn;
    }

	private void HideExpForKillPopup()
	{
		expForKillText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits in whole real-time seconds, so fractions round up: 2.5 means three one-second waits.
	/// Zero or a negative value calls the callback at once. The helper is static, so it has to be
	/// started with StartCoroutine on some component.
	/// </summary>
	public
	static
	IEnumerator WaitForSecondsRealtime(float seconds, System.Action callback)
	{
		int i = 0;
		while (i < seconds)
		{
			yield return new WaitForSecondsRealtime(1);
			i++;
		}
		callback();
    }
}
