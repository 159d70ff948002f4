/*
 * Holds one player's scoreboard entry. Setting the team, kills or deaths through the properties
 * also updates the room's team counts or notifies the in-game interface.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    PhotonPlayer myPhotonPlayer;
    public string name;
    string _teamName;
    int _kills;
    int _deaths;
    public int level, ping;

    public ScorePlayerSlot scorePlayerSlot;

    public PlayerData(string name, string teamName, int kills, int deaths, int level, int ping)
    {
        this.name = name;
        this._kills = kills;
        this._deaths = deaths;
        this.level = level;
        this.ping = ping;
        // The team is assigned through the property, so building a PlayerData counts it in its
        // team and announces it to the interface.
        this.teamName = teamName;
    }


    public string teamName
    {
        get { return _teamName; }
        set 
        {
            // Takes the player out of the old team's count before adding it to the new one.
            // Reassigning the same team leaves the counts unchanged but still calls
            // PlayerJoinedTeam, and a name matching neither team changes no count.
            if (_teamName == RoomMultiplayerMenu.instance.team_1.teamName)
                RoomMultiplayerMenu.instance.team1Count--;
            else if (_teamName == RoomMultiplayerMenu.instance.team_2.teamName)
                RoomMultiplayerMenu.instance.team2Count--;
            if (value == RoomMultiplayerMenu.instance.team_1.teamName)
                RoomMultiplayerMenu.instance.team1Count++;
            else if (value == RoomMultiplayerMenu.instance.team_2.teamName)
                RoomMultiplayerMenu.instance.team2Count++;

            _teamName = value;
            IngameInterface.instance.PlayerJoinedTeam(this);
        }
    }

    public int kills
    {
        get { return _kills; }
        set
        {
            _kills = value;
            IngameInterface.instance.PlayerKilled(this);
        }
    }

    public int deaths
    {
        get { return _deaths; }
        set
        {
            _deaths = value;
            IngameInterface.instance.PlayerDied(this);
        }
    }
}
