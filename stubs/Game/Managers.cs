// Stand-in for the host game's managers: the network manager's ban list, the host settings file,
// the camera, the game's base move speed and the host console's kick and ban. Not the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Mirror;
using UnityEngine;

public class AtlyssNetworkManager : MonoBehaviour
{
    public static AtlyssNetworkManager _current;

    public bool _soloMode;
    public List<BannedClientParameter> _bannedClientList = new List<BannedClientParameter>();

    private void Awake() { _current = this; }
}

[Serializable]
public class BannedClientParameter
{
    public string _characterNickname;
    public string _steamID;
    public string _address;
}

public class ProfileDataManager : MonoBehaviour
{
    public static ProfileDataManager _current;

    private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
    private static string HostSettingsPath => Path.Combine(Directory.GetCurrentDirectory(), "hostSettings.json");

    private void Awake() { _current = this; }

    /// <summary>Writes the network manager's ban list to the host settings file.</summary>
    public void Save_HostSettingsData()
    {
        File.WriteAllText(HostSettingsPath, JsonSerializer.Serialize(AtlyssNetworkManager._current._bannedClientList, Json));
    }

    /// <summary>Stand-in only: the game reads its host settings when a lobby is hosted.</summary>
    public void Load_HostSettingsData()
    {
        if (!File.Exists(HostSettingsPath)) return;
        AtlyssNetworkManager._current._bannedClientList = JsonSerializer.Deserialize<List<BannedClientParameter>>(File.ReadAllText(HostSettingsPath), Json);
    }
}

public class CameraFunction : MonoBehaviour
{
    public static CameraFunction _current;

    public bool _unlockedCamera;

    private void Awake() { _current = this; }
}

public class StatLogics
{
    public float _baseMoveSpeed;
}

public class GameManager : MonoBehaviour
{
    public static GameManager _current;

    public StatLogics _statLogics = new StatLogics();

    private void Awake() { _current = this; }
}

public class HC_PeerListEntry
{
    public Player _peerPlayer;
}

public class HostConsole : MonoBehaviour
{
    public static HostConsole _current;

    public List<HC_PeerListEntry> _peerListEntries = new List<HC_PeerListEntry>();
    public HC_PeerListEntry _selectedPeerEntry;

    private void Awake() { _current = this; }

    /// <summary>Disconnects the selected peer and drops its entry.</summary>
    public void Kick_Peer()
    {
        HC_PeerListEntry entry = _selectedPeerEntry;
        entry._peerPlayer.connectionToClient.Disconnect();
        _peerListEntries.Remove(entry);
        _selectedPeerEntry = null;
    }

    /// <summary>Adds the selected peer to the ban list, once per SteamID, and disconnects it.</summary>
    public void Ban_Peer()
    {
        Player peer = _selectedPeerEntry._peerPlayer;
        List<BannedClientParameter> bans = AtlyssNetworkManager._current._bannedClientList;
        if (!bans.Exists(ban => ban._steamID == peer._steamID))
        {
            bans.Add(new BannedClientParameter { _characterNickname = peer._nickname, _steamID = peer._steamID, _address = peer.connectionToClient.address });
        }
        Kick_Peer();
    }
}
