/*
 * Keeps a host-side ban list of SteamID64s with nicknames, stored as one delimited string through
 * AdminSettings and parsed again on every read, so no ban data is cached in memory. Add and Remove
 * rewrite that string, then copy the change into the network manager's banned-client list and save
 * host settings. Update runs at most twice per real-time second while hosting and disconnects any
 * active non-host player whose SteamID is listed.
 */
using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

internal static class AdminBans
{
    /// <summary>
    /// Real-time deadline for the next sweep in Update; it starts at zero, so the first sweep on
    /// the host runs at once.
    /// </summary>
    private static float _nextCheckTime;

    internal sealed class BanEntry
    {
        public string SteamId;
        public string Nickname;
    }

    /// <summary>
    /// Each call parses the stored string again and returns new objects, so edits to them persist
    /// only when passed back through Serialize and SaveBannedPlayersRaw.
    /// </summary>
    internal static List<BanEntry> GetEntries()
    {
        return Parse(AdminSettings.GetBannedPlayersRaw());
    }

    internal static bool Add(string steamId, string nickname, out string message)
    {
        // Null input becomes empty and fails validation, so the caller gets a message instead of
        // an exception.
        string cleanSteamId = (steamId ?? string.Empty).Trim();
        if (!IsValidSteamId(cleanSteamId))
        {
            message = "Enter a valid numeric SteamID64";
            return false;
        }

        string cleanNickname = SanitizeNickname(nickname);
        List<BanEntry> entries = GetEntries();
        bool replaced = false;

        // A listed id keeps its position and only gets the new nickname; Parse allows at most one
        // entry per id, so stopping at the first match is enough.
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].SteamId == cleanSteamId)
            {
                entries[i].Nickname = cleanNickname;
                replaced = true;
                break;
            }
        }

        if (!replaced)
        {
            entries.Add(new BanEntry { SteamId = cleanSteamId, Nickname = cleanNickname });
        }

        // Our own list is saved first; the game-side copy logs its own errors, so a failure there
        // still leaves the ban stored and this call returns true.
        AdminSettings.SaveBannedPlayersRaw(Serialize(entries));
        AddToGameBanList(cleanSteamId, cleanNickname);

        message = (replaced ? "Updated ban for " : "Banned ") + cleanNickname + " (" + cleanSteamId + ")";
        return true;
    }

    internal static bool Remove(string steamId, out string message)
    {
        string cleanSteamId = (steamId ?? string.Empty).Trim();
        List<BanEntry> entries = GetEntries();
        int index = -1;

        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].SteamId == cleanSteamId)
            {
                index = i;
                break;
            }
        }

        // Ids are not validated here, but Parse drops malformed ones, so such input finds no match
        // and ends up in this branch.
        if (index < 0)
        {
            message = "SteamID is not in the ban list";
            return false;
        }

        string nickname = entries[index].Nickname;
        entries.RemoveAt(index);
        AdminSettings.SaveBannedPlayersRaw(Serialize(entries));
        RemoveFromGameBanList(cleanSteamId);

        message = "Unbanned " + nickname + " (" + cleanSteamId + ")";
        return true;
    }

    internal static bool IsBanned(string steamId)
    {
        return Contains(GetEntries(), steamId);
    }

    internal static void Update()
    {
        if (!AdminMenu.IsHost)
        {
            return;
        }

        // realtimeSinceStartup keeps running when timeScale is zero; with the 0.5 s step a sweep
        // runs at most twice a second.
        if (Time.realtimeSinceStartup < _nextCheckTime)
        {
            return;
        }
        _nextCheckTime = Time.realtimeSinceStartup + 0.5f;

        List<BanEntry> entries = GetEntries();
        if (entries.Count == 0)
        {
            return;
        }

        Player mainPlayer = Player._mainPlayer;
        // FindObjectsOfTypeAll also returns inactive objects and assets, which is why the loop
        // skips players that are not active in the hierarchy.
        Player[] players = Resources.FindObjectsOfTypeAll<Player>();
        for (int i = 0; i < players.Length; i++)
        {
            Player player = players[i];
            if (player == null || player._isHostPlayer || player == mainPlayer)
            {
                continue;
            }
            if (player.gameObject == null || !player.gameObject.activeInHierarchy || string.IsNullOrEmpty(player._steamID))
            {
                continue;
            }
            if (!Contains(entries, player._steamID))
            {
                continue;
            }

            if (DeathCommands.Log != null)
            {
                DeathCommands.Log.LogInfo("Auto-kicking banned player " + player._nickname + " (" + player._steamID + ")");
            }

            // A player with a client connection is disconnected; one without a connection has its
            // object destroyed instead.
            NetworkConnectionToClient connection = player.connectionToClient;
            if (connection != null)
            {
                connection.Disconnect();
            }
            else
            {
                UnityEngine.Object.Destroy(player.gameObject);
            }
        }
    }

    private static List<BanEntry> Parse(string raw)
    {
        List<BanEntry> entries = new List<BanEntry>();
        if (string.IsNullOrEmpty(raw))
        {
            return entries;
        }

        HashSet<string> seenIds = new HashSet<string>();
        // Commas and semicolons both split tokens, though Serialize only writes semicolons.
        // Example: "1234567890:Bob;1234567890:Eve,42" yields one Bob entry, since the first
        // occurrence of an id wins and 42 is shorter than ten characters.
        string[] tokens = raw.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < tokens.Length; i++)
        {
            string token = tokens[i].Trim();
            if (token.Length == 0)
            {
                continue;
            }

            string id;
            string nickname;
            // Only the first colon splits, so everything after it becomes the nickname; a bare id
            // or an empty nickname gets "Unknown".
            int separator = token.IndexOf(':');
            if (separator >= 0)
            {
                id = token.Substring(0, separator).Trim();
                nickname = token.Substring(separator + 1).Trim();
            }
            else
            {
                id = token;
                nickname = "Unknown";
            }

            if (!IsValidSteamId(id) || !seenIds.Add(id))
            {
                continue;
            }

            entries.Add(new BanEntry
            {
                SteamId = id,
                Nickname = string.IsNullOrEmpty(nickname) ? "Unknown" : nickname
            });
        }

        return entries;
    }

    private static string Serialize(List<BanEntry> entries)
    {
        List<string> tokens = new List<string>();
        for (int i = 0; i < entries.Count; i++)
        {
            // Writes the id:nickname pairs joined by ';' that Parse reads back; SanitizeNickname
            // keeps separators out of nicknames so the round trip holds.
            tokens.Add(entries[i].SteamId + ":" + entries[i].Nickname);
        }
        return string.Join(";", tokens.ToArray());
    }

    private static bool Contains(List<BanEntry> entries, string steamId)
    {
        if (string.IsNullOrEmpty(steamId))
        {
            return false;
        }
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].SteamId == steamId)
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsValidSteamId(string id)
    {
        // Needs at least ten characters that parse as an unsigned 64-bit integer: "123456789"
        // fails on length, while "1234567890" passes.
        if (string.IsNullOrEmpty(id) || id.Length < 10)
        {
            return false;
        }
        ulong parsed;
        return ulong.TryParse(id, out parsed);
    }

    private static string SanitizeNickname(string nickname)
    {
        string clean = (nickname ?? string.Empty).Trim();
        // ':' and ';' are the separators used by our own storage format, so a
        // nickname containing them would corrupt the whole list on reload.
        clean = clean.Replace(':', ' ').Replace(';', ' ').Replace(',', ' ');
        // The comma is blanked as well because Parse also splits on it. The final trim removes
        // spaces these replacements leave at either end, so "Bob;" becomes "Bob".
        clean = clean.Replace('\r', ' ').Replace('\n', ' ').Trim();
        if (clean.Length == 0)
        {
            clean = "Manual";
        }
        // Blank names become "Manual"; longer names keep only their first 32 characters.
        if (clean.Length > 32)
        {
            clean = clean.Substring(0, 32);
        }
        return clean;
    }

    // Mirrors the ban into the game's own _bannedClientList and saves the host settings.
    private static void AddToGameBanList(string steamId, string nickname)
    {
        try
        {
            AtlyssNetworkManager manager = AtlyssNetworkManager._current;
            if (manager != null && manager._bannedClientList != null)
            {
                // A matching SteamID only gets its nickname refreshed, so banning the same id
                // again never adds a duplicate game entry.
                bool alreadyPresent = false;
                for (int i = 0; i < manager._bannedClientList.Count; i++)
                {
                    BannedClientParameter entry = manager._bannedClientList[i];
                    if (entry != null && entry._steamID == steamId)
                    {
                        entry._characterNickname = nickname;
                        alreadyPresent = true;
                        break;
                    }
                }

                if (!alreadyPresent)
                {
                    BannedClientParameter banned = new BannedClientParameter();
                    banned._characterNickname = nickname;
                    banned._steamID = steamId;
                    banned._address = steamId;
                    manager._bannedClientList.Add(banned);
                }
            }

            // Host settings are saved even when the network manager or its list is missing.
            ProfileDataManager profileManager = ProfileDataManager._current;
            if (profileManager != null)
            {
                profileManager.Save_HostSettingsData();
            }
        }
        catch (Exception e)
        {
            // Errors are logged, not rethrown, so Add and Remove still report success after saving
            // their own list.
            if (DeathCommands.Log != null)
            {
                DeathCommands.Log.LogError("Failed to update game ban list: " + e);
            }
        }
    }

    private static void RemoveFromGameBanList(string steamId)
    {
        try
        {
            AtlyssNetworkManager manager = AtlyssNetworkManager._current;
            if (manager != null && manager._bannedClientList != null)
            {
                // The loop runs backwards so RemoveAt does not shift entries it has not checked
                // yet, and every entry with this SteamID is removed, not just the first.
                for (int i = manager._bannedClientList.Count - 1; i >= 0; i--)
                {
                    BannedClientParameter entry = manager._bannedClientList[i];
                    if (entry != null && entry._steamID == steamId)
                    {
                        manager._bannedClientList.RemoveAt(i);
                    }
                }
            }

            ProfileDataManager profileManager = ProfileDataManager._current;
            if (profileManager != null)
            {
                profileManager.Save_HostSettingsData();
            }
        }
        catch (Exception e)
        {
            if (DeathCommands.Log != null)
            {
                DeathCommands.Log.LogError("Failed to update game ban list: " + e);
            }
        }
    }
}
