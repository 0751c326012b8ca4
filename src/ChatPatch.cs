/*
 * Turns slash commands typed into chat into cheats and host tools by running after
 * ChatBehaviour.Send_ChatMessage, matching the text against fixed commands and answering with
 * colored chat lines. Chat handlers find the player through the chat object's GameObject. The
 * internal Try* methods use Player._mainPlayer and report through an out message, so the same
 * operations serve chat and other callers. Most stat changes reach private fields by reflection on
 * their names, with fallback names or default values when a field is absent. Setters for points,
 * experience, level, money, speed, jumps and dash cooldown hand the new value to AdminSettings,
 * and ban, unban, clear-bans, heal-all and god-mode actions require AdminMenu.IsHost.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Mirror;

/// <summary>
/// Harmony runs Postfix after the game's Send_ChatMessage has returned, so the original always
/// executes first and this class cannot suppress or rewrite the message; it only reacts to the
/// text. The class has no fields of its own; everything it touches lives on game singletons or the
/// Admin* types.
/// </summary>
[HarmonyPatch(typeof(ChatBehaviour), "Send_ChatMessage")]
public class ChatPatch
{
    /// <summary>
    /// Signature shared by the parameterless Try* actions, so a method group such as TryRespawn can
    /// be handed to ProcessToolCommand, which turns the bool into a green or red reply and the out
    /// string into its text.
    /// </summary>
    delegate bool ToolAction(out string message);

    /// <summary>
    /// Harmony fills __0 with the first argument of Send_ChatMessage, the raw text as typed.
    /// Matching is case-sensitive and the branches are exclusive, so the first match wins: commands
    /// without arguments need the exact text, while argument-taking ones use StartsWith and leave
    /// validation to their handler. Text that matches nothing, ordinary chat included, falls
    /// through with no effect besides the debug log line.
    /// </summary>
    private static void Postfix(ChatBehaviour __instance, string __0)
    {
        DeathCommands.Log.LogDebug($"Received chat message: {__0}");

        // Kill commands
        if (__0 == "/kill" || __0 == "/die" || __0 == "/r" || __0 == "/reset")
        {
            KillPlayer(__instance);
        }
        // Give attribute points
        else if (__0.StartsWith("/givepoints"))
        {
            ProcessGivePointsCommand(__instance, __0);
        }
        // Set attribute points
        else if (__0.StartsWith("/setpoints"))
        {
            ProcessSetPointsCommand(__instance, __0);
        }
        // Set experience
        else if (__0.StartsWith("/setexp"))
        {
            ProcessSetExpCommand(__instance, __0);
        }
        // Set level
        else if (__0.StartsWith("/setlevel"))
        {
            ProcessSetLevelCommand(__instance, __0);
        }
        // Set skill points
        else if (__0.StartsWith("/setskillpoints"))
        {
            ProcessSetSkillPointsCommand(__instance, __0);
        }
        // Set money
        else if (__0.StartsWith("/setmoney"))
        {
            ProcessSetMoneyCommand(__instance, __0);
        }
        // Speed command
        else if (__0.StartsWith("/speed"))
        {
            ProcessSpeedCommand(__instance, __0);
        }
        // Max jumps command
        else if (__0.StartsWith("/maxjumps"))
        {
            ProcessMaxJumpsCommand(__instance, __0);
        }
        // Health commands
        else if (__0 == "/hp" || __0.StartsWith("/hp ") || __0 == "/sethp" || __0.StartsWith("/sethp "))
        {
            ProcessHealthCommand(__instance, __0);
        }
        else if (__0 == "/respawn")
        {
            ProcessToolCommand(__instance, TryRespawn);
        }
        else if (__0 == "/healall")
        {
            ProcessToolCommand(__instance, TryHealAll);
        }
        else if (__0 == "/clearbans")
        {
            ProcessToolCommand(__instance, TryClearBans);
        }
        else if (__0 == "/ban" || __0.StartsWith("/ban "))
        {
            ProcessBanCommand(__instance, __0);
        }
        else if (__0 == "/unban" || __0.StartsWith("/unban "))
        {
            ProcessUnbanCommand(__instance, __0);
        }
        else if (__0 == "/pos")
        {
            ProcessToolCommand(__instance, TryPrintPosition);
        }
        else if (__0 == "/god")
        {
            ProcessToolCommand(__instance, TryToggleGodMode);
        }
        // Heal command
        else if (__0 == "/heal")
        {
            ProcessHealCommand(__instance);
        }
        // Debug command
        else if (__0 == "/debugstats")
        {
            DebugPlayerStats(__instance);
        }
        // Admin panel command
        else if (__0 == "/menu")
        {
            // A failure while toggling the admin menu is only logged; no chat reply is sent,
            // unlike most other branches.
            try
            {
                AdminMenu.Toggle();
            }
            catch (Exception e)
            {
                DeathCommands.Log.LogError($"Error toggling admin menu: {e}");
            }
        }
        // Help command
        else if (__0 == "/help" || __0 == "/commands")
        {
            ShowHelp(__instance);
        }
    }

    /// <summary>
    /// Sends the command list as one chat message per line through SendChatMessage, so if
    /// New_ChatMessage cannot be found the whole list is silently absent. The text is written by
    /// hand and not derived from the dispatch in Postfix, so a command added there needs its own
    /// line here to be listed.
    /// </summary>
    private static void ShowHelp(ChatBehaviour chatInstance)
    {
        SendChatMessage(chatInstance, "<color=yellow>=== Available Commands ===</color>");
        SendChatMessage(chatInstance, "<color=white>/kill, /die, /r, /reset</color> - Kill your character (works in any zone)");
        SendChatMessage(chatInstance, "<color=white>/givepoints <amount></color> - Add attribute points");
        SendChatMessage(chatInstance, "<color=white>/setpoints <amount></color> - Set exact attribute points");
        SendChatMessage(chatInstance, "<color=white>/setexp <amount></color> - Set exact experience");
        SendChatMessage(chatInstance, "<color=white>/setlevel <level></color> - Set exact level");
        SendChatMessage(chatInstance, "<color=white>/setskillpoints <amount></color> - Set exact skill points");
        SendChatMessage(chatInstance, "<color=white>/setmoney <amount></color> - Set exact money");
        SendChatMessage(chatInstance, "<color=white>/speed <multiplier></color> - Set speed multiplier (0.1-5.0, default: 1)");
        SendChatMessage(chatInstance, "<color=white>/maxjumps <number></color> - Set max jumps (1-10, default: 2)");
        SendChatMessage(chatInstance, "<color=white>/heal</color> - Fully restore health and mana");
        SendChatMessage(chatInstance, "<color=white>/hp <amount></color> or <color=white>/sethp <amount></color> - Set current health");
        SendChatMessage(chatInstance, "<color=white>/debugstats</color> - Show all stats");
        SendChatMessage(chatInstance, "<color=white>/menu</color> - Open or close the admin panel");
        SendChatMessage(chatInstance, "<color=white>/respawn</color> - Respawn your character");
        SendChatMessage(chatInstance, "<color=white>/healall</color> - Heal all players (host only)");
        SendChatMessage(chatInstance, "<color=white>/clearbans</color> - Clear the host ban list (host only)");
        SendChatMessage(chatInstance, "<color=white>/ban <player></color> - Ban a player by name (host only)");
        SendChatMessage(chatInstance, "<color=white>/unban <steamID64></color> - Remove a SteamID64 from the ban list (host only)");
        SendChatMessage(chatInstance, "<color=white>/pos</color> - Print your position to chat");
        SendChatMessage(chatInstance, "<color=white>/god</color> - Toggle god mode (host only)");
    }

    /// <summary>
    /// Chat path for '/heal': finds the Player on the chat object's GameObject and hands it to
    /// HealPlayer. A missing player and a false result each produce their own red reply, and any
    /// exception is logged and reported as a generic error.
    /// </summary>
    private static void ProcessHealCommand(ChatBehaviour chatInstance)
    {
        try
        {
            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = HealPlayer(playerComponent);
            if (success)
            {
                SendChatMessage(chatInstance, "<color=green>Health and mana fully restored!</color>");
                DeathCommands.Log.LogInfo("Player healed successfully");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to heal player!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessHealCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing heal command!</color>");
        }
    }

    /// <summary>
    /// Refills current health, mana and, when present, stamina to their maximums by reflection.
    /// Maximums come from the Player's _pStats._statStruct; current values are written onto the
    /// object held in _statusEntity. Every required lookup, from _statusEntity through _maxMana,
    /// happens before the first write, so a missing one returns false with nothing changed.
    /// </summary>
    private static bool HealPlayer(Component playerComponent)
    {
        try
        {
            Type playerType = playerComponent.GetType();

            // Get _statusEntity (contains health values)
            FieldInfo statusEntityField = playerType.GetField("_statusEntity",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (statusEntityField == null)
            {
                DeathCommands.Log.LogError("_statusEntity field not found in Player!");
                return false;
            }

            object statusEntity = statusEntityField.GetValue(playerComponent);
            if (statusEntity == null)
            {
                DeathCommands.Log.LogError("StatusEntity is null!");
                return false;
            }

            Type statusType = statusEntity.GetType();

            // Get _pStats to read max values
            FieldInfo pStatsField = playerType.GetField("_pStats",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (pStatsField == null)
            {
                DeathCommands.Log.LogError("_pStats field not found!");
                return false;
            }

            // _pStats is not null-checked; if its value is null, GetType throws and the catch
            // turns that into a false result with nothing written.
            object pStats = pStatsField.GetValue(playerComponent);

            // Get _statStruct from PlayerStats
            FieldInfo statStructField = pStats.GetType().GetField("_statStruct",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (statStructField == null)
            {
                DeathCommands.Log.LogError("_statStruct field not found!");
                return false;
            }

            // The stat struct is only read here; the maximums are copied out of it and nothing is
            // written back to it.
            object statStruct = statStructField.GetValue(pStats);
            Type structType = statStruct.GetType();

            // Get max health
            FieldInfo maxHealthField = structType.GetField("_maxHealth",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (maxHealthField == null)
            {
                DeathCommands.Log.LogError("_maxHealth field not found!");
                return false;
            }

            // The unboxing cast requires the field to hold exactly an int; any other type throws
            // InvalidCastException and the heal fails as a whole before any current value is
            // changed.
            int maxHealth = (int)maxHealthField.GetValue(statStruct);

            // Get max mana
            FieldInfo maxManaField = structType.GetField("_maxMana",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (maxManaField == null)
            {
                DeathCommands.Log.LogError("_maxMana field not found!");
                return false;
            }

            int maxMana = (int)maxManaField.GetValue(statStruct);

            // Try to set current health by name
            FieldInfo currentHealthField = statusType.GetField("_currentHealth",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            // Health is written by the exact name first; only when that field is absent does the
            // loop try the other names, taking the first one that exists and is declared as int.
            // With none matching, health is left unchanged and the method still goes on to mana
            // and can return true.
            if (currentHealthField != null)
            {
                currentHealthField.SetValue(statusEntity, maxHealth);
                DeathCommands.Log.LogInfo($"Set _currentHealth to {maxHealth}");
            }
            else
            {
                // Try alternative field names
                string[] healthFieldNames = { "_currentHealth", "currentHealth", "_health", "health" };
                foreach (string fieldName in healthFieldNames)
                {
                    FieldInfo field = statusType.GetField(fieldName,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (field != null && field.FieldType == typeof(int))
                    {
                        field.SetValue(statusEntity, maxHealth);
                        DeathCommands.Log.LogInfo($"Set {fieldName} to {maxHealth}");
                        break;
                    }
                }
            }

            // Set current mana
            FieldInfo currentManaField = statusType.GetField("_currentMana",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            // Mana follows the same two-step lookup as health and does not depend on whether
            // health was found; missing mana fields leave mana unchanged without failing the heal.
            if (currentManaField != null)
            {
                currentManaField.SetValue(statusEntity, maxMana);
                DeathCommands.Log.LogInfo($"Set _currentMana to {maxMana}");
            }
            else
            {
                // Try alternative field names
                string[] manaFieldNames = { "_currentMana", "currentMana", "_mana", "mana" };
                foreach (string fieldName in manaFieldNames)
                {
                    FieldInfo field = statusType.GetField(fieldName,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (field != null && field.FieldType == typeof(int))
                    {
                        field.SetValue(statusEntity, maxMana);
                        DeathCommands.Log.LogInfo($"Set {fieldName} to {maxMana}");
                        break;
                    }
                }
            }

            // Also try to restore stamina if exists
            FieldInfo maxStaminaField = structType.GetField("_maxStamina",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            // Stamina is optional: when the stat struct has no _maxStamina the whole step is
            // skipped, and the heal still counts as successful with only health and mana restored.
            if (maxStaminaField != null)
            {
                int maxStamina = (int)maxStaminaField.GetValue(statStruct);
                FieldInfo currentStaminaField = statusType.GetField("_currentStamina",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                if (currentStaminaField != null)
                {
                    currentStaminaField.SetValue(statusEntity, maxStamina);
                    DeathCommands.Log.LogInfo($"Set _currentStamina to {maxStamina}");
                }
                else
                {
                    string[] staminaFieldNames = { "_currentStamina", "currentStamina", "_stamina", "stamina" };
                    foreach (string fieldName in staminaFieldNames)
                    {
                        FieldInfo field = statusType.GetField(fieldName,
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        if (field != null && field.FieldType == typeof(int))
                        {
                            field.SetValue(statusEntity, maxStamina);
                            DeathCommands.Log.LogInfo($"Set {fieldName} to {maxStamina}");
                            break;
                        }
                    }
                }
            }

            // True means the maximums were read and no exception occurred; each current-value
            // write above is best effort, and the log lines show which fields were actually set.
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in HealPlayer: {e}");
            return false;
        }
    }

    /// <summary>
    /// Chat path for '/maxjumps': parses the second word as an int and clamps it to 1..10 before
    /// looking up the player, so '/maxjumps 0' sets 1 and '/maxjumps 25' sets 10. A non-number is
    /// refused rather than defaulted, unlike '/speed'.
    /// </summary>
    private static void ProcessMaxJumpsCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            // Splitting on single spaces keeps empty entries, so '/maxjumps  3' with two spaces
            // puts an empty string in parts[1], the parse fails and the reply asks for a valid
            // number. Extra words after the number are ignored. The other numeric handlers below
            // split the same way.
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /maxjumps <number></color>");
                SendChatMessage(chatInstance, "<color=yellow>Max jumps: 1 to 10 (default: 2)</color>");
                return;
            }

            int maxJumps;
            if (!int.TryParse(parts[1], out maxJumps))
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid number!</color>");
                return;
            }

            maxJumps = Mathf.Clamp(maxJumps, 1, 10);
            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetMaxJumps(playerComponent, maxJumps);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Max jumps set to: {maxJumps}</color>");
                DeathCommands.Log.LogInfo($"Player max jumps set to: {maxJumps}");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set max jumps!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessMaxJumpsCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing max jumps command!</color>");
        }
    }

    /// <summary>
    /// Writes the clamped count into PlayerMove._maxJumps and hands it to AdminSettings only after
    /// the write succeeds. The old value is read first just for the log; if that field does not
    /// hold an int the cast throws before the write, the catch returns false and nothing is
    /// recorded.
    /// </summary>
    private static bool SetMaxJumps(Component playerComponent, int maxJumps)
    {
        try
        {
            object playerMove = GetPlayerMoveComponent(playerComponent);
            if (playerMove == null)
            {
                DeathCommands.Log.LogError("PlayerMove component not found!");
                return false;
            }

            FieldInfo maxJumpsField = playerMove.GetType().GetField("_maxJumps",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (maxJumpsField != null)
            {
                int oldMaxJumps = (int)maxJumpsField.GetValue(playerMove);
                maxJumpsField.SetValue(playerMove, maxJumps);
                DeathCommands.Log.LogInfo($"Set _maxJumps: {oldMaxJumps} -> {maxJumps}");
                AdminSettings.RecordMaxJumps(maxJumps);
                return true;
            }

            DeathCommands.Log.LogError("_maxJumps field not found in PlayerMove!");
            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetMaxJumps: {e}");
            return false;
        }
    }

    /// <summary>
    /// Runs the action and always replies: green when it returned true, red otherwise, with the
    /// action's out message as the text. Exceptions from the action are not caught in this method.
    /// </summary>
    private static void ProcessToolCommand(ChatBehaviour chatInstance, ToolAction action)
    {
        bool success = action(out string message);
        SendChatMessage(chatInstance, $"<color={(success ? "green" : "red")}>{message}</color>");
    }

    /// <summary>
    /// The name is everything after the four characters of '/ban', trimmed, so '/ban  Some Name '
    /// yields 'Some Name' with inner spaces kept. '/ban' alone gives an empty name and the usage
    /// reply; the host check happens later, in TryBanByName.
    /// </summary>
    private static void ProcessBanCommand(ChatBehaviour chatInstance, string message)
    {
        string nickname = message.Length > 4 ? message.Substring(4).Trim() : string.Empty;
        if (nickname.Length == 0)
        {
            SendChatMessage(chatInstance, "<color=red>Usage: /ban <player name></color>");
            return;
        }
        bool success = TryBanByName(nickname, out string result);
        SendChatMessage(chatInstance, $"<color={(success ? "green" : "red")}>{result}</color>");
    }

    private static void ProcessUnbanCommand(ChatBehaviour chatInstance, string message)
    {
        // Same scheme with the six characters of '/unban': the rest of the text, trimmed, is
        // passed on as the SteamID64 without checking that it is numeric; AdminBans.Remove decides
        // whether it matches an entry.
        string steamId = message.Length > 6 ? message.Substring(6).Trim() : string.Empty;
        if (steamId.Length == 0)
        {
            SendChatMessage(chatInstance, "<color=red>Usage: /unban <steamID64></color>");
            return;
        }
        bool success = TryUnban(steamId, out string result);
        SendChatMessage(chatInstance, $"<color={(success ? "green" : "red")}>{result}</color>");
    }

    /// <summary>
    /// Unlike the other numeric commands this one splits with RemoveEmptyEntries, so repeated
    /// spaces are tolerated: '/hp   50' gives parts '/hp' and '50'. Range checks are left to
    /// TrySetHealth, which rejects values below 1 and caps at the maximum health.
    /// </summary>
    private static void ProcessHealthCommand(ChatBehaviour chatInstance, string message)
    {
        string[] parts = message.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2)
        {
            SendChatMessage(chatInstance, "<color=red>Usage: /hp <amount> or /sethp <amount></color>");
            return;
        }
        if (!int.TryParse(parts[1], out int health))
        {
            SendChatMessage(chatInstance, "<color=red>Health must be a number</color>");
            return;
        }
        bool success = TrySetHealth(health, out string result);
        SendChatMessage(chatInstance, $"<color={(success ? "green" : "red")}>{result}</color>");
    }

    /// <summary>
    /// Chat path for '/speed': the multiplier is clamped to 0.1..5 before use, so '/speed 9'
    /// applies 5 and '/speed 0' applies 0.1, and the reply shows the clamped value rather than what
    /// was typed.
    /// </summary>
    private static void ProcessSpeedCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /speed <multiplier></color>");
                SendChatMessage(chatInstance, "<color=yellow>Multiplier: 0.1 to 5.0 (1 = normal speed)</color>");
                return;
            }

            float speedMultiplier;
            // An unparsable multiplier is not rejected: "/speed fast" falls back to 1 and resets
            // to normal speed. The current culture is used, so the machine's locale decides
            // whether "1.5" or "1,5" is accepted. Group separators are not, so the other form
            // falls back to 1 rather than reading "1,5" as 15.
            if (!float.TryParse(parts[1], NumberStyles.Float, CultureInfo.CurrentCulture, out speedMultiplier))
            {
                speedMultiplier = 1f;
            }

            speedMultiplier = Mathf.Clamp(speedMultiplier, 0.1f, 5f);
            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetPlayerSpeed(playerComponent, speedMultiplier);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Speed multiplier set to: {speedMultiplier}x</color>");
                DeathCommands.Log.LogInfo($"Player speed set to: {speedMultiplier}x");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set speed!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessSpeedCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing speed command!</color>");
        }
    }

    /// <summary>
    /// Sets PlayerMove._movSpeed to the base speed times the multiplier, not the current speed
    /// times it, so repeated calls do not compound: with a base of 8, '/speed 1.5' gives 12 and a
    /// later '/speed 1' returns to 8. The multiplier, not the resulting speed, is what
    /// AdminSettings receives.
    /// </summary>
    private static bool SetPlayerSpeed(Component playerComponent, float speedMultiplier)
    {
        try
        {
            // Get PlayerMove component
            object playerMove = GetPlayerMoveComponent(playerComponent);
            if (playerMove == null)
            {
                DeathCommands.Log.LogError("PlayerMove component not found!");
                return false;
            }

            Type playerMoveType = playerMove.GetType();

            // Get base move speed from GameManager
            float baseMoveSpeed = GetBaseMoveSpeed();

            // Modify _movSpeed in PlayerMove
            FieldInfo movSpeedField = playerMoveType.GetField("_movSpeed",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (movSpeedField != null)
            {
                float newSpeed = baseMoveSpeed * speedMultiplier;
                movSpeedField.SetValue(playerMove, newSpeed);
                DeathCommands.Log.LogInfo($"Set _movSpeed: {baseMoveSpeed} * {speedMultiplier} = {newSpeed}");
                AdminSettings.RecordSpeed(speedMultiplier);
                return true;
            }
            
            DeathCommands.Log.LogError("_movSpeed field not found in PlayerMove!");
            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetPlayerSpeed: {e}");
            return false;
        }
    }

    /// <summary>
    /// Follows the static GameManager._current to _statLogics to _baseMoveSpeed by reflection.
    /// Missing fields or a null GameManager fall through silently to the fallback of 8; a null
    /// _statLogics value or a base value that is not a float throws, is logged, and also ends at 8.
    /// </summary>
    private static float GetBaseMoveSpeed()
    {
        try
        {
            // Try to get from GameManager._current._statLogics._baseMoveSpeed
            Type gameManagerType = typeof(GameManager);
            FieldInfo currentField = gameManagerType.GetField("_current",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

            if (currentField != null)
            {
                object gameManager = currentField.GetValue(null);
                if (gameManager != null)
                {
                    FieldInfo statLogicsField = gameManagerType.GetField("_statLogics",
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    if (statLogicsField != null)
                    {
                        object statLogics = statLogicsField.GetValue(gameManager);
                        FieldInfo baseMoveSpeedField = statLogics.GetType().GetField("_baseMoveSpeed",
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                        if (baseMoveSpeedField != null)
                        {
                            return (float)baseMoveSpeedField.GetValue(statLogics);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error getting base move speed: {e}");
        }

        return 8f;
    }

    /// <summary>
    /// Finds the PlayerMove component on the player's GameObject, matched by runtime type name
    /// only. The first attempt asks GetComponent for typeof(Component), which returns a single
    /// component of any kind and is accepted only if it is named PlayerMove; otherwise every
    /// component is scanned and the first named 'PlayerMove' wins. Null means no match, or an
    /// exception that was logged.
    /// </summary>
    private static object GetPlayerMoveComponent(Component playerComponent)
    {
        try
        {
            // Method 1: Try to get from GameObject
            PropertyInfo transformProperty = playerComponent.GetType().GetProperty("transform",
                BindingFlags.Public | BindingFlags.Instance);
            
            if (transformProperty != null)
            {
                object transform = transformProperty.GetValue(playerComponent);
                if (transform != null)
                {
                    PropertyInfo gameObjectProp = transform.GetType().GetProperty("gameObject",
                        BindingFlags.Public | BindingFlags.Instance);
                    
                    if (gameObjectProp != null)
                    {
                        object gameObject = gameObjectProp.GetValue(transform);
                        if (gameObject != null)
                        {
                            // Try GetComponent with type parameter
                            MethodInfo getComponentMethod = gameObject.GetType().GetMethod("GetComponent", new[] { typeof(Type) });
                            if (getComponentMethod != null)
                            {
                                object playerMove = getComponentMethod.Invoke(gameObject, new object[] { typeof(Component) });
                                if (playerMove != null && playerMove.GetType().Name == "PlayerMove")
                                {
                                    return playerMove;
                                }
                            }
                            
                            // Alternative: Get all components and find PlayerMove
                            MethodInfo getComponentsMethod = gameObject.GetType().GetMethod("GetComponents", new[] { typeof(Type) });
                            if (getComponentsMethod != null)
                            {
                                Component[] components = (Component[])getComponentsMethod.Invoke(gameObject, new object[] { typeof(Component) });
                                foreach (var comp in components)
                                {
                                    if (comp.GetType().Name == "PlayerMove")
                                    {
                                        return comp;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in GetPlayerMoveComponent: {e}");
        }

        return null;
    }

    /// <summary>
    /// Chat path for '/givepoints': the amount must parse and be above zero, so '/givepoints 0' and
    /// '/givepoints -5' get the same 'positive number' reply. AddAttributePoints adds the amount to
    /// the current total rather than assigning it.
    /// </summary>
    private static void ProcessGivePointsCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /givepoints <amount></color>");
                return;
            }

            int pointsToAdd;
            if (!int.TryParse(parts[1], out pointsToAdd) || pointsToAdd <= 0)
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid positive number!</color>");
                return;
            }

            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                DeathCommands.Log.LogError("Player component not found!");
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = AddAttributePoints(playerComponent, pointsToAdd);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Successfully added {pointsToAdd} attribute points!</color>");
                DeathCommands.Log.LogInfo($"Added {pointsToAdd} attribute points to player");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to add attribute points!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessGivePointsCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing command!</color>");
        }
    }

    /// <summary>
    /// '/setpoints' assigns the value outright; zero is allowed here, unlike '/givepoints', so
    /// '/setpoints 0' empties the pool.
    /// </summary>
    private static void ProcessSetPointsCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /setpoints <amount></color>");
                return;
            }

            int pointsToSet;
            if (!int.TryParse(parts[1], out pointsToSet) || pointsToSet < 0)
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid number (0 or higher)!</color>");
                return;
            }

            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetAttributePoints(playerComponent, pointsToSet);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Successfully set attribute points to {pointsToSet}!</color>");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set attribute points!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessSetPointsCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing command!</color>");
        }
    }

    /// <summary>
    /// '/setexp' accepts 0 or more. SetExperience writes only _currentExp; level and points are not
    /// touched by this command.
    /// </summary>
    private static void ProcessSetExpCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /setexp <amount></color>");
                return;
            }

            int expToSet;
            if (!int.TryParse(parts[1], out expToSet) || expToSet < 0)
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid number (0 or higher)!</color>");
                return;
            }

            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetExperience(playerComponent, expToSet);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Successfully set experience to {expToSet}!</color>");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set experience!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessSetExpCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing command!</color>");
        }
    }

    /// <summary>
    /// '/setlevel' requires 1 or more; SetLevel writes _currentLevel alone, so experience,
    /// attribute points and skill points stay as they were.
    /// </summary>
    private static void ProcessSetLevelCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /setlevel <level></color>");
                return;
            }

            int levelToSet;
            if (!int.TryParse(parts[1], out levelToSet) || levelToSet < 1)
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid level (1 or higher)!</color>");
                return;
            }

            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetLevel(playerComponent, levelToSet);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Successfully set level to {levelToSet}!</color>");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set level!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessSetLevelCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing command!</color>");
        }
    }

    /// <summary>
    /// '/setskillpoints' accepts 0 or more and writes _currentSkillPoints through SetSkillPoints,
    /// with no upper bound.
    /// </summary>
    private static void ProcessSetSkillPointsCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /setskillpoints <amount></color>");
                return;
            }

            int skillPointsToSet;
            if (!int.TryParse(parts[1], out skillPointsToSet) || skillPointsToSet < 0)
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid number (0 or higher)!</color>");
                return;
            }

            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetSkillPoints(playerComponent, skillPointsToSet);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Successfully set skill points to {skillPointsToSet}!</color>");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set skill points!</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessSetSkillPointsCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing command!</color>");
        }
    }

    /// <summary>
    /// '/setmoney' accepts 0 or more. SetMoney searches several candidate field names, so the
    /// failure reply points at '/debugstats', which lists the int and float fields of the objects
    /// in _pStats and _pInventory where a money field could be spotted.
    /// </summary>
    private static void ProcessSetMoneyCommand(ChatBehaviour chatInstance, string message)
    {
        try
        {
            string[] parts = message.Split(' ');
            if (parts.Length < 2)
            {
                SendChatMessage(chatInstance, "<color=red>Usage: /setmoney <amount></color>");
                return;
            }

            int moneyToSet;
            if (!int.TryParse(parts[1], out moneyToSet) || moneyToSet < 0)
            {
                SendChatMessage(chatInstance, "<color=red>Please enter a valid number (0 or higher)!</color>");
                return;
            }

            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Error: Player not found!</color>");
                return;
            }

            bool success = SetMoney(playerComponent, moneyToSet);
            if (success)
            {
                SendChatMessage(chatInstance, $"<color=green>Successfully set money to {moneyToSet}!</color>");
            }
            else
            {
                SendChatMessage(chatInstance, "<color=red>Failed to set money! Try /debugstats to find correct field name.</color>");
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ProcessSetMoneyCommand: {e}");
            SendChatMessage(chatInstance, "<color=red>Error processing command!</color>");
        }
    }

    /// <summary>
    /// Dumps diagnostic values to chat, one message per field: every int and float instance field
    /// of the object in _pStats, then of the one in _pInventory when that field exists, then speed
    /// and jump values of PlayerMove. Single fields whose read throws are skipped silently; a null
    /// _pStats or _pInventory value throws into the outer catch, which replies 'Debug error!' after
    /// whatever sections were already sent.
    /// </summary>
    private static void DebugPlayerStats(ChatBehaviour chatInstance)
    {
        try
        {
            Component playerComponent = GetPlayerComponent(chatInstance);
            if (playerComponent == null)
            {
                SendChatMessage(chatInstance, "<color=red>Player not found!</color>");
                return;
            }

            // Debug PlayerStats
            Type playerType = playerComponent.GetType();
            FieldInfo statsField = playerType.GetField("_pStats", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (statsField == null)
            {
                SendChatMessage(chatInstance, "<color=red>PlayerStats not found!</color>");
                return;
            }

            object playerStats = statsField.GetValue(playerComponent);
            // GetFields with Instance and both visibilities returns fields declared on the runtime
            // type plus non-private inherited ones; private fields declared on base classes are
            // not listed.
            FieldInfo[] allFields = playerStats.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            SendChatMessage(chatInstance, "<color=yellow>=== PlayerStats Fields ===</color>");
            foreach (var field in allFields)
            {
                if (field.FieldType == typeof(int) || field.FieldType == typeof(float))
                {
                    try
                    {
                        object value = field.GetValue(playerStats);
                        SendChatMessage(chatInstance, $"<color=white>{field.Name}: {value}</color>");
                    }
                    catch {}
                }
            }

            // Debug Inventory
            FieldInfo inventoryField = playerType.GetField("_pInventory",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (inventoryField != null)
            {
                object playerInventory = inventoryField.GetValue(playerComponent);
                FieldInfo[] invFields = playerInventory.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                
                SendChatMessage(chatInstance, "<color=yellow>=== PlayerInventory Fields ===</color>");
                foreach (var field in invFields)
                {
                    if (field.FieldType == typeof(int) || field.FieldType == typeof(float))
                    {
                        try
                        {
                            object value = field.GetValue(playerInventory);
                            SendChatMessage(chatInstance, $"<color=white>{field.Name}: {value}</color>");
                        }
                        catch {}
                    }
                }
            }

            // Debug PlayerMove
            object playerMove = GetPlayerMoveComponent(playerComponent);
            if (playerMove != null)
            {
                Type playerMoveType = playerMove.GetType();
                SendChatMessage(chatInstance, "<color=yellow>=== PlayerMove Stats ===</color>");
                
                FieldInfo movSpeedField = playerMoveType.GetField("_movSpeed",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (movSpeedField != null)
                {
                    // The multiplier line divides the live speed by the base speed, the inverse of
                    // SetPlayerSpeed: a speed of 12 over a base of 8 reads 1.5x. The casts expect
                    // a float speed and int jump counts; another type throws into the outer catch.
                    float movSpeed = (float)movSpeedField.GetValue(playerMove);
                    SendChatMessage(chatInstance, $"<color=white>_movSpeed: {movSpeed}</color>");
                    
                    // Show base move speed for reference
                    float baseSpeed = GetBaseMoveSpeed();
                    SendChatMessage(chatInstance, $"<color=white>Base Move Speed: {baseSpeed}</color>");
                    SendChatMessage(chatInstance, $"<color=white>Current Multiplier: {movSpeed / baseSpeed}x</color>");
                }
                
                FieldInfo maxJumpsField = playerMoveType.GetField("_maxJumps",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (maxJumpsField != null)
                {
                    int maxJumps = (int)maxJumpsField.GetValue(playerMove);
                    SendChatMessage(chatInstance, $"<color=white>_maxJumps: {maxJumps}</color>");
                }
                
                FieldInfo currentJumpsField = playerMoveType.GetField("_currentJumps",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (currentJumpsField != null)
                {
                    int currentJumps = (int)currentJumpsField.GetValue(playerMove);
                    SendChatMessage(chatInstance, $"<color=white>_currentJumps: {currentJumps}</color>");
                }
            }

            DeathCommands.Log.LogInfo("Debug stats completed");
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Debug error: {e}");
            SendChatMessage(chatInstance, "<color=red>Debug error!</color>");
        }
    }

    /// <summary>
    /// Reads _currentAttributePoints from the object in _pStats and writes back the sum; the new
    /// total, not the added amount, goes to AdminSettings. Example: 7 stored plus 5 writes 12 and
    /// records 12.
    /// </summary>
    private static bool AddAttributePoints(Component playerComponent, int points)
    {
        try
        {
            FieldInfo pStatsField = playerComponent.GetType().GetField("_pStats", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (pStatsField == null)
            {
                DeathCommands.Log.LogError("_pStats field not found!");
                return false;
            }

            object playerStats = pStatsField.GetValue(playerComponent);
            FieldInfo attributePointsField = playerStats.GetType().GetField("_currentAttributePoints", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (attributePointsField == null)
            {
                DeathCommands.Log.LogError("_currentAttributePoints field not found!");
                return false;
            }

            int currentPoints = (int)attributePointsField.GetValue(playerStats);
            // Adds onto the stored value. A total past int.MaxValue throws instead of wrapping to a
            // negative number, and the catch below reports the failure with nothing written.
            attributePointsField.SetValue(playerStats, checked(currentPoints + points));
            DeathCommands.Log.LogInfo($"Updated _currentAttributePoints: {currentPoints} -> {currentPoints + points}");
            AdminSettings.RecordAttributePoints(currentPoints + points);
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in AddAttributePoints: {e}");
            return false;
        }
    }

    /// <summary>
    /// Assigns the points outright with no range check of its own; both callers reject negatives
    /// first. A missing _pStats or points field returns false without a log line, unlike
    /// AddAttributePoints.
    /// </summary>
    private static bool SetAttributePoints(Component playerComponent, int points)
    {
        try
        {
            FieldInfo pStatsField = playerComponent.GetType().GetField("_pStats", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (pStatsField == null)
                return false;

            object playerStats = pStatsField.GetValue(playerComponent);
            FieldInfo attributePointsField = playerStats.GetType().GetField("_currentAttributePoints", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (attributePointsField != null)
            {
                int oldPoints = (int)attributePointsField.GetValue(playerStats);
                attributePointsField.SetValue(playerStats, points);
                DeathCommands.Log.LogInfo($"Set _currentAttributePoints: {oldPoints} -> {points}");
                AdminSettings.RecordAttributePoints(points);
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetAttributePoints: {e}");
            return false;
        }
    }

    /// <summary>
    /// Same shape as SetAttributePoints for _currentExp: the old value is read only for the log,
    /// the new value is written, then recorded. Both callers reject negatives; nothing else is
    /// validated here.
    /// </summary>
    private static bool SetExperience(Component playerComponent, int exp)
    {
        try
        {
            FieldInfo pStatsField = playerComponent.GetType().GetField("_pStats", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (pStatsField == null)
                return false;

            object playerStats = pStatsField.GetValue(playerComponent);
            FieldInfo expField = playerStats.GetType().GetField("_currentExp", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (expField != null)
            {
                int oldExp = (int)expField.GetValue(playerStats);
                expField.SetValue(playerStats, exp);
                DeathCommands.Log.LogInfo($"Set _currentExp: {oldExp} -> {exp}");
                AdminSettings.RecordExperience(exp);
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetExperience: {e}");
            return false;
        }
    }

    /// <summary>
    /// Writes _currentLevel with no upper bound; both callers require at least 1 before reaching
    /// it.
    /// </summary>
    private static bool SetLevel(Component playerComponent, int level)
    {
        try
        {
            FieldInfo pStatsField = playerComponent.GetType().GetField("_pStats", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (pStatsField == null)
                return false;

            object playerStats = pStatsField.GetValue(playerComponent);
            FieldInfo levelField = playerStats.GetType().GetField("_currentLevel", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (levelField != null)
            {
                int oldLevel = (int)levelField.GetValue(playerStats);
                levelField.SetValue(playerStats, level);
                DeathCommands.Log.LogInfo($"Set _currentLevel: {oldLevel} -> {level}");
                AdminSettings.RecordLevel(level);
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetLevel: {e}");
            return false;
        }
    }

    /// <summary>
    /// Writes _currentSkillPoints; both callers reject negatives before reaching it, and the value
    /// is recorded only after the write.
    /// </summary>
    private static bool SetSkillPoints(Component playerComponent, int points)
    {
        try
        {
            FieldInfo pStatsField = playerComponent.GetType().GetField("_pStats", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (pStatsField == null)
                return false;

            object playerStats = pStatsField.GetValue(playerComponent);
            FieldInfo skillPointsField = playerStats.GetType().GetField("_currentSkillPoints", 
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            if (skillPointsField != null)
            {
                int oldPoints = (int)skillPointsField.GetValue(playerStats);
                skillPointsField.SetValue(playerStats, points);
                DeathCommands.Log.LogInfo($"Set _currentSkillPoints: {oldPoints} -> {points}");
                AdminSettings.RecordSkillPoints(points);
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetSkillPoints: {e}");
            return false;
        }
    }

    /// <summary>
    /// Looks for a money field in two places by trying name lists in order and taking the first
    /// field that exists and is int or float: first the object in _pInventory with nine names, then
    /// the object in _pStats with five. At most one field is written per call; if neither list
    /// matches, the method returns false.
    /// </summary>
    private static bool SetMoney(Component playerComponent, int money)
    {
        try
        {
            // Try inventory first
            Type playerType = playerComponent.GetType();
            FieldInfo inventoryField = playerType.GetField("_pInventory",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (inventoryField != null)
            {
                object inventory = inventoryField.GetValue(playerComponent);
                Type invType = inventory.GetType();
                // Order in this list matters: if the inventory had both '_currency' and '_gold',
                // only '_currency' would be set and the search would stop there.
                string[] moneyFieldNames = { "_heldCurrency", "_currency", "currency", "_money", "money", "_coins", "coins", "_gold", "gold" };
                
                foreach (string fieldName in moneyFieldNames)
                {
                    FieldInfo moneyField = invType.GetField(fieldName,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    if (moneyField != null && (moneyField.FieldType == typeof(int) || moneyField.FieldType == typeof(float)))
                    {
                        // Convert.ToInt32 reads both int and float fields and is used only for the
                        // log line; the value written is the int argument in every case.
                        int oldMoney = Convert.ToInt32(moneyField.GetValue(inventory));
                        moneyField.SetValue(inventory, money);
                        DeathCommands.Log.LogInfo($"Set {fieldName}: {oldMoney} -> {money}");
                        AdminSettings.RecordMoney(money);
                        return true;
                    }
                }
            }

            // Try PlayerStats
            FieldInfo pStatsField = playerType.GetField("_pStats",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (pStatsField != null)
            {
                object playerStats = pStatsField.GetValue(playerComponent);
                Type statsType = playerStats.GetType();
                string[] moneyFieldNames = { "_heldCurrency", "_currency", "currency", "_money", "money" };
                
                foreach (string fieldName in moneyFieldNames)
                {
                    FieldInfo moneyField = statsType.GetField(fieldName,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    if (moneyField != null && (moneyField.FieldType == typeof(int) || moneyField.FieldType == typeof(float)))
                    {
                        int oldMoney = Convert.ToInt32(moneyField.GetValue(playerStats));
                        moneyField.SetValue(playerStats, money);
                        DeathCommands.Log.LogInfo($"Set {fieldName}: {oldMoney} -> {money}");
                        AdminSettings.RecordMoney(money);
                        return true;
                    }
                }
            }

            return false;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in SetMoney: {e}");
            return false;
        }
    }

    /// <summary>
    /// Walks chat object, transform, gameObject, then returns the first component whose runtime
    /// type name is exactly 'Player', so a subclass with another name would not match. All lookups
    /// go through reflection, and any failure ends in null, which the chat handlers answer with a
    /// player-not-found reply.
    /// </summary>
    private static Component GetPlayerComponent(ChatBehaviour chatInstance)
    {
        try
        {
            PropertyInfo transformProperty = chatInstance.GetType().GetProperty("transform", 
                BindingFlags.Public | BindingFlags.Instance);
            
            if (transformProperty != null)
            {
                object transform = transformProperty.GetValue(chatInstance);
                if (transform != null)
                {
                    PropertyInfo gameObjectProp = transform.GetType().GetProperty("gameObject", 
                        BindingFlags.Public | BindingFlags.Instance);
                    
                    if (gameObjectProp != null)
                    {
                        object gameObject = gameObjectProp.GetValue(transform);
                        if (gameObject != null)
                        {
                            MethodInfo getComponentsMethod = gameObject.GetType().GetMethod("GetComponents", new[] { typeof(Type) });
                            
                            if (getComponentsMethod != null)
                            {
                                Component[] components = (Component[])getComponentsMethod.Invoke(gameObject, new object[] { typeof(Component) });
                                
                                foreach (var component in components)
                                {
                                    if (component.GetType().Name == "Player")
                                    {
                                        return component;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in GetPlayerComponent: {e}");
        }

        return null;
    }

    /// <summary>
    /// Chat path for the kill aliases; it always replies, coloring ForceKill's message by its
    /// result.
    /// </summary>
    private static void KillPlayer(ChatBehaviour chatInstance)
    {
        bool success = ForceKill(out string message);
        SendChatMessage(chatInstance, $"<color={(success ? "green" : "red")}>{message}</color>");
    }

    /// <summary>
    /// Kills Player._mainPlayer rather than whoever owns the chat object. It refuses when the
    /// player or its status entity is missing, or when the player is already dead by condition or
    /// by health at or below 0, so repeating the command replies 'You are already dead' instead of
    /// applying it again.
    /// </summary>
    internal static bool ForceKill(out string message)
    {
        Player localPlayer = Player._mainPlayer;
        if (localPlayer == null)
        {
            message = "Player not found";
            return false;
        }

        StatusEntity playerStatus = localPlayer._statusEntity;
        if (playerStatus == null)
        {
            message = "Status entity not found";
            return false;
        }

        if (localPlayer._currentPlayerCondition == PlayerCondition.DEAD || playerStatus._currentHealth <= 0)
        {
            message = "You are already dead";
            return false;
        }

        try
        {
            // Health, stamina and mana go through the Network_-prefixed properties rather than the
            // plain fields that HealPlayer writes, and the condition is set to DEAD only after all
            // three pools are at zero.
            playerStatus.Network_currentHealth = 0;
            playerStatus.Network_currentStamina = 0;
            playerStatus.Network_currentMana = 0;
            localPlayer.Network_currentPlayerCondition = PlayerCondition.DEAD;
            DeathCommands.Log.LogInfo("Player killed via admin command");
            message = "You have chosen death...";
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in ForceKill: {e}");
            message = "Failed to kill player";
            return false;
        }
    }

    /// <summary>
    /// Every reply in this class reaches the player through here: New_ChatMessage is looked up by
    /// reflection on each call and invoked with the text. When the method is absent the reply is
    /// dropped silently, and an exception is logged instead of thrown, so a chat failure never
    /// sends a command into its own error path.
    /// </summary>
    private static void SendChatMessage(ChatBehaviour chatInstance, string message)
    {
        try
        {
            MethodInfo chatMethod = typeof(ChatBehaviour).GetMethod("New_ChatMessage", 
                BindingFlags.Public | BindingFlags.Instance);
            
            if (chatMethod != null)
            {
                chatMethod.Invoke(chatInstance, new object[] { message });
            }
        }
        catch (Exception chatError)
        {
            DeathCommands.Log.LogError($"Failed to send chat message: {chatError}");
        }
    }

    /// <summary>
    /// Both are read-through properties with no caching: BaseMoveSpeed repeats the whole reflection
    /// walk of GetBaseMoveSpeed on every access.
    /// </summary>
    internal static Player LocalPlayer => Player._mainPlayer;
    internal static float BaseMoveSpeed => GetBaseMoveSpeed();

    /// <summary>
    /// Reads PlayerMove.dashCoolDown by reflection for the main player. A missing player, movement
    /// component or field, or a value that is not a float, each give the fallback 0.65 rather than
    /// an error.
    /// </summary>
    internal static float GetDashCooldown()
    {
        Player player = Player._mainPlayer;
        if (player == null || player._pMove == null) return 0.65f;
        FieldInfo field = typeof(PlayerMove).GetField("dashCoolDown", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (field == null) return 0.65f;
        object value = field.GetValue(player._pMove);
        return value is float f ? f : 0.65f;
    }

    /// <summary>
    /// Clamps the request to 0..5 seconds before writing, so 7 becomes 5 and -1 becomes 0; the
    /// clamped value is what AdminSettings receives, and the message shows it with two decimals,
    /// for example 'Dash cooldown: 5.00s'.
    /// </summary>
    internal static bool TrySetDashCooldown(float seconds, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }
        if (player._pMove == null)
        {
            message = "Player move component not found";
            return false;
        }

        seconds = Mathf.Clamp(seconds, 0f, 5f);
        try
        {
            FieldInfo field = typeof(PlayerMove).GetField("dashCoolDown", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
            {
                message = "Dash cooldown field not found";
                return false;
            }

            field.SetValue(player._pMove, seconds);
            AdminSettings.RecordDashCooldown(seconds);
            message = $"Dash cooldown: {seconds:0.00}s";
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in TrySetDashCooldown: {e}");
            message = "Failed to set dash cooldown";
            return false;
        }
    }

    /// <summary>
    /// Prefers the main player's own ChatBehaviour and falls back to ChatBehaviour._current when
    /// there is no player or it has none; the result is null only when both are missing.
    /// </summary>
    internal static ChatBehaviour LocalChat
    {
        get
        {
            Player player = Player._mainPlayer;
            return player != null && player._chatBehaviour != null
                ? player._chatBehaviour
                : ChatBehaviour._current;
        }
    }

    /// <summary>
    /// Only calls Cmd_Respawn; true means the call returned without an exception, not that a
    /// respawn took place, which is why the message says 'requested'.
    /// </summary>
    internal static bool TryRespawn(out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        try
        {
            player.Cmd_Respawn();
            message = "Respawn requested";
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in TryRespawn: {e}");
            message = "Respawn failed";
            return false;
        }
    }

    /// <summary>
    /// Same pattern as TryRespawn with Cmd_ReturnToRecalledInstance; success only reports that the
    /// call did not throw.
    /// </summary>
    internal static bool TryReturnToRecall(out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        try
        {
            player.Cmd_ReturnToRecalledInstance();
            message = "Return to recall requested";
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in TryReturnToRecall: {e}");
            message = "Return to recall failed";
            return false;
        }
    }

    /// <summary>
    /// Same pattern with Cmd_TeleportToPartyLeader; nothing here checks whether the player is in a
    /// party.
    /// </summary>
    internal static bool TryTeleportToLeader(out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        try
        {
            player.Cmd_TeleportToPartyLeader();
            message = "Teleport to party leader requested";
            return true;
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in TryTeleportToLeader: {e}");
            message = "Teleport to leader failed";
            return false;
        }
    }

    /// <summary>
    /// Host-only. Resources.FindObjectsOfTypeAll also returns inactive objects and assets, so only
    /// Players whose GameObject is active in the hierarchy and that have a status entity are
    /// refilled with Replenish_All. Zero refilled gives false with 'No players found'; an exception
    /// midway gives false even if some players were already healed.
    /// </summary>
    internal static bool TryHealAll(out string message)
    {
        if (!AdminMenu.IsHost)
        {
            message = "Only the host can heal all players";
            return false;
        }

        int healed = 0;
        try
        {
            foreach (Player player in Resources.FindObjectsOfTypeAll<Player>())
            {
                if (player == null || player._statusEntity == null || player.gameObject == null || !player.gameObject.activeInHierarchy)
                    continue;

                player._statusEntity.Replenish_All();
                healed++;
            }
        }
        catch (Exception e)
        {
            DeathCommands.Log.LogError($"Error in TryHealAll: {e}");
            message = "Heal all failed";
            return false;
        }

        message = healed > 0 ? $"Healed {healed} player(s)" : "No players found";
        return healed > 0;
    }

    internal static bool TryClearBans(out string message)
    {
        if (!AdminMenu.IsHost)
        {
            message = "Only the host can clear the ban list";
            return false;
        }

        // The ban list lives on AtlyssNetworkManager._current; with no manager or no list nothing
        // is cleared, the command bans included.
        AtlyssNetworkManager networkManager = AtlyssNetworkManager._current;
        if (networkManager == null || networkManager._bannedClientList == null)
        {
            message = "Ban list unavailable";
            return false;
        }

        // Both counts are taken before anything is cleared. Command bans are mirrored into the
        // network list, so only those missing from it are added: 3 entries in the network list
        // plus 2 command bans, one of them among the 3, give "Cleared 4 ban(s)". The method
        // returns true even when there was nothing to clear.
        int cleared = networkManager._bannedClientList.Count;
        int commandBansCleared = AdminBans.GetEntries().FindAll(ban =>
            !networkManager._bannedClientList.Exists(entry => entry != null && entry._steamID == ban.SteamId)).Count;
        // Clearing touches three stores in turn: the network ban list, the raw banned-player text
        // in AdminSettings (overwritten with an empty string), and the host settings saved through
        // ProfileDataManager when one exists.
        networkManager._bannedClientList.Clear();
        AdminSettings.SaveBannedPlayersRaw(string.Empty);
        ProfileDataManager profileData = ProfileDataManager._current;
        if (profileData != null)
        {
            profileData.Save_HostSettingsData();
        }
        cleared += commandBansCleared;
        message = cleared > 0 ? $"Cleared {cleared} ban(s)" : "Ban list is already empty";
        return true;
    }

    /// <summary>
    /// Host-only lookup by display name: trims the input, then scans active Players and bans the
    /// first whose _nickname equals it ignoring case. With two players sharing a name, which one is
    /// taken depends on the order FindObjectsOfTypeAll returns them. The ban itself and its message
    /// come from AdminMenu.TryBanPlayer.
    /// </summary>
    internal static bool TryBanByName(string nickname, out string message)
    {
        if (!AdminMenu.IsHost)
        {
            message = "Only the host can ban players";
            return false;
        }

        string name = (nickname ?? string.Empty).Trim();
        if (name.Length == 0)
        {
            message = "Player name is empty";
            return false;
        }

        foreach (Player player in Resources.FindObjectsOfTypeAll<Player>())
        {
            if (player == null || player.gameObject == null || !player.gameObject.activeInHierarchy)
                continue;

            if (string.Equals(player._nickname, name, StringComparison.OrdinalIgnoreCase))
            {
                return AdminMenu.TryBanPlayer(player, out message);
            }
        }

        message = "Player not found";
        return false;
    }

    /// <summary>
    /// Checks host status, then leaves both the match against existing bans and the reply text to
    /// AdminBans.Remove.
    /// </summary>
    internal static bool TryUnban(string steamId, out string message)
    {
        if (!AdminMenu.IsHost)
        {
            message = "Only the host can unban players";
            return false;
        }

        return AdminBans.Remove(steamId, out message);
    }

    /// <summary>
    /// The message reads GodMode after toggling, so it names the state now in effect.
    /// </summary>
    internal static bool TryToggleGodMode(out string message)
    {
        if (!AdminMenu.IsHost)
        {
            message = "Only the host can use god mode";
            return false;
        }

        AdminCheats.ToggleGodMode();
        message = AdminCheats.GodMode ? "God mode enabled" : "God mode disabled";
        return true;
    }

    /// <summary>
    /// Sends the position line straight to LocalChat and returns a separate short status, so
    /// through '/pos' the chat shows two lines: the position, then 'Position sent to chat' in
    /// green. Coordinates use one decimal, so 12.34 prints as '12.3', and an empty map name prints
    /// 'Unknown'.
    /// </summary>
    internal static bool TryPrintPosition(out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        ChatBehaviour chat = LocalChat;
        if (chat == null)
        {
            message = "Chat unavailable";
            return false;
        }

        Vector3 pos = player.transform.position;
        string map = string.IsNullOrEmpty(player._mapName) ? "Unknown" : player._mapName;
        string zone = player._playerZoneType.ToString();
        string line = $"<color=yellow>Position:</color> X {pos.x:0.0} Y {pos.y:0.0} Z {pos.z:0.0} | Map: {map} | Zone: {zone}";
        SendChatMessage(chat, line);
        message = "Position sent to chat";
        return true;
    }

    /// <summary>
    /// Sets current health for the main player through Network_currentHealth. Values below 1 are
    /// refused; values above the maximum from _pStats._statStruct are capped, so 500 with a maximum
    /// of 150 writes 150 and replies 'Health set to 150 / 150'. Without stats, or with a maximum of
    /// 0, no cap applies and the reply omits the maximum.
    /// </summary>
    internal static bool TrySetHealth(int health, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        StatusEntity status = player._statusEntity;
        if (status == null)
        {
            message = "Status entity not found";
            return false;
        }

        if (health < 1)
        {
            message = "Health must be at least 1";
            return false;
        }

        PlayerStats stats = player._pStats;
        int maxHealth = stats != null ? stats._statStruct._maxHealth : 0;
        if (maxHealth > 0 && health > maxHealth)
        {
            health = maxHealth;
        }

        status.Network_currentHealth = health;
        message = maxHealth > 0 ? $"Health set to {health} / {maxHealth}" : $"Health set to {health}";
        return true;
    }

    /// <summary>
    /// Uses the main player directly rather than the chat object's GameObject, and reuses
    /// HealPlayer, so the same best-effort rules for fallback names and optional stamina apply.
    /// </summary>
    internal static bool TryHeal(out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (HealPlayer(player))
        {
            message = "Health, mana and stamina restored";
            return true;
        }

        message = "Failed to restore stats";
        return false;
    }

    /// <summary>
    /// Alias of ForceKill with the Try* shape, so kill can be used wherever the other Try* actions
    /// are.
    /// </summary>
    internal static bool TryKill(out string message)
    {
        return ForceKill(out message);
    }

    /// <summary>
    /// The Try* setters below share one pattern: main player, a range check matching the chat
    /// command, then the reflection setter, turning its bool into a short message. Here zero and
    /// negatives are refused, as in '/givepoints'.
    /// </summary>
    internal static bool TryAddAttributePoints(int points, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (points <= 0)
        {
            message = "Enter a positive number";
            return false;
        }

        if (AddAttributePoints(player, points))
        {
            message = $"Added {points} attribute points";
            return true;
        }

        message = "Failed to add attribute points";
        return false;
    }

    /// <summary>
    /// Zero allowed, negatives refused; a success message reads like 'Attribute points: 20'.
    /// </summary>
    internal static bool TrySetAttributePoints(int points, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (points < 0)
        {
            message = "Value cannot be negative";
            return false;
        }

        if (SetAttributePoints(player, points))
        {
            message = $"Attribute points: {points}";
            return true;
        }

        message = "Failed to set attribute points";
        return false;
    }

    internal static bool TrySetExperience(int exp, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (exp < 0)
        {
            message = "Value cannot be negative";
            return false;
        }

        if (SetExperience(player, exp))
        {
            message = $"Experience: {exp}";
            return true;
        }

        message = "Failed to set experience";
        return false;
    }

    /// <summary>
    /// Levels below 1 are refused, matching '/setlevel'; there is no upper bound.
    /// </summary>
    internal static bool TrySetLevel(int level, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (level < 1)
        {
            message = "Level must be at least 1";
            return false;
        }

        if (SetLevel(player, level))
        {
            message = $"Level: {level}";
            return true;
        }

        message = "Failed to set level";
        return false;
    }

    internal static bool TrySetSkillPoints(int points, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (points < 0)
        {
            message = "Value cannot be negative";
            return false;
        }

        if (SetSkillPoints(player, points))
        {
            message = $"Skill points: {points}";
            return true;
        }

        message = "Failed to set skill points";
        return false;
    }

    /// <summary>
    /// Negatives refused; which field receives the money is decided by SetMoney's ordered name
    /// search.
    /// </summary>
    internal static bool TrySetMoney(int money, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        if (money < 0)
        {
            message = "Value cannot be negative";
            return false;
        }

        if (SetMoney(player, money))
        {
            message = $"Money: {money}";
            return true;
        }

        message = "Failed to set money";
        return false;
    }

    /// <summary>
    /// Clamps to 0.1..5 like '/speed' but takes an already parsed float, so no culture-dependent
    /// parsing happens here; the message shows one decimal, for example 'Speed: x1.5'.
    /// </summary>
    internal static bool TrySetSpeed(float multiplier, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        multiplier = Mathf.Clamp(multiplier, 0.1f, 5f);
        if (SetPlayerSpeed(player, multiplier))
        {
            message = $"Speed: x{multiplier:0.0}";
            return true;
        }

        message = "Failed to set speed";
        return false;
    }

    /// <summary>
    /// Clamps to 1..10 like '/maxjumps' instead of refusing out-of-range values, so 0 sets 1 and 20
    /// sets 10.
    /// </summary>
    internal static bool TrySetMaxJumps(int maxJumps, out string message)
    {
        Player player = Player._mainPlayer;
        if (player == null)
        {
            message = "Player not found";
            return false;
        }

        maxJumps = Mathf.Clamp(maxJumps, 1, 10);
        if (SetMaxJumps(player, maxJumps))
        {
            message = $"Max jumps: {maxJumps}";
            return true;
        }

        message = "Failed to set max jumps";
        return false;
    }

    /// <summary>
    /// Writes the help list into LocalChat and reports only that it was sent; it fails only when no
    /// chat object is available.
    /// </summary>
    internal static bool TrySendHelp(out string message)
    {
        ChatBehaviour chat = LocalChat;
        if (chat == null)
        {
            message = "Chat unavailable";
            return false;
        }

        ShowHelp(chat);
        message = "Help sent to chat";
        return true;
    }

    /// <summary>
    /// DebugPlayerStats reports its own errors in chat, so this returns true whenever a chat object
    /// exists, even if the dump itself failed.
    /// </summary>
    internal static bool TrySendDebugStats(out string message)
    {
        ChatBehaviour chat = LocalChat;
        if (chat == null)
        {
            message = "Chat unavailable";
            return false;
        }

        DebugPlayerStats(chat);
        message = "Stats sent to chat";
        return true;
    }
}
