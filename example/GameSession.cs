using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mirror;
using UnityEngine;

/// <summary>
/// Does the host's part: loads the plugin as the mod loader does, lays out a hosted lobby from the
/// stand-ins, and runs frames (Update, then OnGUI for each GUI event, a Repaint every frame).
/// </summary>
public sealed class GameSession
{
    private static GameObject _loader;
    private readonly List<GameObject> _objects = new List<GameObject>();
    private readonly List<Player> _players = new List<Player>();
    private int _chatRead;
    // Where the last mouse event left the pointer; the Repaint of every frame carries it.
    private Vector2 _mouse;

    public Player Local { get; }

    /// <summary>Adds the plugin to a GameObject once per process; the engine calls its Awake.</summary>
    public static DeathCommands LoadPlugin()
    {
        if (_loader == null)
        {
            _loader = new GameObject("BepInEx_Manager");
            _loader.AddComponent<DeathCommands>();
        }
        return _loader.GetComponent<DeathCommands>();
    }

    /// <summary>As host by default; a client of another host, or solo mode.</summary>
    public GameSession(bool client = false, bool solo = false)
    {
        NetworkServer.active = !client;
        NetworkClient.active = true;
        // The game is in play: cursor hidden and locked.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Manager<AtlyssNetworkManager>("NetworkManager")._soloMode = solo;
        Manager<ProfileDataManager>("ProfileDataManager").Load_HostSettingsData();
        Manager<CameraFunction>("Camera");
        Manager<GameManager>("GameManager")._statLogics._baseMoveSpeed = 12f;
        Manager<HostConsole>("HostConsole");

        Local = AddPlayer("Ayla", "76561198000000001", !client, 1);
        Player._mainPlayer = Local;
        ChatBehaviour._current = Local._chatBehaviour;
        if (!solo)
        {
            Player host = Join("Bram", "76561198000000002");
            host._isHostPlayer = client;
            Join("Cora", "76561198000000003");
            Local._partyLeader = host;
        }
    }

    private T Manager<T>(string name) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        _objects.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    private Player AddPlayer(string nickname, string steamId, bool host, uint netId)
    {
        GameObject gameObject = new GameObject("_player(" + nickname + ")");
        _objects.Add(gameObject);
        Player player = gameObject.AddComponent<Player>();
        player.netId = netId;
        player._nickname = nickname;
        player._steamID = steamId;
        player._isHostPlayer = host;
        player._mapName = "Riverside";
        player._recalledMapName = "Town Square";
        player._playerZoneType = ZoneType.Field;
        player.transform.position = new Vector3(10f * netId, 0f, 5f);
        player._pStats = gameObject.AddComponent<PlayerStats>();
        player._pStats._currentLevel = 12;
        player._pStats._currentExp = 3400;
        player._pStats._currentAttributePoints = 5;
        player._pStats._currentSkillPoints = 3;
        player._pStats._statStruct = new StatStruct
        {
            _maxHealth = 250, _maxMana = 120, _maxStamina = 100, _attackPower = 34, _magicPower = 21,
            _dexPower = 18, _defense = 27, _magicDefense = 15, _evasion = 4.5f, _criticalRate = 7.25f,
            _magicCriticalRate = 3f, _fireResist = 5, _waterResist = 2, _natureResist = 0, _earthResist = 3,
            _holyResist = 1, _shadowResist = 4
        };
        player._statusEntity = gameObject.AddComponent<StatusEntity>();
        player._statusEntity._currentHealth = 180;
        player._statusEntity._currentMana = 90;
        player._statusEntity._currentStamina = 100;
        player._pInventory = gameObject.AddComponent<PlayerInventory>();
        player._pInventory._heldCurrency = 1500;
        player._pMove = gameObject.AddComponent<PlayerMove>();
        player._pMove._movSpeed = 12f;
        player._pMove._maxJumps = 2;
        player._pMove.dashCoolDown = 0.65f;
        player._chatBehaviour = gameObject.AddComponent<ChatBehaviour>();
        _players.Add(player);
        return player;
    }

    /// <summary>Connects another remote player; on the host it gets a connection and a peer entry.</summary>
    public Player Join(string nickname, string steamId)
    {
        Player player = AddPlayer(nickname, steamId, false, (uint)_players.Count + 1);
        if (NetworkServer.active)
        {
            NetworkServer.AddPlayerForConnection(new NetworkConnectionToClient(_players.Count - 1, steamId), player.gameObject);
            HostConsole._current._peerListEntries.Add(new HC_PeerListEntry { _peerPlayer = player });
        }
        return player;
    }

    /// <summary>Clears the scene and the game's statics; the plugin stays loaded.</summary>
    public void Leave()
    {
        foreach (GameObject gameObject in _objects) UnityEngine.Object.Destroy(gameObject);
        Player._mainPlayer = null;
        ChatBehaviour._current = null;
        AtlyssNetworkManager._current = null;
        ProfileDataManager._current = null;
        CameraFunction._current = null;
        GameManager._current = null;
        HostConsole._current = null;
    }

    public void Frame(params Event[] events)
    {
        DeathCommands plugin = LoadPlugin();
        plugin.SendMessage("Update");
        foreach (Event e in events.Append(new Event { type = EventType.Repaint, mousePosition = _mouse }))
        {
            Event.current = e;
            plugin.SendMessage("OnGUI");
        }
        Event.current = null;
    }

    /// <summary>Types a line into chat as the local player.</summary>
    public void Say(string line)
    {
        Local._chatBehaviour.Send_ChatMessage(line);
        Frame();
    }

    /// <summary>Chat lines that arrived since the last call.</summary>
    public List<string> NewChat()
    {
        List<string> lines = Local._chatBehaviour._chatMessages.Skip(_chatRead).ToList();
        _chatRead += lines.Count;
        return lines;
    }

    public void Click(float x, float y)
    {
        Vector2 point = _mouse = new Vector2(x, y);
        Frame(new Event { type = EventType.MouseDown, mousePosition = point },
            new Event { type = EventType.MouseUp, mousePosition = point });
    }

    /// <summary>Presses at the first point, drags to the second and releases there.</summary>
    public void Drag(float x1, float y1, float x2, float y2)
    {
        Vector2 end = _mouse = new Vector2(x2, y2);
        Frame(new Event { type = EventType.MouseDown, mousePosition = new Vector2(x1, y1) },
            new Event { type = EventType.MouseDrag, mousePosition = end },
            new Event { type = EventType.MouseUp, mousePosition = end });
    }

    /// <summary>Turns the mouse wheel at the point; positive lines scroll down.</summary>
    public void Scroll(float x, float y, float lines)
    {
        _mouse = new Vector2(x, y);
        Frame(new Event { type = EventType.ScrollWheel, mousePosition = _mouse, delta = new Vector2(0f, lines) });
    }

    /// <summary>Clicks the middle of the label with that text drawn in the last Repaint.</summary>
    public bool Click(string text)
    {
        foreach (KeyValuePair<string, Rect> label in GUI.Labels)
        {
            if (label.Key != text) continue;
            Click(label.Value.x + label.Value.width / 2f, label.Value.y + label.Value.height / 2f);
            return true;
        }
        return false;
    }

    public void Type(string text)
    {
        Frame(text.Select(c => new Event { type = EventType.KeyDown, character = c }).ToArray());
    }

    public void Back(int count)
    {
        Frame(Enumerable.Range(0, count).Select(i => new Event { type = EventType.KeyDown, keyCode = KeyCode.Backspace }).ToArray());
    }

    public string Screen()
    {
        return string.Join("\n", GUI.Labels.Select(label => label.Key + "  " + label.Value)
            .Append($"cursor: visible {Cursor.visible}, lock {Cursor.lockState}, camera unlocked {CameraFunction._current._unlockedCamera}, in UI {Player._mainPlayer._inUI}"));
    }

    public string Players()
    {
        return string.Join("\n", _players.Select(p =>
            $"{p._nickname}  {p._steamID}  {(p.gameObject.activeInHierarchy ? "active" : "gone")}  Lv {p._pStats._currentLevel}"
            + $"  HP {p._statusEntity._currentHealth}/{p._pStats._statStruct._maxHealth}"
            + $"  MP {p._statusEntity._currentMana}/{p._pStats._statStruct._maxMana}"
            + $"  ST {p._statusEntity._currentStamina}/{p._pStats._statStruct._maxStamina}"
            + $"  pos ({p.transform.position.x:0.0}, {p.transform.position.y:0.0}, {p.transform.position.z:0.0})"
            + $"  map {p._mapName}  {p._currentPlayerCondition}"));
    }

    /// <summary>Deals damage to the local player as an enemy would: dead at 0 health.</summary>
    public void Hit(int damage)
    {
        StatusEntity status = Local._statusEntity;
        status.Network_currentHealth = Math.Max(0, status._currentHealth - damage);
        if (status._currentHealth == 0) Local.Network_currentPlayerCondition = PlayerCondition.DEAD;
        Frame();
    }

    public void Wait(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            Thread.Sleep(16);
            Frame();
        }
    }

    public void Quit()
    {
        LoadPlugin().SendMessage("OnApplicationQuit");
    }
}
