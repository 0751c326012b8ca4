/*
 * Covers what the plugin does on its own, across frames and timed waits, between chat commands.
 * Each test types its setup, then advances a session and checks the players.
 */
using UnityEngine;
using Xunit;

/// <summary>What the plugin does every frame on its own: the ban check, saved stats and god mode.</summary>
public class BackgroundTests : PluginTest
{
    [Fact]
    public void Ban_check_disconnects_a_banned_player_who_joins_but_never_the_host()
    {
        // Ayla's own ID is also put on the ban list, so the host must stay active while Cora,
        // rejoining under her banned ID, is gone within 0.6 seconds.
        Say("/ban Cora");
        AddBan("76561198000000001", "Ayla");
        Player again = Session.Join("Cora", "76561198000000003");
        Session.Wait(0.6f);
        Assert.False(again.gameObject.activeInHierarchy);
        Assert.True(Local.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Saved_stats_are_applied_to_the_same_character_after_it_appears_and_not_to_another()
    {
        Say("/setlevel 30");
        Session.Leave();

        GameSession same = new GameSession();
        same.Frame();
        // On the first frame the level is still the default 12, and it becomes the saved 30 only
        // after the wait.
        Assert.Equal(12, same.Local._pStats._currentLevel);
        same.Wait(2.6f);
        Assert.Equal(30, same.Local._pStats._currentLevel);
        Assert.Equal(250, same.Local._statusEntity._currentHealth);
        same.Leave();

        GameSession other = new GameSession();
        // A different Steam ID counts as another character and keeps the default level.
        other.Local._steamID = "76561198000000077";
        other.Wait(2.6f);
        Assert.Equal(12, other.Local._pStats._currentLevel);
        other.Leave();
    }

    [Fact]
    public void God_mode_leaves_a_dead_host_dead()
    {
        Say("/god");
        Say("/kill");
        Session.Frame();
        Assert.Equal((PlayerCondition.DEAD, 0), (Local._currentPlayerCondition, Local._statusEntity._currentHealth));
    }
}
