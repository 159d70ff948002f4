// The host's part of the "Singleplayer menu" scene file: SingleplayerCreateMenu with its enemy and mode
// buttons (checks, padlocks), mode and value texts, the map screen and the single-player MenuButtons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Play.SceneKit;

namespace Play
{
	/// <summary>
	/// Builds the single-player menu scene in code: a main screen of enemy and mode choices, value
	/// fields and actions, and a map screen, all wired into one SingleplayerCreateMenu created
	/// last.
	/// </summary>
	public static class SingleplayerMenuScene
	{
		public const string Name = "Singleplayer menu";

		// The Inspector's unlock defaults: only the first enemy, mode and map are open on a new profile.
		public const string FirstMap = "MotelSP";

		/// <summary>
		/// The Play and Back lambdas capture the local menu while it is still null. It is assigned
		/// before Build returns, and the lambdas read it only when a button is clicked.
		/// </summary>
		public static void Build()
		{
			MainCamera(new Vector3(0, 1, -10));
			EventSystem();
			Helpers();

			GameObject canvas = Canvas("Canvas");
			Label("Title", canvas, "Single player");
			GameObject main = Panel("Main", canvas);
			// The false makes the map screen start hidden, like the mode texts below, until the
			// menu switches screens.
			GameObject maps = Panel("Maps", canvas, false);

			var enemies = new List<SingleplayerCreateMenu.SingleplayerGameMode>();
			GameObject enemyRow = Panel("Enemies", main);
			enemies.Add(Choice(enemyRow, "Zombies", "Fight against zombies", ButtonAction.FightAgainstZombies, "spEnemy"));
			enemies.Add(Choice(enemyRow, "Humans", "Fight against soldiers", ButtonAction.FightAgainstSoldiers, "spEnemy"));
			enemies.Add(Choice(enemyRow, "ImZombie", "I'm a zombie", ButtonAction.ImZombie, "spEnemy"));

			// Order matters: modes[0] to modes[3] become the object, kills, time and wave buttons,
			// so reordering these Choice calls swaps those menu fields.
			var modes = new List<SingleplayerCreateMenu.SingleplayerGameMode>();
			GameObject modeRow = Panel("Modes", main);
			// Choice names double as unlock keys: "SpFind Object" and "Zombies" reappear as the
			// ';'-terminated default unlocks given to the menu.
			modes.Add(Choice(modeRow, "SpFind Object", "Find objects", ButtonAction.FindObject, "Game mode"));
			modes.Add(Choice(modeRow, "SpKill a number of zombies", "Kill a number", ButtonAction.KillANumberOfZombies, "Game mode"));
			modes.Add(Choice(modeRow, "SpTime", "Survive a time", ButtonAction.TimeToSurvive, "Game mode"));
			modes.Add(Choice(modeRow, "SpWave", "Waves", ButtonAction.WaveSystem, "Game mode"));

			GameObject texts = Panel("ModeTexts", main);
			GameObject findText = Label("FindObject", texts, "Find the objects hidden in the map while the enemies hunt you.").gameObject;
			GameObject killText = Label("KillANumber", texts, "Kill the given number of enemies to finish the mission.").gameObject;
			GameObject timeText = Label("Time", texts, "Survive until the clock runs out.").gameObject;
			GameObject waveText = Label("Wave", texts, "Survive every wave of enemies.").gameObject;
			foreach (GameObject t in new[] { findText, killText, timeText, waveText })
				t.SetActive(false);

			GameObject values = Panel("Values", main);
			// Each Value returns the Text child, not the InputField, and that Text is what the
			// menu's value fields receive.
			GameObject matchTime = Value(values, "MatchTime", "Match time (minutes)", "3");
			GameObject objectsToFind = Value(values, "ObjectsToFind", "Objects to find", "5");
			GameObject zombiesToKill = Value(values, "ZombiesToKill", "Enemies to kill", "10");
			GameObject maxAi = Value(values, "MaxAi", "Enemies at once", "4");

			MenuButton("ChooseMap", main, "Choose map", ButtonAction.ChooseMapSp, "spAction");
			MenuButton("Back", main, "Back", ButtonAction.GoToFirstMenu, "spAction");
			Add<SpProfile>(main, p => p.text = Label("Profile", main, ""));

			Label("Title", maps, "Choose a map");
			GameObject slots = Panel("Slots", maps);
			// Only the first map listed by SingleplayerMapScene.Maps() starts selected. With maps
			// A, B and C, only A's slot gets setSelectedOnStart true.
			bool first = true;
			foreach (string map in SingleplayerMapScene.Maps())
			{
				GameObject slot = Obj(map, slots);
				Add<Image>(slot);
				Label("Name", slot, map);
				GameObject lockIcon = Picture("Lock", slot, Sprite("UI/padlock")).gameObject;
				GameObject tick = Picture("Tick", slot, Sprite("UI/tick")).gameObject;
				tick.SetActive(false);
				// Copying first into a per-iteration local keeps each slot's own flag, because
				// first itself is set to false after every slot.
				bool selected = first;
				Add<SingleplayerMapSlot>(slot, s => { s.mapName = map; s.lockIcon = lockIcon; s.tickIcon = tick; s.setSelectedOnStart = selected; });
				first = false;
			}
			SingleplayerCreateMenu menu = null;
			// The play button also hands the values of the chosen mode on (its OnClick list).
			MenuButton play = MenuButton("Play", maps, "Play", ButtonAction.LoadMapSp, "spAction");
			// Adds the listener that hands the chosen mode's values to the menu, through a
			// separate Button component on the play button's object.
			Add<Button>(play.gameObject).onClick.AddListener(() => menu.SetMatchValues());
			Button("Back", maps, "Back", () => menu.SetScreen(0));

			menu = Add<SingleplayerCreateMenu>(Obj("SingleplayerCreateMenu", canvas), m =>
			{
				m.Main = main;
				m.Maps = maps;
				m.spObjectButton = modes[0].button.GetComponent<MenuButton>();
				m.spKillsButton = modes[1].button.GetComponent<MenuButton>();
				m.spTimeButton = modes[2].button.GetComponent<MenuButton>();
				m.spWaveButton = modes[3].button.GetComponent<MenuButton>();
				m.FindObjectModText = findText;
				m.GetNumberOfKillsModText = killText;
				m.TimeModText = timeText;
				m.WaveModText = waveText;
				m.matchTimeText = matchTime;
				m.objectsToFindText = objectsToFind;
				m.zombiesToKillText = zombiesToKill;
				m.maxAiPerPlayerText = maxAi;
				// Unlock defaults are ';'-terminated lists, so a new profile starts with
				// "MotelSP;".
				m.defaultUnlockedMap = FirstMap + ";";
				m.defaultUnlockedMode = "SpFind Object;";
				m.defaultUnlockedEnemy = "Zombies;";
				// ToArray takes the choices in the order they were built.
				m.singleplayerGameModes = modes.ToArray();
				m.singlePlayerEnemys = enemies.ToArray();
			});
		}

		// Objects every scene of the game holds that do not outlive it (LOGIN places the first ones).
		public static void Helpers()
		{
			// Each helper is added only when its static instance is unset or destroyed, so a scene
			// gets no second copy.
			if (!MenuButtonHandler.instance)
				Add<MenuButtonHandler>(Obj("MenuButtonHandler"));
			if (!Audio.instance)
				Add<Audio>(Obj("Audio"));
		}

		/// <summary>
		/// Returns a choice button with a hidden check and a shown padlock. Its name is the unlock
		/// key, and kind is passed to MenuButton along with the action.
		/// </summary>
		static SingleplayerCreateMenu.SingleplayerGameMode Choice(GameObject parent, string name, string caption, ButtonAction action, string kind)
		{
			MenuButton button = MenuButton(name, parent, caption, action, kind);
			GameObject check = Picture("Check", button.gameObject, Sprite("UI/check")).gameObject;
			check.SetActive(false);
			GameObject padlock = Picture("Padlock", button.gameObject, Sprite("UI/padlock")).gameObject;
			return new SingleplayerCreateMenu.SingleplayerGameMode { name = name, button = button.gameObject, check = check, padlock = padlock };
		}

		// A value field: the InputField shows what is typed in its Text child, which the menu reads.
		static GameObject Value(GameObject parent, string name, string caption, string value)
		{
			// The starting value goes into both the field and its Text, so they agree before any
			// edit.
			GameObject row = Panel(name, parent);
			Label("Caption", row, caption);
			InputField input = Field("Input", row);
			input.text = value;
			Text text = Label("Value", input.gameObject, value);
			// Mirrors every edit into the Text. Typing 7 in the match time field makes the Text
			// read "7".
			input.onValueChanged.AddListener(v => text.text = v);
			return text.gameObject;
		}
	}
}
