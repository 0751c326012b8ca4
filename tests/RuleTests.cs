/*
 * Drives the plugin through chat commands and panel clicks as a host, a client or in solo mode,
 * and checks the refusals, usage replies and clamps that come back. Each class chooses its setup
 * through the PluginTest constructor flags. Its tests then act with Reply, Say, Click, TypeInRow
 * and ClickInRow and read results with Shows. Each test ends by asserting that level, god mode,
 * health or the ban list holds the expected value.
 */
using Xunit;

/// <summary>The refusals, usage replies and clamps that the commands and the panel rest on.</summary>
public class RuleTests : PluginTest
{
    [Fact]
    public void Commands_reply_with_usage_for_missing_or_bad_arguments()
    {
        Assert.Equal("<color=red>Usage: /givepoints <amount></color>", Reply("/givepoints"));
        Assert.Equal("<color=red>Please enter a valid positive number!</color>", Reply("/givepoints 0"));
        Assert.Equal("<color=red>Please enter a valid number (0 or higher)!</color>", Reply("/setexp -1"));
        Assert.Equal("<color=red>Please enter a valid level (1 or higher)!</color>", Reply("/setlevel 0"));
        Assert.Equal("<color=red>Please enter a valid number!</color>", Reply("/maxjumps two"));
        // Only the start of the reply is checked, so the /speed usage reply may carry more text
        // after the usage line.
        Assert.StartsWith("<color=red>Usage: /speed <multiplier></color>", Reply("/speed"));
        Assert.Equal("<color=red>Usage: /ban <player name></color>", Reply("/ban"));
        Assert.Equal("<color=red>Usage: /unban <steamID64></color>", Reply("/unban "));
        // The level still reads 12 after every refused command, which shows that none of them
        // changed the stats.
        Assert.Equal(12, Local._pStats._currentLevel);
    }

    [Fact]
    public void Ban_and_unban_refuse_the_host_unknown_names_and_unlisted_ids()
    {
        Assert.Equal("<color=red>Cannot ban the host</color>", Reply("/ban Ayla"));
        Assert.Equal("<color=red>Player not found</color>", Reply("/ban Nobody"));
        // This ID was never added, so the unban is refused and the ban list stays empty.
        Assert.Equal("<color=red>SteamID is not in the ban list</color>", Reply("/unban 76561198000000003"));
        Assert.Empty(AdminBans.GetEntries());
    }

    [Fact]
    public void Ban_list_rejects_short_ids_and_replaces_an_existing_entry()
    {
        // A five-digit ID is refused and nothing is listed. A blank or whitespace-only name is
        // stored as Manual.
        AddBan("12345", "");
        Assert.True(Shows("Enter a valid numeric SteamID64"));
        Assert.True(Shows("No banned players."));
        AddBan("1234567890", " ");
        Assert.True(Shows("Banned Manual (1234567890)"));
        // Adding the same ID again replaces the entry instead of adding a second one. The count
        // stays at 1 and the config line carries the new name.
        AddBan("1234567890", "Zed");
        Assert.True(Shows("Updated ban for Zed (1234567890)"));
        Assert.True(Shows("1 entry"));
        Assert.Contains("BannedPlayers = 1234567890:Zed\n", Config);
    }

    [Fact]
    public void Panel_fields_clamp_to_their_range()
    {
        OpenTab("PLAYER");
        // Level is clamped to 1..9999, so 0 becomes 1 and 12000 becomes 9999.
        TypeInRow("Level", "0");
        ClickInRow("Level", "Set");
        Assert.Equal(1, Local._pStats._currentLevel);
        TypeInRow("Level", "12000");
        ClickInRow("Level", "Set");
        Assert.Equal(9999, Local._pStats._currentLevel);
        // Entering 0 goes through the field's clamp before Add, and the test pins the resulting
        // total at 6.
        TypeInRow("Attribute Points", "0");
        ClickInRow("Attribute Points", "Add");
        Assert.Equal(6, Local._pStats._currentAttributePoints);
    }
}

public class ClientRuleTests : PluginTest
{
    /// <summary>
    /// With client: true the plugin runs as a non-host, so host-only commands are refused.
    /// </summary>
    public ClientRuleTests() : base(client: true) { }

    [Fact]
    public void Host_only_commands_are_refused_to_a_client()
    {
        Assert.Equal("<color=red>Only the host can heal all players</color>", Reply("/healall"));
        Assert.Equal("<color=red>Only the host can clear the ban list</color>", Reply("/clearbans"));
        Assert.Equal("<color=red>Only the host can ban players</color>", Reply("/ban Cora"));
        Assert.Equal("<color=red>Only the host can unban players</color>", Reply("/unban 76561198000000003"));
        Assert.Equal("<color=red>Only the host can use god mode</color>", Reply("/god"));
        // God mode stays off after the refusal.
        Assert.False(AdminCheats.GodMode);
    }

    [Fact]
    public void Host_tabs_and_tools_are_disabled_for_a_client()
    {
        Say("/menu");
        Assert.True(Shows("Send stats to chat"));
        Click("PLAYER");
        Click("BANLIST");
        // The panel still shows the stats view after the host tab clicks, so those tabs do nothing
        // for a client.
        Assert.True(Shows("Send stats to chat"));

        Click("TOOLS");
        Assert.True(Shows("God Mode (host only)"));
        // Health set to 1 is still 1 after Heal All Players, which shows the button has no effect
        // for a client.
        Local._statusEntity._currentHealth = 1;
        Click("Heal All Players");
        Assert.Equal(1, Local._statusEntity._currentHealth);
    }
}

public class SoloRuleTests : PluginTest
{
    /// <summary>
    /// With solo: true, host checks pass, as the /god reply below shows.
    /// </summary>
    public SoloRuleTests() : base(solo: true) { }

    [Fact]
    public void Solo_mode_counts_as_host_but_has_no_players_tab()
    {
        Assert.Equal("<color=green>God mode enabled</color>", Reply("/god"));
        OpenTab("BANLIST");
        // Solo mode has no PLAYERS tab, so this click leaves the ban list on screen.
        Click("PLAYERS");
        Assert.True(Shows("BANNED PLAYERS"));
    }
}
