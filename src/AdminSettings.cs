/*
 * Stores one character's stats (level, experience, attribute and skill points, money, speed
 * multiplier, max jumps, dash cooldown) and a ban list in the plugin's BepInEx config, then
 * re-applies the saved stats to the local player after it spawns. Each stat has a value entry
 * paired with a boolean override entry; SaveCurrentCharacter and the Record methods set both, and
 * Reset clears them. Initialize must run first, since every other member does nothing or returns
 * empty until it has. Update is meant to run every frame: it saves pending changes one second
 * after the last one, and when a new main player appears it waits 2.5 seconds and applies the
 * overrides, but only on the host.
 */
using System;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

internal static class AdminSettings
{
    private static ConfigFile _config;
    /// <summary>
    /// Identifies the character the overrides belong to; when empty, Apply uses the overrides on
    /// whatever character is playing.
    /// </summary>
    private static ConfigEntry<string> _characterKey;
    private static ConfigEntry<bool> _levelOverride;
    private static ConfigEntry<int> _level;
    private static ConfigEntry<bool> _experienceOverride;
    private static ConfigEntry<int> _experience;
    private static ConfigEntry<bool> _attributeOverride;
    private static ConfigEntry<int> _attributePoints;
    private static ConfigEntry<bool> _skillOverride;
    private static ConfigEntry<int> _skillPoints;
    private static ConfigEntry<bool> _moneyOverride;
    private static ConfigEntry<int> _money;
    private static ConfigEntry<bool> _speedOverride;
    private static ConfigEntry<float> _speed;
    private static ConfigEntry<bool> _jumpsOverride;
    private static ConfigEntry<int> _jumps;
    private static ConfigEntry<bool> _dashOverride;
    private static ConfigEntry<float> _dash;
    private static ConfigEntry<string> _bannedPlayers;

    /// <summary>
    /// Set once by Initialize; before that the ConfigEntry fields are null, so every member checks
    /// this first.
    /// </summary>
    private static bool _initialized;
    /// <summary>
    /// Marks in-memory entry changes that are not yet written to disk; Flush clears it.
    /// </summary>
    private static bool _dirty;
    /// <summary>
    /// Realtime of the last Record call, used by Update to wait until changes stop for one second
    /// before saving.
    /// </summary>
    private static float _lastChange;
    /// <summary>
    /// Main player instance Update last saw; a different instance restarts the apply delay.
    /// </summary>
    private static Player _pendingPlayer;

    internal static bool HasOverrides
    {
        // Returns false before initialization, so Update skips all player tracking until
        // Initialize has run.
        get { return _initialized && (_levelOverride.Value || _experienceOverride.Value || _attributeOverride.Value || _skillOverride.Value || _moneyOverride.Value || _speedOverride.Value || _jumpsOverride.Value || _dashOverride.Value); }
    }

    internal static string SavedCharacterKey
    {
        get { return !_initialized ? string.Empty : _characterKey.Value; }
    }

    internal static string CurrentCharacterKey
    {
        get { Player player = Player._mainPlayer; return player == null ? string.Empty : GetCharacterKey(player); }
    }

    internal static string GetBannedPlayersRaw()
    {
        return !_initialized ? string.Empty : _bannedPlayers.Value;
    }

    internal static void SaveBannedPlayersRaw(string value)
    {
        if (!_initialized)
        {
            return;
        }

        // A null value is stored as an empty string.
        _bannedPlayers.Value = value ?? string.Empty;
        _dirty = true;
        // Ban list edits are written to disk at once rather than waiting for the Update delay.
        Flush();
    }

    internal static bool SaveCurrentCharacter(Player player)
    {
        if (!_initialized || player == null || player._pStats == null)
        {
            return false;
        }

        PlayerStats stats = player._pStats;
        _level.Value = stats._currentLevel;
        _levelOverride.Value = true;
        _experience.Value = stats._currentExp;
        _experienceOverride.Value = true;
        _attributePoints.Value = stats._currentAttributePoints;
        _attributeOverride.Value = true;
        _skillPoints.Value = stats._currentSkillPoints;
        _skillOverride.Value = true;

        PlayerInventory inventory = player._pInventory;
        if (inventory != null)
        {
            _money.Value = inventory._heldCurrency;
            _moneyOverride.Value = true;
        }

        PlayerMove move = player._pMove;
        if (move != null)
        {
            // Speed is saved as a multiple of the base speed, e.g. _movSpeed 12 with base 8 saves
            // 1.5, clamped to 0.1–5; if the base speed is not known (0.01 or less) it saves 1.
            float baseSpeed = ChatPatch.BaseMoveSpeed;
            _speed.Value = baseSpeed > 0.01f ? Mathf.Clamp(move._movSpeed / baseSpeed, 0.1f, 5f) : 1f;
            _speedOverride.Value = true;
            _jumps.Value = move._maxJumps;
            _jumpsOverride.Value = true;
            _dash.Value = ChatPatch.GetDashCooldown();
            _dashOverride.Value = true;
        }

        // Ties the snapshot to this player, so Apply later skips other characters.
        _characterKey.Value = GetCharacterKey(player);
        _dirty = true;
        Flush();
        return true;
    }

    internal static void Initialize(DeathCommands plugin)
    {
        if (_initialized)
        {
            return;
        }

        _config = plugin.Config;
        // Bind returns values already in the file when present; the defaults given here only fill
        // in missing entries.
        _characterKey = _config.Bind("SavedStats", "CharacterKey", string.Empty, "Steam ID or nickname of the character these overrides belong to.");
        _levelOverride = _config.Bind("SavedStats", "OverrideLevel", false, "Apply the saved level on spawn.");
        _level = _config.Bind("SavedStats", "Level", 1, "Saved level.");
        _experienceOverride = _config.Bind("SavedStats", "OverrideExperience", false, "Apply the saved experience on spawn.");
        _experience = _config.Bind("SavedStats", "Experience", 0, "Saved experience.");
        _attributeOverride = _config.Bind("SavedStats", "OverrideAttributePoints", false, "Apply saved attribute points on spawn.");
        _attributePoints = _config.Bind("SavedStats", "AttributePoints", 0, "Saved attribute points.");
        _skillOverride = _config.Bind("SavedStats", "OverrideSkillPoints", false, "Apply saved skill points on spawn.");
        _skillPoints = _config.Bind("SavedStats", "SkillPoints", 0, "Saved skill points.");
        _moneyOverride = _config.Bind("SavedStats", "OverrideMoney", false, "Apply saved money on spawn.");
        _money = _config.Bind("SavedStats", "Money", 0, "Saved money.");
        _speedOverride = _config.Bind("SavedStats", "OverrideSpeed", false, "Apply the saved speed multiplier on spawn.");
        _speed = _config.Bind("SavedStats", "SpeedMultiplier", 1f, "Saved speed multiplier.");
        _jumpsOverride = _config.Bind("SavedStats", "OverrideMaxJumps", false, "Apply saved max jumps on spawn.");
        _jumps = _config.Bind("SavedStats", "MaxJumps", 2, "Saved max jumps.");
        _dashOverride = _config.Bind("SavedStats", "OverrideDashCooldown", false, "Apply the saved dash cooldown on spawn.");
        _dash = _config.Bind("SavedStats", "DashCooldown", 0.65f, "Saved dash cooldown in seconds.");
        _bannedPlayers = _config.Bind("Moderation", "BannedPlayers", string.Empty, "Banned SteamID64 values in the format SteamID64:Nickname, separated by comma or semicolon.");
        _initialized = true;
        // Writes any newly created entries to the file so they appear there; a failed save is
        // ignored.
        try { _config.Save(); } catch { }
    }

    internal static void Update()
    {
        if (!_initialized)
        {
            return;
        }

        // Record calls made less than a second apart lead to a single save.
        if (_dirty && Time.realtimeSinceStartup - _lastChange >= 1f)
        {
            Flush();
        }

        if (!HasOverrides)
        {
            return;
        }

        Player player = Player._mainPlayer;
        if (player == null)
        {
            _pendingPlayer = null;
            _applyAt = -1f;
            return;
        }

        // A new player instance schedules the apply, e.g. seen at t=100 it fires at t=102.5,
        // giving the player time to finish loading.
        if (player != _pendingPlayer)
        {
            _pendingPlayer = player;
            _applyAt = Time.realtimeSinceStartup + 2.5f;
            return;
        }

        // A positive _applyAt means an apply is pending; it is reset to -1 before applying, so
        // each spawn applies once, and on a non-host the pending apply is dropped.
        if (_applyAt > 0f && Time.realtimeSinceStartup >= _applyAt)
        {
            _applyAt = -1f;
            if (AdminMenu.IsHost)
            {
                Apply(player);
            }
        }
    }

    internal static void Flush()
    {
        if (!_initialized || !_dirty)
        {
            return;
        }

        // Cleared before saving, so a failed save is not retried until the next change marks the
        // settings dirty again.
        _dirty = false;
        try { _config.Save(); }
        catch (Exception ex) { if (DeathCommands.Log != null) DeathCommands.Log.LogError("Failed to save AdminCMDS settings: " + ex); }
    }

    /// <summary>
    /// Turns off all overrides, restores the defaults used in Initialize, saves at once, and resets
    /// the given player's live stats through ApplyDefaults if one is passed.
    /// </summary>
    internal static void Reset(Player player)
    {
        if (!_initialized)
        {
            return;
        }

        _levelOverride.Value = false;
        _experienceOverride.Value = false;
        _attributeOverride.Value = false;
        _skillOverride.Value = false;
        _moneyOverride.Value = false;
        _speedOverride.Value = false;
        _jumpsOverride.Value = false;
        _dashOverride.Value = false;
        _characterKey.Value = string.Empty;
        // Cancels any pending apply so saved values are not reapplied after the reset.
        _pendingPlayer = null;
        _applyAt = -1f;
        _level.Value = 1;
        _experience.Value = 0;
        _attributePoints.Value = 0;
        _skillPoints.Value = 0;
        _money.Value = 0;
        _speed.Value = 1f;
        _jumps.Value = 2;
        _dash.Value = 0.65f;
        _dirty = true;
        Flush();
        if (player != null)
        {
            ApplyDefaults(player);
        }
    }

    /// <summary>
    /// Each Record method stores a new value, turns its override on and leaves the save to Update's
    /// one-second delay via MarkChanged.
    /// </summary>
    internal static void RecordLevel(int value) { if (!_initialized) return; _level.Value = value; _levelOverride.Value = true; MarkChanged(); }
    internal static void RecordExperience(int value) { if (!_initialized) return; _experience.Value = value; _experienceOverride.Value = true; MarkChanged(); }
    internal static void RecordAttributePoints(int value) { if (!_initialized) return; _attributePoints.Value = value; _attributeOverride.Value = true; MarkChanged(); }
    internal static void RecordSkillPoints(int value) { if (!_initialized) return; _skillPoints.Value = value; _skillOverride.Value = true; MarkChanged(); }
    internal static void RecordMoney(int value) { if (!_initialized) return; _money.Value = value; _moneyOverride.Value = true; MarkChanged(); }
    internal static void RecordSpeed(float value) { if (!_initialized) return; _speed.Value = value; _speedOverride.Value = true; MarkChanged(); }
    internal static void RecordMaxJumps(int value) { if (!_initialized) return; _jumps.Value = value; _jumpsOverride.Value = true; MarkChanged(); }
    internal static void RecordDashCooldown(float value) { if (!_initialized) return; _dash.Value = value; _dashOverride.Value = true; MarkChanged(); }
    /// <summary>
    /// Moves the character key to the current main player when it has a Steam ID or nickname, so
    /// recorded values follow whoever is playing.
    /// </summary>
    private static void MarkChanged() { Player player = Player._mainPlayer; if (player != null) { string key = GetCharacterKey(player); if (!string.IsNullOrEmpty(key)) _characterKey.Value = key; } _dirty = true; _lastChange = Time.realtimeSinceStartup; }

    /// <summary>
    /// Applies every stat whose override is on to the player; while the stats or the player's key
    /// are not yet available it retries a second later by moving _applyAt, which Update honors
    /// because the player instance is unchanged.
    /// </summary>
    private static void Apply(Player player)
    {
        PlayerStats stats = player._pStats;
        if (stats == null)
        {
            _applyAt = Time.realtimeSinceStartup + 1f;
            return;
        }

        try
        {
            if (!string.IsNullOrEmpty(_characterKey.Value))
            {
                string current = GetCharacterKey(player);
                if (string.IsNullOrEmpty(current))
                {
                    _applyAt = Time.realtimeSinceStartup + 1f;
                    return;
                }

                // Keys are compared without regard to case; on a mismatch nothing is applied and
                // no retry is scheduled until a new player instance appears.
                if (!string.Equals(current, _characterKey.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            if (_levelOverride.Value) stats.Network_currentLevel = _level.Value;
            if (_experienceOverride.Value) stats.Network_currentExp = _experience.Value;
            if (_attributeOverride.Value) stats.Network_currentAttributePoints = _attributePoints.Value;
            // Skill points are written straight to the field, while the other stats go through
            // Network_ setters.
            if (_skillOverride.Value) stats._currentSkillPoints = _skillPoints.Value;
            if (_moneyOverride.Value && player._pInventory != null) player._pInventory.Network_heldCurrency = _money.Value;

            // Recalculates derived stats from the new values; if this throws, movement and vitals
            // are still applied.
            try { stats.Apply_StatCalculations(); } catch { }
            ApplyMovement(player);
            // Runs after the recalculation so health, mana and stamina refill to the updated
            // maxima.
            ApplyVitals(player, stats);
        }
        catch (Exception ex)
        {
            if (DeathCommands.Log != null) DeathCommands.Log.LogError("Failed to apply saved stats: " + ex);
        }
    }

    /// <summary>
    /// Resets the live player to the same defaults Reset stores: level 1, zeroed points and money,
    /// base speed, 2 jumps and a 0.65 s dash cooldown.
    /// </summary>
    private static void ApplyDefaults(Player player)
    {
        PlayerStats stats = player._pStats;
        if (stats == null)
        {
            return;
        }

        try
        {
            stats.Network_currentLevel = 1;
            stats.Network_currentExp = 0;
            stats.Network_currentAttributePoints = 0;
            stats._currentSkillPoints = 0;
            if (player._pInventory != null)
            {
                player._pInventory.Network_heldCurrency = 0;
            }

            try { stats.Apply_StatCalculations(); } catch { }

            PlayerMove move = player._pMove;
            if (move != null)
            {
                float baseSpeed = ChatPatch.BaseMoveSpeed;
                // Speed is left unchanged when the base speed has not been captured.
                if (baseSpeed > 0.01f)
                {
                    move._movSpeed = baseSpeed;
                }

                move._maxJumps = 2;
                // The dash cooldown is read and written through reflection by field name; if no
                // such field exists, the step is skipped.
                FieldInfo dashField = typeof(PlayerMove).GetField("dashCoolDown", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (dashField != null)
                {
                    dashField.SetValue(move, 0.65f);
                }
            }

            ApplyVitals(player, stats);
        }
        catch (Exception ex)
        {
            if (DeathCommands.Log != null) DeathCommands.Log.LogError("Failed to reset stats: " + ex);
        }
    }

    /// <summary>
    /// Each saved movement value is clamped before use: the speed multiplier to 0.1–5 times base
    /// speed (e.g. 1.5 × 8 = 12), jumps to 1–10, and the dash cooldown to 0–5 seconds.
    /// </summary>
    private static void ApplyMovement(Player player)
    {
        PlayerMove move = player._pMove;
        if (move == null)
        {
            return;
        }

        if (_speedOverride.Value)
        {
            float baseSpeed = ChatPatch.BaseMoveSpeed;
            if (baseSpeed > 0.01f)
            {
                move._movSpeed = baseSpeed * Mathf.Clamp(_speed.Value, 0.1f, 5f);
            }
        }

        if (_jumpsOverride.Value)
        {
            move._maxJumps = Mathf.Clamp(_jumps.Value, 1, 10);
        }

        if (_dashOverride.Value)
        {
            FieldInfo dashField = typeof(PlayerMove).GetField("dashCoolDown", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (dashField != null)
            {
                dashField.SetValue(move, Mathf.Clamp(_dash.Value, 0f, 5f));
            }
        }
    }

    /// <summary>
    /// Refills health, mana and stamina to their maxima; a maximum of zero or below leaves that
    /// current value untouched.
    /// </summary>
    private static void ApplyVitals(Player player, PlayerStats stats)
    {
        StatusEntity status = player._statusEntity;
        if (status == null)
        {
            return;
        }

        if (stats._statStruct._maxHealth > 0) status.Network_currentHealth = stats._statStruct._maxHealth;
        if (stats._statStruct._maxMana > 0) status.Network_currentMana = stats._statStruct._maxMana;
        if (stats._statStruct._maxStamina > 0) status.Network_currentStamina = stats._statStruct._maxStamina;
    }

    private static string GetCharacterKey(Player player)
    {
        // Uses the Steam ID when present and falls back to the nickname; it returns empty when
        // both are missing, which Apply treats as not ready yet.
        return string.IsNullOrEmpty(player._steamID) ? (player._nickname ?? string.Empty) : player._steamID;
    }

    /// <summary>
    /// Realtime at which Update applies saved stats; -1 means no apply is pending.
    /// </summary>
    private static float _applyAt = -1f;
}
