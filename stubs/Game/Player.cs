// Stand-in for the host game's player components: plain fields and plain behaviour for the game
// methods the plugin calls, so its effects can be seen. Not the game.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;

public enum PlayerCondition { ACTIVE, DEAD }

public enum ZoneType { Safe, Field, Dungeon, Arena }

public class Player : NetworkBehaviour
{
    public static Player _mainPlayer;

    public bool _isHostPlayer;
    public string _steamID;
    public string _nickname;
    public string _mapName;
    public ZoneType _playerZoneType;
    public bool _inUI;
    public PlayerCondition _currentPlayerCondition;
    public StatusEntity _statusEntity;
    public PlayerStats _pStats;
    public PlayerInventory _pInventory;
    public PlayerMove _pMove;
    public ChatBehaviour _chatBehaviour;

    // Stand-in only: where a recall returns the player to, and whom the party follows.
    public string _recalledMapName;
    public Player _partyLeader;

    public PlayerCondition Network_currentPlayerCondition
    {
        get => _currentPlayerCondition;
        set => _currentPlayerCondition = value;
    }

    /// <summary>Brings a dead player back with full vitals.</summary>
    public void Cmd_Respawn()
    {
        if (_currentPlayerCondition != PlayerCondition.DEAD) return;
        _currentPlayerCondition = PlayerCondition.ACTIVE;
        _statusEntity.Replenish_All();
    }

    public void Cmd_ReturnToRecalledInstance()
    {
        _mapName = _recalledMapName;
        transform.position = Vector3.zero;
    }

    public void Cmd_TeleportToPartyLeader()
    {
        if (_partyLeader == null) return;
        _mapName = _partyLeader._mapName;
        transform.position = _partyLeader.transform.position;
    }
}

public struct StatStruct
{
    public int _maxHealth, _maxMana, _maxStamina;
    public int _attackPower, _magicPower, _dexPower, _defense, _magicDefense;
    public float _evasion, _criticalRate, _magicCriticalRate;
    public int _fireResist, _waterResist, _natureResist, _earthResist, _holyResist, _shadowResist;
}

public class PlayerStats : NetworkBehaviour
{
    public int _currentLevel;
    public int _currentExp;
    public int _currentAttributePoints;
    public int _currentSkillPoints;
    public StatStruct _statStruct;

    public int Network_currentLevel { get => _currentLevel; set => _currentLevel = value; }
    public int Network_currentExp { get => _currentExp; set => _currentExp = value; }
    public int Network_currentAttributePoints { get => _currentAttributePoints; set => _currentAttributePoints = value; }

    // The stand-in has no stat formulas, so the maxima stay as they were set.
    public void Apply_StatCalculations() { }
}

public class StatusEntity : NetworkBehaviour
{
    public int _currentHealth;
    public int _currentMana;
    public int _currentStamina;

    public int Network_currentHealth { get => _currentHealth; set => _currentHealth = value; }
    public int Network_currentMana { get => _currentMana; set => _currentMana = value; }
    public int Network_currentStamina { get => _currentStamina; set => _currentStamina = value; }

    /// <summary>Fills health, mana and stamina to the owning player's maxima.</summary>
    public void Replenish_All()
    {
        StatStruct max = GetComponent<Player>()._pStats._statStruct;
        _currentHealth = max._maxHealth;
        _currentMana = max._maxMana;
        _currentStamina = max._maxStamina;
    }
}

public class PlayerInventory : NetworkBehaviour
{
    public int _heldCurrency;

    public int Network_heldCurrency { get => _heldCurrency; set => _heldCurrency = value; }
}

public class PlayerMove : NetworkBehaviour
{
    public float _movSpeed;
    public int _maxJumps;
    public int _currentJumps;
    public float dashCoolDown;
}

public class ChatBehaviour : NetworkBehaviour
{
    public static ChatBehaviour _current;

    // Stand-in only: every line that reached this player's chat, oldest first.
    public readonly List<string> _chatMessages = new List<string>();

    /// <summary>Posts the player's own line. Not inlined, so a Harmony postfix on it runs.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Send_ChatMessage(string _message)
    {
        New_ChatMessage(GetComponent<Player>()._nickname + ": " + _message);
    }

    public void New_ChatMessage(string _message)
    {
        _chatMessages.Add(_message);
    }
}
