/*
 * Types each chat command through the game's chat send and checks the local replies and the game
 * state they change. Say returns every line a command produces and Reply returns a single one. The
 * session starts with three players, Ayla as the host, Bram and Cora, and Ayla has 250 maximum
 * health. The ban tests also read the plugin's config text and the game's hostSettings.json. A
 * command that fails is expected to say so and leave the stat unchanged.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a chat command, each typed through the game's own chat send.</summary>
public class ChatCommandTests : PluginTest
{
    [Fact]
    public void Loading_writes_the_config_with_defaults_and_patches_the_chat_send()
    {
        // The config is written on load with every default, before any command runs.
        Assert.Contains("[SavedStats]", InitialConfig);
        Assert.Contains("OverrideLevel = False", InitialConfig);
        Assert.Contains("DashCooldown = 0.65", InitialConfig);
        Assert.Contains("[Moderation]", InitialConfig);

        // /pos gives two lines: the position with its map and zone, then a confirmation that it
        // was sent to chat.
        Assert.Equal(new[] { "<color=yellow>Position:</color> X 10.0 Y 0.0 Z 5.0 | Map: Riverside | Zone: Field",
            "<color=green>Position sent to chat</color>" }, Say("/pos"));
    }

    [Fact]
    public void Kill_and_its_aliases_kill_once()
    {
        // /r kills just like /kill. Once the player is dead, every alias answers that the player
        // is already dead and does not kill again.
        Assert.Equal("<color=green>You have chosen death...</color>", Reply("/r"));
        Assert.Equal(PlayerCondition.DEAD, Local._currentPlayerCondition);
        Assert.Equal(0, Local._statusEntity._currentHealth + Local._statusEntity._currentMana + Local._statusEntity._currentStamina);
        foreach (string alias in new[] { "/kill", "/die", "/reset" })
        {
            Assert.Equal("<color=red>You are already dead</color>", Reply(alias));
        }
    }

    [Fact]
    public void Givepoints_adds_to_the_attribute_points()
    {
        // The character starts with 5 attribute points, so adding 3 gives 8.
        Assert.Equal("<color=green>Successfully added 3 attribute points!</color>", Reply("/givepoints 3"));
        Assert.Equal(8, Local._pStats._currentAttributePoints);
        Reply("/setpoints 2000000000");
        // 2,000,000,000 + 2,000,000,000 is more than int.MaxValue (2,147,483,647), so the add must
        // be refused and the old value kept.
        Assert.Equal("<color=red>Failed to add attribute points!</color>", Reply("/givepoints 2000000000"));
        Assert.Equal(2000000000, Local._pStats._currentAttributePoints);
    }

    [Fact]
    public void Set_commands_write_their_stat()
    {
        Assert.Equal("<color=green>Successfully set attribute points to 0!</color>", Reply("/setpoints 0"));
        Assert.Equal("<color=green>Successfully set experience to 500!</color>", Reply("/setexp 500"));
        Assert.Equal("<color=green>Successfully set level to 20!</color>", Reply("/setlevel 20"));
        Assert.Equal("<color=green>Successfully set skill points to 7!</color>", Reply("/setskillpoints 7"));
        Assert.Equal("<color=green>Successfully set money to 999!</color>", Reply("/setmoney 999"));
        Assert.Equal((0, 500, 20, 7, 999), (Local._pStats._currentAttributePoints, Local._pStats._currentExp,
            Local._pStats._currentLevel, Local._pStats._currentSkillPoints, Local._pInventory._heldCurrency));
    }

    [Fact]
    public void Speed_multiplies_the_base_speed_and_clamps()
    {
        // The base speed is 12, so 1.5x gives 18. A 7 is clamped to 5x, which gives 60 and is
        // reported as 5x.
        Assert.Equal("<color=green>Speed multiplier set to: 1.5x</color>", Reply("/speed 1.5"));
        Assert.Equal(18f, Local._pMove._movSpeed);
        Assert.Equal("<color=green>Speed multiplier set to: 5x</color>", Reply("/speed 7"));
        Assert.Equal(60f, Local._pMove._movSpeed);
        // A value that does not parse is expected to leave the base speed of 12.
        Reply("/speed fast");
        Assert.Equal(12f, Local._pMove._movSpeed);
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under the invariant culture the comma is not a decimal point, and "1,5" must be refused,
        // not read as 15 and clamped. The speed stays at 12.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Reply("/speed 1,5");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(12f, Local._pMove._movSpeed);
    }

    [Fact]
    public void Maxjumps_sets_and_clamps()
    {
        Assert.Equal("<color=green>Max jumps set to: 4</color>", Reply("/maxjumps 4"));
        Assert.Equal(4, Local._pMove._maxJumps);
        // 50 is clamped to a maximum of 10 jumps.
        Assert.Equal("<color=green>Max jumps set to: 10</color>", Reply("/maxjumps 50"));
        Assert.Equal(10, Local._pMove._maxJumps);
    }

    [Fact]
    public void Hp_and_sethp_set_health_up_to_the_maximum()
    {
        // Extra spaces between the command and the number are accepted. 500 is capped at the
        // maximum of 250.
        Assert.Equal("<color=green>Health set to 100 / 250</color>", Reply("/hp   100"));
        Assert.Equal(100, Local._statusEntity._currentHealth);
        Assert.Equal("<color=green>Health set to 250 / 250</color>", Reply("/sethp 500"));
        // Zero, a word and a missing amount each give their own error, and none of them changes
        // the 250.
        Assert.Equal("<color=red>Health must be at least 1</color>", Reply("/hp 0"));
        Assert.Equal("<color=red>Health must be a number</color>", Reply("/hp lots"));
        Assert.Equal("<color=red>Usage: /hp <amount> or /sethp <amount></color>", Reply("/sethp"));
        Assert.Equal(250, Local._statusEntity._currentHealth);
    }

    [Fact]
    public void Heal_fills_health_mana_and_stamina()
    {
        // Stamina is lowered first, so the test shows that /heal also fills stamina, though the
        // reply names only health and mana. It expects the maxima 250, 120 and 100.
        Local._statusEntity._currentStamina = 10;
        Assert.Equal("<color=green>Health and mana fully restored!</color>", Reply("/heal"));
        Assert.Equal((250, 120, 100), (Local._statusEntity._currentHealth, Local._statusEntity._currentMana, Local._statusEntity._currentStamina));
    }

    [Fact]
    public void Debugstats_lists_stats_inventory_and_movement()
    {
        string reply = Reply("/debugstats");
        Assert.Contains("<color=white>_currentLevel: 12</color>", reply);
        Assert.Contains("<color=white>_heldCurrency: 1500</color>", reply);
        Assert.Contains("<color=white>Current Multiplier: 1x</color>", reply);
        Assert.Contains("<color=white>_maxJumps: 2</color>", reply);
    }

    [Fact]
    public void Menu_opens_and_closes_the_panel()
    {
        // /menu only toggles the panel and writes nothing to chat.
        Assert.Empty(Say("/menu"));
        Assert.True(Shows("ADMIN PANEL"));
        Say("/menu");
        Assert.False(Shows("ADMIN PANEL"));
    }

    [Fact]
    public void Respawn_brings_a_dead_player_back()
    {
        Say("/kill");
        Assert.Equal("<color=green>Respawn requested</color>", Reply("/respawn"));
        Assert.Equal(PlayerCondition.ACTIVE, Local._currentPlayerCondition);
        Assert.Equal(250, Local._statusEntity._currentHealth);
    }

    [Fact]
    public void Healall_heals_every_player_in_the_scene()
    {
        // All three players in the scene are healed to 250, including the host.
        Assert.Equal("<color=green>Healed 3 player(s)</color>", Reply("/healall"));
        Assert.All(Resources.FindObjectsOfTypeAll<Player>(), p => Assert.Equal(250, p._statusEntity._currentHealth));
    }

    [Fact]
    public void Ban_disconnects_and_stores_the_player_and_unban_removes_it()
    {
        Player cora = Resources.FindObjectsOfTypeAll<Player>().Single(p => p._nickname == "Cora");
        // The name is matched without regard to case. The ban must disconnect Cora, store
        // "id:name" in the config and add her ID to hostSettings.json.
        Assert.Equal("<color=green>Ban requested for Cora</color>", Reply("/ban cora"));
        Assert.False(cora.gameObject.activeInHierarchy);
        Assert.Contains("BannedPlayers = 76561198000000003:Cora", Config);
        Assert.Contains("76561198000000003", File.ReadAllText("hostSettings.json"));

        // Unban takes the Steam ID, extra spaces included, and leaves the saved list empty.
        Assert.Equal("<color=green>Unbanned Cora (76561198000000003)</color>", Reply("/unban  76561198000000003"));
        Assert.Contains("BannedPlayers = \n", Config);
        Assert.Empty(AtlyssNetworkManager._current._bannedClientList);
    }

    [Fact]
    public void Clearbans_empties_the_game_list_and_the_saved_list()
    {
        AtlyssNetworkManager._current._bannedClientList.Add(new BannedClientParameter { _steamID = "76561198000000009" });
        Say("/ban Bram");
        // One ban was added straight to the game's list and one through chat, and both count,
        // giving 2. A second /clearbans finds nothing to clear.
        Assert.Equal("<color=green>Cleared 2 ban(s)</color>", Reply("/clearbans"));
        Assert.Empty(AtlyssNetworkManager._current._bannedClientList);
        Assert.Contains("BannedPlayers = \n", Config);
        Assert.Equal("<color=green>Ban list is already empty</color>", Reply("/clearbans"));
    }

    [Fact]
    public void God_keeps_the_host_at_full_health_until_switched_off()
    {
        Assert.Equal("<color=green>God mode enabled</color>", Reply("/god"));
        // With god mode on, a hit of 30 is undone on the next frame. Once it is off, the same hit
        // leaves 250 − 30 = 220.
        Session.Hit(30);
        Session.Frame();
        Assert.Equal(250, Local._statusEntity._currentHealth);
        Assert.Equal("<color=green>God mode disabled</color>", Reply("/god"));
        Session.Hit(30);
        Session.Frame();
        Assert.Equal(220, Local._statusEntity._currentHealth);
    }

    [Fact]
    public void Help_and_commands_list_every_command()
    {
        var help = Say("/help");
        // Each of the 21 help lines is a chat line of its own, and /commands gives exactly the
        // same list.
        Assert.Equal(21, help.Count);
        Assert.Contains("<color=white>/god</color> - Toggle god mode (host only)", help);
        Assert.Equal(help, Say("/commands"));
    }
}
