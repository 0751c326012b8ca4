using UnityEngine;

/// <summary>
/// Host-only cheats. God mode lives in memory only, so it is off at every start and never saved.
/// </summary>
internal static class AdminCheats
{
    internal static bool GodMode { get; private set; }

    internal static void ToggleGodMode()
    {
        GodMode = !GodMode;
        if (DeathCommands.Log != null)
        {
            DeathCommands.Log.LogInfo("God mode " + (GodMode ? "enabled" : "disabled"));
        }
    }

    internal static void Update()
    {
        if (!GodMode || !AdminMenu.IsHost)
        {
            return;
        }

        Player player = Player._mainPlayer;
        if (player == null || player._pStats == null || player._statusEntity == null)
        {
            return;
        }

        // A dead player is left dead, so /kill still works while god mode is on.
        if (player._currentPlayerCondition == PlayerCondition.DEAD)
        {
            return;
        }

        // Health lost since the last frame is given back, so damage taken never lasts.
        int maxHealth = player._pStats._statStruct._maxHealth;
        if (player._statusEntity._currentHealth < maxHealth)
        {
            player._statusEntity.Network_currentHealth = maxHealth;
        }
    }
}
