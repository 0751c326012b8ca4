/*
 * Drives the admin panel through the plugin's OnGUI the way a player would, by finding labels by
 * text and clicking, dragging, typing and scrolling at their screen rectangles. Shows and Label
 * read what the last repaint drew. Each tab test opens its tab, acts on a row or a button, and
 * then checks both the panel's status text and the game state it changed. Points given as offsets
 * from a heading, such as 37 units down or 652 − 190 across, aim at controls laid out relative to
 * that heading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The admin panel, driven through the plugin's OnGUI with clicks and typed keys.</summary>
public class PanelTests : PluginTest
{
    [Fact]
    public void Opening_frees_the_cursor_and_the_close_button_restores_it()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Say("/menu");
        Assert.True(Cursor.visible && Cursor.lockState == CursorLockMode.None && Local._inUI && CameraFunction._current._unlockedCamera);

        // Closing must restore the hidden, locked cursor that was set before opening, and release
        // the UI and camera flags.
        Click("×");
        Assert.False(Shows("ADMIN PANEL"));
        Assert.False(Cursor.visible || Local._inUI || CameraFunction._current._unlockedCamera);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void Dragging_the_title_bar_moves_the_panel_and_keeps_it_on_the_screen()
    {
        Say("/menu");
        Rect title = Label("ADMIN PANEL");
        // Dragging the title by (−400, −170) moves the panel by the same amount.
        Session.Drag(title.x + 100f, title.y + 10f, title.x - 300f, title.y - 160f);
        Assert.Equal((title.x - 400f, title.y - 170f), (Label("ADMIN PANEL").x, Label("ADMIN PANEL").y));

        // A drag far off the top left is clamped so the panel stays on screen, which leaves the
        // title label at (26, 7).
        Session.Drag(title.x - 300f, title.y - 160f, -500f, -500f);
        Assert.Equal((26f, 7f), (Label("ADMIN PANEL").x, Label("ADMIN PANEL").y));
    }

    [Fact]
    public void Player_tab_restores_and_kills()
    {
        OpenTab("PLAYER");
        Click("FULL RESTORE");
        Assert.True(Shows("HP  250 / 250"));
        Assert.True(Shows("Health, mana and stamina restored"));
        Click("DIE");
        Assert.Equal(PlayerCondition.DEAD, Local._currentPlayerCondition);
    }

    [Fact]
    public void Player_tab_rows_set_and_add_typed_values()
    {
        OpenTab("PLAYER");
        // "3x0" is expected to set level 30, so the letter typed in the middle is left out.
        TypeInRow("Level", "3x0");
        ClickInRow("Level", "Set");
        TypeInRow("Experience", "77");
        ClickInRow("Experience", "Set");
        TypeInRow("Attribute Points", "4");
        // Add puts the 4 on top of the starting 5, giving 9, while Set replaces the value, giving
        // 1.
        ClickInRow("Attribute Points", "Add");
        TypeInRow("Skill Points", "2");
        ClickInRow("Skill Points", "Set");
        TypeInRow("Money", "5");
        ClickInRow("Money", "Set");
        Assert.Equal((30, 77, 9, 2, 5), (Local._pStats._currentLevel, Local._pStats._currentExp,
            Local._pStats._currentAttributePoints, Local._pStats._currentSkillPoints, Local._pInventory._heldCurrency));
        TypeInRow("Attribute Points", "1");
        ClickInRow("Attribute Points", "Set");
        Assert.Equal(1, Local._pStats._currentAttributePoints);
    }

    [Fact]
    public void Player_tab_saves_and_resets_the_stats_of_this_character()
    {
        OpenTab("PLAYER");
        Assert.True(Shows("Saved for: none"));
        Click("Save for this character");
        Assert.True(Shows("Saved for: Ayla (76561198000000001) active"));
        Assert.Contains("CharacterKey = 76561198000000001", Config);
        Assert.Contains("Level = 12", Config);
        Assert.Contains("SpeedMultiplier = 1\n", Config);

        // Resetting clears the saved override and puts this character back at level 1, no money
        // and 2 jumps.
        Click("Reset saved stats");
        Assert.True(Shows("Saved for: none"));
        Assert.Contains("OverrideLevel = False", Config);
        Assert.Equal((1, 0, 2), (Local._pStats._currentLevel, Local._pInventory._heldCurrency, Local._pMove._maxJumps));
    }

    [Fact]
    public void Movement_tab_applies_and_resets_speed_jumps_and_dash()
    {
        OpenTab("MOVEMENT");
        Rect speed = Label("MOVEMENT SPEED");
        // Pressed at three quarters of the 392-unit track and dragged to its end: 5x.
        Session.Frame(new Event { type = EventType.MouseDown, mousePosition = new Vector2(speed.x + 294f, speed.y + 37f) },
            new Event { type = EventType.MouseDrag, mousePosition = new Vector2(speed.x + 600f, speed.y + 37f) },
            new Event { type = EventType.MouseUp, mousePosition = new Vector2(speed.x + 600f, speed.y + 37f) });
        Assert.True(Shows("x5.0"));
        // A click on the slider's row, 462 units right of the heading, is expected to apply the
        // chosen 5x: 12 × 5 = 60.
        Session.Click(speed.x + 652f - 190f, speed.y + 37f);
        Assert.Equal(60f, Local._pMove._movSpeed);

        Rect jumps = Label("MAX JUMPS");
        // Clicking at 391 of the 392-unit track picks the top value, 10 jumps. Clicking at the
        // heading's x, the start of the track, picks a dash cooldown of 0.
        Session.Click(jumps.x + 391f, jumps.y + 37f);
        Session.Click(jumps.x + 652f - 190f, jumps.y + 37f);
        Assert.Equal(10, Local._pMove._maxJumps);

        Rect dash = Label("DASH COOLDOWN");
        Session.Click(dash.x, dash.y + 37f);
        Session.Click(dash.x + 652f - 190f, dash.y + 37f);
        Assert.Equal(0f, Local._pMove.dashCoolDown);

        // Reset restores the defaults: speed 12, 2 jumps and a dash cooldown of 0.65.
        Click("Reset speed, jumps and dash");
        Assert.Equal((12f, 2, 0.65f), (Local._pMove._movSpeed, Local._pMove._maxJumps, Local._pMove.dashCoolDown));
    }

    [Fact]
    public void Stats_tab_sends_stats_to_chat()
    {
        OpenTab("STATS");
        // The stats tab shows the character's starting health of 180 against its maximum of 250.
        Assert.True(Shows("180 / 250"));
        // NewChat is called once beforehand, so the call after the click holds only the lines the
        // click sent.
        Session.NewChat();
        Click("Send stats to chat");
        Assert.Contains("<color=white>_currentLevel: 12</color>", Session.NewChat());
    }

    [Fact]
    public void Players_tab_kicks_and_bans_other_players_but_not_the_host()
    {
        OpenTab("PLAYERS");
        Click("Refresh");
        Assert.True(Shows("3 players"));
        // The host's own row does nothing when kicked, and the count stays at 3.
        ClickInRow("Ayla  (You)  [Host]", "Kick");
        Assert.True(Shows("3 players"));

        ClickInRow("Bram", "Kick");
        Assert.True(Shows("Kick requested for Bram"));
        Assert.True(Shows("2 players"));
        // Kick and ban each take the player off the list. The ban is also stored as "id:name" and
        // added to the game's list.
        ClickInRow("Cora", "Ban");
        Assert.True(Shows("Ban requested for Cora"));
        Assert.True(Shows("1 player"));
        Assert.Contains("76561198000000003:Cora", Config);
        Assert.Single(AtlyssNetworkManager._current._bannedClientList);
    }

    [Fact]
    public void Banlist_tab_adds_and_removes_bans()
    {
        // The ':' and ';' in the name are expected to be shown as spaces.
        AddBan("76561198000000042", "Eve:the;bad");
        Assert.True(Shows("Banned Eve the bad (76561198000000042)"));
        Assert.True(Shows("1 entry"));
        Assert.True(Shows("Eve the bad"));

        ClickInRow("Eve the bad", "Unban");
        Assert.True(Shows("Unbanned Eve the bad (76561198000000042)"));
        Assert.True(Shows("No banned players."));
    }

    [Fact]
    public void Tools_tab_runs_each_tool()
    {
        OpenTab("TOOLS");
        Click("Teleport to Party Leader");
        // The party leader stands at x 20. Recall returns the player to Town Square at x 0.
        Assert.Equal(20f, Local.transform.position.x);
        Click("Return to Recall");
        Assert.Equal(("Town Square", 0f), (Local._mapName, Local.transform.position.x));
        Session.NewChat();
        Click("Print Position to Chat");
        Assert.Contains("Map: Town Square", Session.NewChat()[0]);
        Click("Heal All Players");
        Assert.True(Shows("Healed 3 player(s)"));
        Say("/kill");
        Click("Respawn");
        Assert.Equal(PlayerCondition.ACTIVE, Local._currentPlayerCondition);
        Say("/ban Bram");
        Click("Clear Ban List");
        Assert.True(Shows("Cleared 1 ban(s)"));

        // The button turns god mode on, so the next /god switches it off.
        Click("God Mode (host only, temporary damage immunity)");
        Assert.True(AdminCheats.GodMode);
        Assert.Equal("<color=green>God mode disabled</color>", Reply("/god"));
    }

    [Fact]
    public void Help_tab_sends_help_to_chat()
    {
        OpenTab("HELP");
        Assert.True(Shows("ALL COMMANDS ALSO WORK IN CHAT"));
        Session.NewChat();
        Click("Send help to chat");
        Assert.Equal(21, Session.NewChat().Count);
    }

    [Fact]
    public void Scrolling_the_help_list_brings_its_last_entry_into_view()
    {
        OpenTab("HELP");
        // The last help entry starts out below the visible part of the list.
        Assert.False(Shows("/help, /commands"));
        Rect heading = Label("ALL COMMANDS ALSO WORK IN CHAT");
        // In the stub each wheel line scrolls 20 units, and the scroll is clamped between zero and
        // the content's extra height. A long scroll therefore stops at the end of the list and
        // carries the heading out of view.
        Session.Scroll(heading.x + 100f, heading.y + 100f, 40f);
        Assert.True(Shows("/help, /commands"));
        Assert.False(Shows("ALL COMMANDS ALSO WORK IN CHAT"));

        // Scrolled back past the top, the list stops at its start.
        Session.Scroll(heading.x + 100f, heading.y + 100f, -80f);
        Assert.Equal(heading, Label("ALL COMMANDS ALSO WORK IN CHAT"));
    }
}
