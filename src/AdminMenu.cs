/*
 * Draws an in-game admin window with Unity's immediate-mode GUI and sends its buttons to
 * ChatPatch, AdminBans, AdminSettings and AdminCheats, so panel actions go through the same
 * helpers as the chat commands. Open takes a snapshot of the cursor, camera and UI flags. Update
 * and Draw then keep overriding those flags so the game stays in UI mode until Close restores the
 * snapshot. Draw scales a fixed 680×500 layout to the screen height and paints, in order, the
 * header, tabs, the selected tab body, footer, tooltip and drag handling. Each action result goes
 * through SetStatus to the footer for six seconds.
 */
using BepInEx.Logging;
using Mirror;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// All state lives in static fields, so there is one panel per process. Window position and
/// selected tab carry over from Close to the next Open, while Open re-reads the inputs from the
/// player and clears the status text.
/// </summary>
internal static class AdminMenu
{
    /// <summary>
    /// Sizes are in virtual units of a 1080-high screen that Draw scales through GUI.matrix. At
    /// 1440p the scale is 1.333, so this window covers about 907×667 real pixels.
    /// </summary>
    private const float WindowWidth = 680f;
    private const float WindowHeight = 500f;
    /// <summary>
    /// Height of one DrawFieldRow row. Each row advances y by this plus 6, so the PLAYER tab's five
    /// rows take 170 units.
    /// </summary>
    private const float RowHeight = 28f;

    /// <summary>
    /// True between Open and Close. Draw and Update do nothing while it is false.
    /// </summary>
    public static bool IsOpen { get; private set; }

    // Solo mode counts as host; otherwise the local player must be the lobby host.
    internal static bool IsHost
    {
        get
        {
            // With no local player neither the solo nor the host check applies, so every
            // IsHost-gated tab stays off until a character exists.
            Player player = Player._mainPlayer;
            if (player == null) return false;

            AtlyssNetworkManager manager = AtlyssNetworkManager._current;
            if (manager != null && manager._soloMode) return true;

            return player._isHostPlayer;
        }
    }

    /// <summary>
    /// Narrower than IsHost: solo mode is excluded, and Mirror must be running both a server and a
    /// client in this process, which is Mirror's host mode. Only the PLAYERS tab and its body use
    /// this check.
    /// </summary>
    private static bool IsMultiplayerHost
    {
        get
        {
            Player player = Player._mainPlayer;
            AtlyssNetworkManager manager = AtlyssNetworkManager._current;

            return player != null
                && player._isHostPlayer
                && manager != null
                && !manager._soloMode
                && NetworkServer.active
                && NetworkClient.active;
        }
    }

    public static void Toggle()
    {
        if (IsOpen) Close();
        else Open();
    }

    public static void Open()
    {
        // The early return matters because a second Open would overwrite the snapshot with the
        // already forced UI state, and Close would then restore that.
        if (IsOpen) return;
        // The snapshot must come before ForceGameState below, otherwise Close would put back the
        // forced values.
        SaveGameState();
        // Refills the number fields and sliders from the live character, so the panel starts from
        // current values rather than from text typed on an earlier open.
        SyncInputsFromPlayer();

        // The remembered tab may have become disabled since the last open, for example PLAYERS
        // after leaving a multiplayer lobby. STATS is index 2 and IsTabEnabled accepts it in every
        // case, so it is a valid landing tab.
        if (!IsTabEnabled(_tab))
        {
            _tab = 2;
        }

        // Clears any old message so the footer starts with its default hint.
        _statusText = string.Empty;
        IsOpen = true;
        ForceGameState();
    }

    public static void Close()
    {
        if (!IsOpen) return;
        IsOpen = false;
        // Stops a drag that was in progress when the panel closed from carrying over into the next
        // Open.
        _dragging = false;
        // Puts the cursor, camera flag and _inUI back to their values at Open time.
        RestoreGameState();
    }

    // Keep input disabled on the client while the panel is open.
    public static void Update()
    {
        // Draw also calls ForceGameState, so the UI state is written again both here and in every
        // GUI event while the panel is open.
        if (IsOpen) ForceGameState();
    }

    public static void Draw()
    {
        // Draw has to run inside OnGUI. Event.current is null elsewhere, and this guard returns in
        // that case.
        if (!IsOpen || Event.current == null) return;

        // GUI.depth and GUI.matrix are global to the immediate-mode GUI. They are saved here and
        // restored in finally, even when drawing throws, so other OnGUI code keeps its own
        // settings.
        int oldDepth = GUI.depth;
        Matrix4x4 oldMatrix = GUI.matrix;

        try
        {
            // Building styles needs GUI.skin, which Unity only allows inside OnGUI, so setup waits
            // for the first draw.
            EnsureInitialized();
            ForceGameState();

            // In Unity's GUI a lower depth draws above higher ones, so this pushes the panel over
            // other OnGUI content.
            GUI.depth = -1000;
            // Cleared on every event. DrawTabs sets it again while a disabled tab is hovered, and
            // DrawTooltip paints it last.
            _tooltip = null;

            // The scale follows screen height against a 1080 baseline, clamped to 0.8–1.5. For
            // example, 2560×1440 gives 1.333 and a 1920×1080 canvas; 1280×720 gives 0.667, clamped
            // to 0.8, so the canvas is 1600×900.
            float scale = Mathf.Clamp(Screen.height / 1080f, 0.8f, 1.5f);
            _virtualWidth = Screen.width / scale;
            _virtualHeight = Screen.height / scale;
            // Every Rect drawn after this point is in virtual units, and the matrix maps them to
            // screen pixels.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));

            // The window is centered only once. After that its position carries over between opens
            // and only dragging or ClampWindow moves it.
            if (!_positioned)
            {
                _windowRect = new Rect((_virtualWidth - WindowWidth) * 0.5f,
                    (_virtualHeight - WindowHeight) * 0.5f, WindowWidth, WindowHeight);
                _positioned = true;
            }

            // Needs the canvas size computed just above. It also pulls the window back on screen
            // after a resolution drop.
            ClampWindow();
            DrawWindow();
            // The tooltip comes after the window so it overlaps every widget.
            DrawTooltip();
        }
        catch (Exception ex)
        {
            // An exception in one GUI event is logged rather than thrown, and the next event draws
            // again. The logger can be null, so it is checked first.
            if (DeathCommands.Log != null)
                DeathCommands.Log.LogError("AdminMenu GUI error: " + ex);
        }
        finally
        {
            GUI.matrix = oldMatrix;
            GUI.depth = oldDepth;
        }
    }

    private static void SaveGameState()
    {
        // A missing player or camera is recorded as false. That is also the value RestoreGameState
        // falls back to when it has no snapshot.
        _savedCursorVisible = Cursor.visible;
        _savedCursorLock = Cursor.lockState;

        Player player = Player._mainPlayer;
        _savedInUI = player != null && player._inUI;

        CameraFunction camera = CameraFunction._current;
        _savedUnlockedCamera = camera != null && camera._unlockedCamera;
        // Marks the snapshot as valid. RestoreGameState uses it once and then clears it.
        _savedState = true;
    }

    private static void RestoreGameState()
    {
        Player player = Player._mainPlayer;
        CameraFunction camera = CameraFunction._current;

        // With a snapshot, the exact earlier values come back and the flag is cleared, so a second
        // restore cannot reuse old values.
        if (_savedState)
        {
            if (player != null) player._inUI = _savedInUI;
            if (camera != null) camera._unlockedCamera = _savedUnlockedCamera;
            Cursor.visible = _savedCursorVisible;
            Cursor.lockState = _savedCursorLock;
            _savedState = false;
            return;
        }

        // With no snapshot, normal gameplay input is set: UI flag off, camera flag off, cursor
        // hidden and locked.
        if (player != null) player._inUI = false;
        if (camera != null) camera._unlockedCamera = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Puts the game into UI mode: the player is flagged as in a UI, the camera flag is set, and
    /// the cursor is freed and shown so the panel can be clicked.
    /// </summary>
    private static void ForceGameState()
    {
        Player player = Player._mainPlayer;
        if (player != null) player._inUI = true;

        CameraFunction camera = CameraFunction._current;
        if (camera != null) camera._unlockedCamera = true;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Copies live numbers into the input strings and slider values. A missing player or component
    /// leaves that group's previous values untouched.
    /// </summary>
    private static void SyncInputsFromPlayer()
    {
        Player player = Player._mainPlayer;
        if (player == null) return;

        PlayerStats stats = player._pStats;
        if (stats != null)
        {
            _levelInput = stats._currentLevel.ToString();
            _expInput = stats._currentExp.ToString();
            _attrInput = stats._currentAttributePoints.ToString();
            _skillInput = stats._currentSkillPoints.ToString();
        }

        PlayerInventory inventory = player._pInventory;
        if (inventory != null) _moneyInput = inventory._heldCurrency.ToString();

        PlayerMove move = player._pMove;
        if (move != null)
        {
            _maxJumps = move._maxJumps;
            // The dash cooldown is read from ChatPatch, not from PlayerMove.
            _dashCooldown = ChatPatch.GetDashCooldown();
            float baseSpeed = ChatPatch.BaseMoveSpeed;
            // Speed is stored as a multiple of ChatPatch.BaseMoveSpeed and clamped to the slider's
            // 0.1–5 range. For example, _movSpeed 30 with base 20 gives 1.5. When the base is 0.01
            // or below, 1 is used instead of dividing.
            _speed = baseSpeed > 0.01f
                ? Mathf.Clamp(move._movSpeed / baseSpeed, 0.1f, 5f)
                : 1f;
        }
    }

    /// <summary>
    /// Paints back to front: shadow, panel, borders, header. If the close button fired, the rest of
    /// this event is skipped because Close has already run.
    /// </summary>
    private static void DrawWindow()
    {
        Rect window = _windowRect;
        // Eight translucent rects, each 1 unit larger than the last and shifted 3 units down,
        // build a drop shadow. At alpha 0.028 each, the band next to the window edge is covered by
        // all eight, about 0.2 total opacity.
        for (int i = 8; i >= 1; i--)
        {
            float grow = i;
            Fill(new Rect(window.x - grow, window.y - grow + 3f, window.width + grow * 2f,
                window.height + grow * 2f), new Color(0f, 0f, 0f, 0.028f));
        }
        Fill(window, PanelBg);
        Frame(window, new Color(0.2f, 0.145f, 0.08f, 1f), 2f);
        Frame(new Rect(window.x + 2f, window.y + 2f, window.width - 4f, window.height - 4f),
            new Color(Gold.r, Gold.g, Gold.b, 0.85f), 1f);

        if (DrawHeader(window)) return;
        // The tab strip sits 62 units down, just under the 52-unit header that starts 3 units from
        // the top.
        DrawTabs(new Rect(window.x + 14f, window.y + 62f, window.width - 28f, 30f));

        // The content area is 680 − 28 = 652 wide and 500 − 148 = 352 high, between the tab strip
        // and the footer.
        Rect content = new Rect(window.x + 14f, window.y + 100f, window.width - 28f,
            window.height - 100f - 48f);

        // Checked on every draw because host status can change while the panel stays open.
        if (!IsTabEnabled(_tab))
        {
            _tab = 2;
        }

        // Indices follow TabNames. Any other value, including 6, shows HELP.
        switch (_tab)
        {
            case 0: DrawPlayerTab(content); break;
            case 1: DrawMovementTab(content); break;
            case 2: DrawStatsTab(content); break;
            case 3: DrawPlayersTab(content); break;
            case 4: DrawBanlistTab(content); break;
            case 5: DrawToolsTab(content); break;
            default: DrawHelpTab(content); break;
        }

        // Drag handling runs after all widgets so their clicks are processed first. The title area
        // ends 60 units short of the right edge, so the close button at width − 42 lies outside
        // it.
        DrawFooter(window);
        HandleDrag(new Rect(window.x + 6f, window.y + 6f, window.width - 60f, 48f));
    }

    /// <summary>
    /// Returns true when the close button was clicked this event, so DrawWindow stops drawing into
    /// a panel that is already closed.
    /// </summary>
    private static bool DrawHeader(Rect r)
    {
        Rect header = new Rect(r.x + 3f, r.y + 3f, r.width - 6f, 52f);
        Fill(header, HeaderBg);
        Fill(new Rect(header.x, header.y + header.height - 1f, header.width, 1f), Gold);

        Fill(new Rect(header.x + 12f, header.y + 12f, 3f, 28f), Gold);
        GUI.Label(new Rect(header.x + 23f, header.y + 4f, header.width - 120f, 32f),
            "ADMIN PANEL", _titleStyle);
        GUI.Label(new Rect(header.x + 24f, header.y + 33f, header.width - 120f, 16f),
            "ATLYSS  |  ADMINCMDS V2", _subtitleStyle);

        if (DrawCloseButton(new Rect(r.x + r.width - 42f, r.y + 12f, 30f, 30f)))
        {
            Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Draws its own background and glyph, then lays an invisible GUI.Button over the same rect to
    /// catch the click.
    /// </summary>
    private static bool DrawCloseButton(Rect r)
    {
        bool hover = r.Contains(Event.current.mousePosition);
        Fill(r, hover ? Danger : new Color(0.1f, 0.08f, 0.05f, 1f));
        Frame(r, hover ? GoldBright : Bronze, 1f);
        GUI.Label(r, "×", hover ? _closeHoverStyle : _closeStyle);
        return GUI.Button(r, GUIContent.none, GUIStyle.none);
    }

    /// <summary>
    /// This order defines the tab indices used by _tab, IsTabEnabled, GetTabTooltip and the switch
    /// in DrawWindow. Reordering it means changing all four together.
    /// </summary>
    private static readonly string[] TabNames =
        { "PLAYER", "MOVEMENT", "STATS", "PLAYERS", "BANLIST", "TOOLS", "HELP" };

    private static bool IsTabEnabled(int index)
    {
        switch (index)
        {
            // Player, movement: only your own character.
            case 0:
            case 1:
                return IsHost;
            // Players: multiplayer host only.
            case 3:
                return IsMultiplayerHost;
            // Banlist: host only.
            case 4:
                return IsHost;
            default:
                return true;
        }
    }

    /// <summary>
    /// Only tabs that can be disabled have text. A null return makes DrawTooltip draw nothing.
    /// </summary>
    private static string GetTabTooltip(int index)
    {
        switch (index)
        {
            case 0:
            case 1:
                return "Only available as host of your own lobby.";
            case 3:
                return "Only available in multiplayer as host.";
            case 4:
                return "Only available as host.";
            default:
                return null;
        }
    }

    // Player, movement: your own character only.
    // Players: multiplayer host. Banlist: host. Stats, tools, help: always.
    private static void DrawTabs(Rect area)
    {
        // Seven tabs share the width with 6-unit gaps between them. In a 652-wide strip that is
        // (652 − 36) / 7 = 88 units per tab.
        float tabWidth = (area.width - 6f * (TabNames.Length - 1)) / TabNames.Length;
        for (int i = 0; i < TabNames.Length; i++)
        {
            Rect tab = new Rect(area.x + i * (tabWidth + 6f), area.y, tabWidth, area.height);
            bool enabled = IsTabEnabled(i);
            bool active = i == _tab;
            bool hover = tab.Contains(Event.current.mousePosition);

            // Disabled tabs get no GUI.Button, so clicking them does nothing. Hovering only sets
            // the tooltip.
            if (!enabled)
            {
                Fill(tab, new Color(0.08f, 0.07f, 0.055f, 0.85f));
                Frame(tab, new Color(0.22f, 0.18f, 0.12f, 1f), 1f);
                GUI.Label(tab, TabNames[i], _tabDisabledStyle);

                if (hover)
                {
                    _tooltip = GetTabTooltip(i);
                }
            }
            else
            {
                if (active)
                {
                    Fill(tab, new Color(0.2f, 0.15f, 0.08f, 0.95f));
                    Frame(tab, new Color(0.5f, 0.38f, 0.18f, 1f), 1f);
                    Fill(new Rect(tab.x + 1f, tab.y + tab.height - 3f, tab.width - 2f, 2f), GoldBright);
                }
                else if (hover)
                {
                    Fill(tab, new Color(0.13f, 0.1f, 0.06f, 0.9f));
                    Frame(tab, Bronze, 1f);
                }

                GUI.Label(tab, TabNames[i], active ? _tabActiveStyle : _tabStyle);
                // Dropping keyboard focus keeps a text field on the old tab from holding focus
                // after the switch.
                if (GUI.Button(tab, GUIContent.none, GUIStyle.none))
                {
                    _tab = i;
                    GUI.FocusControl(null);
                }
            }
        }
    }

    /// <summary>
    /// Shows the last SetStatus message for 6 seconds of real time (unaffected by time scale), then
    /// falls back to the hint in muted style. Green or red depends on _statusSuccess.
    /// </summary>
    private static void DrawFooter(Rect r)
    {
        Rect footer = new Rect(r.x + 3f, r.y + r.height - 35f, r.width - 6f, 32f);
        Fill(footer, FooterBg);
        Fill(new Rect(footer.x, footer.y, footer.width, 1f), Bronze);

        string message = string.IsNullOrEmpty(_statusText) || Time.realtimeSinceStartup - _statusTime >= 6f
            ? "Drag the title bar to move   |   /menu to close"
            : _statusText;
        GUIStyle style = string.IsNullOrEmpty(_statusText) || Time.realtimeSinceStartup - _statusTime >= 6f
            ? _mutedStyle
            : (_statusSuccess ? _statusOkStyle : _statusErrStyle);

        GUI.Label(new Rect(footer.x + 12f, footer.y, footer.width - 120f, footer.height), message, style);
        // The version label takes the right 100 units, beyond the message's width − 120.
        GUI.Label(new Rect(footer.x + footer.width - 100f, footer.y, 88f, footer.height),
            "v" + PluginInfo.PLUGIN_VERSION, _mutedCenterStyle);
    }

    private static void DrawTooltip()
    {
        // Paints only on Repaint, so layout and input events skip it. Draw clears _tooltip at the
        // start of every event.
        if (string.IsNullOrEmpty(_tooltip) || Event.current.type != EventType.Repaint)
        {
            return;
        }

        GUIContent content = new GUIContent(_tooltip);
        Vector2 size = _tooltipStyle.CalcSize(content);
        Vector2 mouse = Event.current.mousePosition;
        // Placed below and to the right of the cursor, with 8 units of horizontal and 5 of
        // vertical padding around the measured text.
        Rect tooltipRect = new Rect(mouse.x + 14f, mouse.y + 18f, size.x + 16f, size.y + 10f);

        // Pushed left so it stays 4 units inside the canvas's right edge.
        if (tooltipRect.xMax > _virtualWidth - 4f)
        {
            tooltipRect.x = _virtualWidth - tooltipRect.width - 4f;
        }

        // Near the bottom it flips above the cursor instead of sliding up.
        if (tooltipRect.yMax > _virtualHeight - 4f)
        {
            tooltipRect.y = mouse.y - tooltipRect.height - 10f;
        }

        Fill(tooltipRect, new Color(0.04f, 0.035f, 0.028f, 0.98f));
        Frame(tooltipRect, Gold, 1f);
        GUI.Label(new Rect(tooltipRect.x + 8f, tooltipRect.y + 5f, size.x, size.y),
            _tooltip, _tooltipStyle);
    }

    // ---------------- PLAYER ----------------

    private static void DrawPlayerTab(Rect area)
    {
        if (!IsHost)
        {
            DrawDisabledMessage(area, "Only available as host of your own lobby.");
            return;
        }

        // Each component is fetched with a null check and shown as 0 or n/a, so the tab still
        // draws before stats or inventory exist.
        Player player = ChatPatch.LocalPlayer;
        PlayerStats stats = player != null ? player._pStats : null;
        PlayerInventory inventory = player != null ? player._pInventory : null;
        StatusEntity status = player != null ? player._statusEntity : null;

        int maxHealth = stats != null ? stats._statStruct._maxHealth : 0;
        int maxMana = stats != null ? stats._statStruct._maxMana : 0;
        int maxStamina = stats != null ? stats._statStruct._maxStamina : 0;
        int currentHealth = status != null ? status._currentHealth : 0;
        int currentMana = status != null ? status._currentMana : 0;
        int currentStamina = status != null ? status._currentStamina : 0;

        float y = area.y;
        float barGap = 8f;
        // Three equal bars with two 8-unit gaps: (652 − 16) / 3 = 212 units each.
        float barWidth = (area.width - barGap * 2f) / 3f;
        DrawVital(new Rect(area.x, y, barWidth, 22f), "HP", currentHealth, maxHealth, HealthColor);
        DrawVital(new Rect(area.x + barWidth + barGap, y, barWidth, 22f), "MP", currentMana, maxMana, ManaColor);
        DrawVital(new Rect(area.x + (barWidth + barGap) * 2f, y, barWidth, 22f), "ST", currentStamina, maxStamina, StaminaColor);
        y += 32f;

        float half = (area.width - 10f) * 0.5f;
        if (DrawButton(new Rect(area.x, y, half, 36f), "FULL RESTORE"))
        {
            string message;
            bool ok = ChatPatch.TryHeal(out message);
            SetStatus(message, ok);
        }
        // The extra true draws this button in the danger colors.
        if (DrawButton(new Rect(area.x + half + 10f, y, half, 36f), "DIE", true))
        {
            string message;
            bool ok = ChatPatch.TryKill(out message);
            SetStatus(message, ok);
        }
        y += 46f;

        GUI.Label(new Rect(area.x, y, 150f, 18f), "PARAMETER", _sectionStyle);
        GUI.Label(new Rect(area.x + 155f, y, 110f, 18f), "CURRENT", _sectionStyle);
        GUI.Label(new Rect(area.x + 270f, y, 120f, 18f), "NEW", _sectionStyle);
        y += 21f;

        // Each DrawFieldRow returns the y of the next row, 34 units lower. The headers end at 99,
        // so the fifth row ends at 269, just above the fixed 272 used for the saved-character
        // line.
        y = DrawFieldRow(area.x, y, area.width, "Level",
            stats != null ? stats._currentLevel.ToString() : "n/a", ref _levelInput,
            "Set", ApplyLevel);
        y = DrawFieldRow(area.x, y, area.width, "Experience",
            stats != null ? stats._currentExp.ToString() : "n/a", ref _expInput,
            "Set", ApplyExperience);
        y = DrawFieldRow(area.x, y, area.width, "Attribute Points",
            stats != null ? stats._currentAttributePoints.ToString() : "n/a", ref _attrInput,
            "Set", ApplyAttributePoints, "Add", AddAttributePoints);
        y = DrawFieldRow(area.x, y, area.width, "Skill Points",
            stats != null ? stats._currentSkillPoints.ToString() : "n/a", ref _skillInput,
            "Set", ApplySkillPoints);
        DrawFieldRow(area.x, y, area.width, "Money",
            inventory != null ? inventory._heldCurrency.ToString() : "n/a", ref _moneyInput,
            "Set", ApplyMoney);

        // Keys are compared ignoring case. If either key is empty, they never count as matching.
        string savedKey = AdminSettings.SavedCharacterKey;
        string currentKey = AdminSettings.CurrentCharacterKey;
        bool savedMatches = !string.IsNullOrEmpty(savedKey) && !string.IsNullOrEmpty(currentKey)
            && string.Equals(savedKey, currentKey, StringComparison.OrdinalIgnoreCase);

        // Three cases: nothing saved; saved for the active character, shown with the nickname, or
        // the key if the nickname is empty; or saved for some other character.
        string savedFor;
        if (string.IsNullOrEmpty(savedKey)) savedFor = "Saved for: none";
        else if (savedMatches)
        {
            string currentName = player != null && !string.IsNullOrEmpty(player._nickname)
                ? player._nickname : savedKey;
            savedFor = "Saved for: " + currentName + " (" + savedKey + ") active";
        }
        else savedFor = "Saved for: " + savedKey + " (other character)";

        GUI.Label(new Rect(area.x, area.y + 272f, area.width, 18f), savedFor,
            savedMatches ? _statusOkStyle : _mutedStyle);

        if (DrawButton(new Rect(area.x, area.y + 292f, 230f, 26f), "Save for this character"))
        {
            bool saved = AdminSettings.SaveCurrentCharacter(player);
            SetStatus(saved ? "Stats saved for this character" : "Failed to save stats", saved);
        }
        if (DrawButton(new Rect(area.x + 240f, area.y + 292f, 200f, 26f), "Reset saved stats", true))
        {
            // Inputs are re-read after the reset so the fields show the character's new values
            // rather than old typed text.
            AdminSettings.Reset(player);
            SyncInputsFromPlayer();
            SetStatus("Saved stats reset to defaults", true);
        }

        GUI.Label(new Rect(area.x, area.y + 324f, area.width, 18f),
            "All actions duplicate chat commands (/help).", _mutedStyle);
    }

    /// <summary>
    /// Lays out one row: label, current value, a digits-only field, and one or two buttons anchored
    /// to the right. The field runs before the buttons, so an action reads the static input already
    /// filtered this event. With two buttons, both are 120 wide from width − 248 (404 and 532 in a
    /// 652-wide row); with one, it is 128 wide in the last 128 units.
    /// </summary>
    private static float DrawFieldRow(float x, float y, float width, string label, string current,
        ref string input, string actionLabel, Action action, string action2Label = null, Action action2 = null)
    {
        GUI.Label(new Rect(x, y, 150f, RowHeight), label, _labelStyle);
        GUI.Label(new Rect(x + 155f, y, 110f, RowHeight), current, _valueStyle);

        input = DrawIntField(new Rect(x + 270f, y + 1f, 120f, 26f), input);

        bool two = action2 != null;
        float actionWidth = two ? 120f : 128f;
        float actionX = x + width - (two ? 248f : 128f);
        if (DrawButton(new Rect(actionX, y, actionWidth, RowHeight), actionLabel)) action();
        if (two && DrawButton(new Rect(actionX + 128f, y, 120f, RowHeight), action2Label)) action2();

        return y + RowHeight + 6f;
    }

    // ---------------- MOVEMENT ----------------

    private static void DrawMovementTab(Rect area)
    {
        if (!IsHost)
        {
            DrawDisabledMessage(area, "Only available as host of your own lobby.");
            return;
        }

        // The slider gets the area width minus 260, which is 392 units here. The Apply and Reset
        // buttons sit in the right 250.
        float y = area.y;

        GUI.Label(new Rect(area.x, y, 300f, 20f), "MOVEMENT SPEED", _sectionStyle);
        GUI.Label(new Rect(area.x + 300f, y, area.width - 300f, 20f),
            "x" + _speed.ToString("0.0"), _valueStyle);
        y += 24f;

        float sliderWidth = area.width - 260f;
        // Slider output is rounded to tenths, so a raw 1.34 becomes 1.3. Neighbouring tenths
        // differ by 0.1, so the 0.05 threshold only counts a real step. That keeps auto-apply from
        // firing on every repaint.
        float newSpeed = Mathf.Round(DrawSlider(new Rect(area.x, y, sliderWidth, 26f),
            _speed, 0.1f, 5f) * 10f) / 10f;
        bool speedChanged = Mathf.Abs(newSpeed - _speed) >= 0.05f;
        _speed = newSpeed;
        if (DrawButton(new Rect(area.x + area.width - 250f, y, 120f, 26f), "Apply")) ApplySpeed();
        if (DrawButton(new Rect(area.x + area.width - 122f, y, 120f, 26f), "Reset"))
        {
            _speed = 1f;
            ApplySpeed();
        }

        // While dragging with auto-apply on, ChatPatch is called once for each tenth the value
        // moves.
        if (speedChanged && _autoApplySpeed) ApplySpeed();
        y += 36f;

        _autoApplySpeed = DrawToggle(new Rect(area.x, y, area.width - 10f, 24f),
            _autoApplySpeed, "Apply instantly while dragging");
        y += 36f;

        GUI.Label(new Rect(area.x, y, 300f, 20f), "MAX JUMPS", _sectionStyle);
        GUI.Label(new Rect(area.x + 300f, y, area.width - 300f, 20f),
            Mathf.RoundToInt(_maxJumps).ToString(), _valueStyle);
        y += 24f;

        // Jumps snap to whole numbers from 1 to 10. _maxJumps is a float only because DrawSlider
        // works with floats.
        int newJumps = Mathf.Clamp(Mathf.RoundToInt(DrawSlider(new Rect(area.x, y, sliderWidth, 26f),
            _maxJumps, 1f, 10f)), 1, 10);
        bool jumpsChanged = newJumps != Mathf.RoundToInt(_maxJumps);
        _maxJumps = newJumps;
        if (DrawButton(new Rect(area.x + area.width - 250f, y, 120f, 26f), "Apply")) ApplyJumps();
        if (DrawButton(new Rect(area.x + area.width - 122f, y, 120f, 26f), "Reset"))
        {
            // The reset values here (2 jumps, 0.65 s dash, ×1 speed) match the field initializers.
            _maxJumps = 2f;
            ApplyJumps();
        }

        if (jumpsChanged && _autoApplyJumps) ApplyJumps();
        y += 36f;

        _autoApplyJumps = DrawToggle(new Rect(area.x, y, area.width - 10f, 24f),
            _autoApplyJumps, "Apply instantly while dragging");
        y += 36f;

        GUI.Label(new Rect(area.x, y, 300f, 20f), "DASH COOLDOWN", _sectionStyle);
        GUI.Label(new Rect(area.x + 300f, y, area.width - 300f, 20f),
            _dashCooldown.ToString("0.00") + "s", _valueStyle);
        y += 24f;

        // The dash cooldown snaps to 0.05 s steps: 0.67 × 20 = 13.4, rounded to 13, which gives
        // 0.65. It has no auto-apply and only changes the game on Apply or Reset.
        _dashCooldown = Mathf.Round(DrawSlider(new Rect(area.x, y, sliderWidth, 26f),
            _dashCooldown, 0f, 5f) * 20f) / 20f;
        if (DrawButton(new Rect(area.x + area.width - 250f, y, 120f, 26f), "Apply")) ApplyDashCooldown();
        if (DrawButton(new Rect(area.x + area.width - 122f, y, 120f, 26f), "Reset"))
        {
            _dashCooldown = 0.65f;
            ApplyDashCooldown();
        }
        y += 42f;

        // Applies all three in turn. Each one sets the status, so the footer ends up showing the
        // dash result.
        if (DrawButton(new Rect(area.x, y, 290f, 30f), "Reset speed, jumps and dash"))
        {
            _speed = 1f;
            _maxJumps = 2f;
            _dashCooldown = 0.65f;
            ApplySpeed();
            ApplyJumps();
            ApplyDashCooldown();
        }
    }

    // ---------------- STATS ----------------

    private static void DrawStatsTab(Rect area)
    {
        // A read-only view rebuilt on every draw. It has no host gate, so any player sees their
        // own numbers here.
        Player player = ChatPatch.LocalPlayer;
        if (player == null)
        {
            GUI.Label(area, "Player not found. Enter the game first.", _centerMessageStyle);
            return;
        }

        PlayerStats stats = player._pStats;
        StatusEntity status = player._statusEntity;
        PlayerMove move = player._pMove;
        PlayerInventory inventory = player._pInventory;

        if (DrawButton(new Rect(area.x, area.y, 210f, 26f), "Send stats to chat"))
        {
            string message;
            bool ok = ChatPatch.TrySendDebugStats(out message);
            SetStatus(message, ok);
        }
        GUI.Label(new Rect(area.x + 220f, area.y, area.width - 220f, 26f),
            "Values update in real time", _mutedStyle);

        // Two columns of (652 − 16) / 2 = 318 units. Each StatLine moves its own column's y down
        // by 20.
        float gap = 16f;
        float colWidth = (area.width - gap) * 0.5f;
        float leftX = area.x;
        float rightX = area.x + colWidth + gap;
        float leftY = area.y + 36f;
        float rightY = leftY;

        GUI.Label(new Rect(leftX, leftY, colWidth, 20f), "PLAYER", _sectionStyle);
        leftY += 22f;
        StatLine(leftX, ref leftY, colWidth, "Level",
            stats != null ? stats._currentLevel.ToString() : "n/a");
        StatLine(leftX, ref leftY, colWidth, "Experience",
            stats != null ? stats._currentExp.ToString() : "n/a");
        StatLine(leftX, ref leftY, colWidth, "Attribute Points",
            stats != null ? stats._currentAttributePoints.ToString() : "n/a");
        StatLine(leftX, ref leftY, colWidth, "Skill Points",
            stats != null ? stats._currentSkillPoints.ToString() : "n/a");
        StatLine(leftX, ref leftY, colWidth, "Money",
            inventory != null ? inventory._heldCurrency.ToString() : "n/a");

        GUI.Label(new Rect(leftX, leftY, colWidth, 20f), "STATUS", _sectionStyle);
        leftY += 22f;
        int maxHealth = stats != null ? stats._statStruct._maxHealth : 0;
        int maxMana = stats != null ? stats._statStruct._maxMana : 0;
        int maxStamina = stats != null ? stats._statStruct._maxStamina : 0;
        StatLine(leftX, ref leftY, colWidth, "Health",
            FormatPair(status != null ? status._currentHealth : 0, maxHealth));
        StatLine(leftX, ref leftY, colWidth, "Mana",
            FormatPair(status != null ? status._currentMana : 0, maxMana));
        StatLine(leftX, ref leftY, colWidth, "Stamina",
            FormatPair(status != null ? status._currentStamina : 0, maxStamina));

        GUI.Label(new Rect(leftX, leftY, colWidth, 20f), "MOVEMENT", _sectionStyle);
        leftY += 22f;
        float baseSpeed = ChatPatch.BaseMoveSpeed;
        StatLine(leftX, ref leftY, colWidth, "Speed",
            move != null ? move._movSpeed.ToString("0.##") : "n/a");
        // Uses the same ratio as SyncInputsFromPlayer, but without the 0.1–5 clamp, so values
        // outside the slider range show as they are.
        StatLine(leftX, ref leftY, colWidth, "Multiplier",
            move != null && baseSpeed > 0.01f
                ? (move._movSpeed / baseSpeed).ToString("0.0") + "x" : "n/a");
        StatLine(leftX, ref leftY, colWidth, "Jumps",
            move != null ? move._currentJumps.ToString() + " / " + move._maxJumps.ToString() : "n/a");
        StatLine(leftX, ref leftY, colWidth, "Dash Cooldown",
            ChatPatch.GetDashCooldown().ToString("0.00") + "s");

        GUI.Label(new Rect(rightX, rightY, colWidth, 20f), "COMBAT STATS", _sectionStyle);
        rightY += 22f;
        // Without stats only the section headings are drawn, and the RESISTANCES heading moves up
        // to follow directly.
        if (stats != null)
        {
            StatStruct s = stats._statStruct;
            StatLine(rightX, ref rightY, colWidth, "Attack", s._attackPower.ToString());
            StatLine(rightX, ref rightY, colWidth, "Magic", s._magicPower.ToString());
            StatLine(rightX, ref rightY, colWidth, "Dexterity", s._dexPower.ToString());
            StatLine(rightX, ref rightY, colWidth, "Defense", s._defense.ToString());
            StatLine(rightX, ref rightY, colWidth, "Magic Defense", s._magicDefense.ToString());
            StatLine(rightX, ref rightY, colWidth, "Evasion", s._evasion.ToString("0.##"));
            StatLine(rightX, ref rightY, colWidth, "Crit", s._criticalRate.ToString("0.##"));
            StatLine(rightX, ref rightY, colWidth, "Magic Crit", s._magicCriticalRate.ToString("0.##"));
        }

        GUI.Label(new Rect(rightX, rightY, colWidth, 20f), "RESISTANCES", _sectionStyle);
        rightY += 22f;
        if (stats != null)
        {
            StatStruct s = stats._statStruct;
            StatLine(rightX, ref rightY, colWidth, "Fire", s._fireResist.ToString());
            StatLine(rightX, ref rightY, colWidth, "Water", s._waterResist.ToString());
            StatLine(rightX, ref rightY, colWidth, "Nature", s._natureResist.ToString());
            StatLine(rightX, ref rightY, colWidth, "Earth", s._earthResist.ToString());
            StatLine(rightX, ref rightY, colWidth, "Holy", s._holyResist.ToString());
            StatLine(rightX, ref rightY, colWidth, "Shadow", s._shadowResist.ToString());
        }
    }

    // ---------------- PLAYERS ----------------

    private static void DrawPlayersTab(Rect area)
    {
        if (!IsMultiplayerHost)
        {
            DrawDisabledMessage(area, "Only available in multiplayer as host.");
            return;
        }

        // Auto-refreshes every 2 seconds of real time. _playersRefreshTime starts at −100, so the
        // first draw scans at once.
        if (Time.realtimeSinceStartup - _playersRefreshTime > 2f) RefreshPlayers();

        if (DrawButton(new Rect(area.x, area.y, 120f, 26f), "Refresh"))
        {
            RefreshPlayers();
            SetStatus("Player list refreshed", true);
        }
        GUI.Label(new Rect(area.x + 130f, area.y, 240f, 26f),
            _players.Count.ToString() + (_players.Count == 1 ? " player" : " players"), _mutedStyle);
        GUI.Label(new Rect(area.x + area.width - 260f, area.y, 260f, 26f),
            "Kick and ban require host", _mutedCenterStyle);

        // The list fills the rest of the area: 352 − 34 = 318 units.
        Rect list = new Rect(area.x, area.y + 34f, area.width, area.height - 34f);
        Fill(list, new Color(0.025f, 0.022f, 0.018f, 0.92f));
        Frame(list, new Color(0.35f, 0.27f, 0.15f, 1f), 1f);

        float rowHeight = 46f;
        // Content height is at least the visible height, so few rows leave the scrollbar idle.
        // Each row takes 52 units, so 8 players need 8 × 52 + 10 = 426, which is more than 316 and
        // scrolls.
        float scrollHeight = Mathf.Max(list.height - 2f, _players.Count * (rowHeight + 6f) + 10f);
        Rect scroll = new Rect(0f, 0f, list.width - 18f, scrollHeight);
        _playersScroll = GUI.BeginScrollView(list, _playersScroll, scroll, false, true);

        float rowY = 6f;
        if (_players.Count == 0)
        {
            GUI.Label(new Rect(8f, rowY + 8f, scroll.width - 16f, 22f), "No players found.", _mutedStyle);
        }

        Player local = ChatPatch.LocalPlayer;
        // A Unity object destroyed since the last refresh compares equal to null. Such rows are
        // skipped and rowY does not advance, so they leave no gap.
        for (int i = 0; i < _players.Count; i++)
        {
            Player target = _players[i];
            if (target == null) continue;

            Rect row = new Rect(6f, rowY, scroll.width - 12f, rowHeight);
            Fill(row, new Color(0.095f, 0.075f, 0.052f, 1f));
            Frame(row, Bronze, 1f);

            // The nickname is cut to 16 characters before the (You) and [Host] tags are added.
            string nameText = Shorten(target._nickname, 16);
            if (target == local) nameText += "  (You)";
            if (target._isHostPlayer) nameText += "  [Host]";

            PlayerStats stats = target._pStats;
            int level = stats != null ? stats._currentLevel : 0;
            string map = string.IsNullOrEmpty(target._mapName) ? "Unknown" : Shorten(target._mapName, 18);
            // Mirror sets connectionToClient on the server side. −1 is shown when a player has
            // none.
            int connectionId = target.connectionToClient != null
                ? target.connectionToClient.connectionId : -1;

            GUI.Label(new Rect(row.x + 10f, row.y, 200f, row.height), nameText, _labelStyle);
            GUI.Label(new Rect(row.x + 215f, row.y, 225f, row.height),
                "Lv " + level.ToString() + "  |  " + map + "  |  ID " + connectionId.ToString(), _mutedStyle);

            // Kick and Ban are drawn disabled for yourself and for hosts. TryKickPlayer and
            // TryBanPlayer repeat the same refusal.
            bool canModerate = target != local && !target._isHostPlayer;
            if (DrawButton(new Rect(row.x + row.width - 176f, row.y + 8f, 80f, 28f),
                "Kick", false, canModerate)) KickPlayer(target);
            if (DrawButton(new Rect(row.x + row.width - 88f, row.y + 8f, 80f, 28f),
                "Ban", true, canModerate)) BanPlayer(target);

            rowY += rowHeight + 6f;
        }

        GUI.EndScrollView();
    }

    /// <summary>
    /// Matches the shape of ChatPatch's Try methods, so DrawToolsTab can pass them as method
    /// groups.
    /// </summary>
    private delegate bool ToolAction(out string message);

    /// <summary>
    /// Runs one tool action and posts its message and result to the footer.
    /// </summary>
    private static void RunTool(ToolAction action)
    {
        string message;
        bool ok = action(out message);
        SetStatus(message, ok);
    }

    // ---------------- BANLIST ----------------

    private static void DrawBanlistTab(Rect area)
    {
        if (!IsHost)
        {
            DrawDisabledMessage(area, "Only available as host.");
            return;
        }

        // Fetched on every draw, so adds and removes show on the next event. The Refresh button
        // below therefore only posts a status message.
        List<AdminBans.BanEntry> entries = AdminBans.GetEntries();

        GUI.Label(new Rect(area.x, area.y, 300f, 20f), "BANNED PLAYERS", _sectionStyle);
        GUI.Label(new Rect(area.x + 300f, area.y, area.width - 300f, 20f),
            entries.Count.ToString() + (entries.Count == 1 ? " entry" : " entries"), _valueStyle);

        float y = area.y + RowHeight;
        // The SteamID box accepts up to 20 characters and the nickname box up to 24. Neither is
        // limited to digits here; AdminBans.Add returns its own message on bad input.
        _banSteamIdInput = DrawTextField(new Rect(area.x, y, 230f, 26f), _banSteamIdInput, 20);
        _banNicknameInput = DrawTextField(new Rect(area.x + 238f, y, 170f, 26f), _banNicknameInput, 24);
        if (DrawButton(new Rect(area.x + 416f, y, 100f, 26f), "Add Ban"))
        {
            string banMessage;
            bool ok = AdminBans.Add(_banSteamIdInput, _banNicknameInput, out banMessage);
            SetStatus(banMessage, ok);
            // The inputs are cleared only on success, so a rejected entry stays in place for
            // correction.
            if (ok)
            {
                _banSteamIdInput = string.Empty;
                _banNicknameInput = string.Empty;
            }
        }
        if (DrawButton(new Rect(area.x + 524f, y, 100f, 26f), "Refresh"))
        {
            SetStatus("Banlist refreshed", true);
        }
        y += 34f;

        GUI.Label(new Rect(area.x, y, area.width, 18f),
            "SteamID64 and optional nickname. Existing IDs are updated.", _mutedStyle);
        y += 24f;

        // The list starts 86 units down (28 + 34 + 24) and takes the remaining 352 − 86 = 266
        // units.
        Rect list = new Rect(area.x, y, area.width, area.height - (y - area.y));
        Fill(list, new Color(0.025f, 0.022f, 0.018f, 0.92f));
        Frame(list, new Color(0.35f, 0.27f, 0.15f, 1f), 1f);

        float rowHeight = 40f;
        float scrollHeight = Mathf.Max(list.height - 2f, entries.Count * (rowHeight + 6f) + 10f);
        Rect scroll = new Rect(0f, 0f, list.width - 18f, scrollHeight);
        _bansScroll = GUI.BeginScrollView(list, _bansScroll, scroll, false, true);

        float rowY = 6f;
        if (entries.Count == 0)
        {
            GUI.Label(new Rect(8f, rowY + 8f, scroll.width - 16f, 22f),
                "No banned players.", _mutedStyle);
        }

        for (int i = 0; i < entries.Count; i++)
        {
            AdminBans.BanEntry entry = entries[i];
            Rect row = new Rect(6f, rowY, scroll.width - 12f, rowHeight);
            Fill(row, new Color(0.095f, 0.075f, 0.052f, 1f));
            Frame(row, Bronze, 1f);

            // Nickname on the left and SteamID beside it, both as AdminBans stores them. Unban
            // passes the SteamId.
            GUI.Label(new Rect(row.x + 10f, row.y, 220f, row.height), entry.Nickname, _labelStyle);
            GUI.Label(new Rect(row.x + 235f, row.y, 250f, row.height), entry.SteamId, _mutedStyle);

            if (DrawButton(new Rect(row.x + row.width - 110f, row.y + 6f, 100f, 28f), "Unban"))
            {
                string message;
                bool ok = AdminBans.Remove(entry.SteamId, out message);
                SetStatus(message, ok);
            }

            rowY += rowHeight + 6f;
        }

        GUI.EndScrollView();
    }

    // ---------------- TOOLS ----------------

    private static void DrawToolsTab(Rect area)
    {
        float y = area.y;

        GUI.Label(new Rect(area.x, y, area.width, 20f), "ADMIN TOOLS", _sectionStyle);
        y += RowHeight;

        float gap = 10f;
        float half = (area.width - gap) * 0.5f;

        // These four buttons are always enabled. Any refusal comes back as the message from the
        // ChatPatch method.
        if (DrawButton(new Rect(area.x, y, half, 34f), "Respawn"))
            RunTool(ChatPatch.TryRespawn);
        if (DrawButton(new Rect(area.x + half + gap, y, half, 34f), "Return to Recall"))
            RunTool(ChatPatch.TryReturnToRecall);
        y += 44f;

        if (DrawButton(new Rect(area.x, y, half, 34f), "Teleport to Party Leader"))
            RunTool(ChatPatch.TryTeleportToLeader);
        if (DrawButton(new Rect(area.x + half + gap, y, half, 34f), "Print Position to Chat"))
            RunTool(ChatPatch.TryPrintPosition);
        y += 44f;

        // For non-hosts these two are drawn disabled and DrawButton returns false, so they cannot
        // fire.
        if (DrawButton(new Rect(area.x, y, half, 34f), "Heal All Players", false, IsHost))
            RunTool(ChatPatch.TryHealAll);
        if (DrawButton(new Rect(area.x + half + gap, y, half, 34f), "Clear Ban List", true, IsHost))
            RunTool(ChatPatch.TryClearBans);
        y += 50f;

        if (IsHost)
        {
            // Reads the flag, draws it, and calls ToggleGodMode only when the click changed the
            // drawn value, so one click flips it once.
            bool god = AdminCheats.GodMode;
            bool newGod = DrawToggle(new Rect(area.x, y, area.width, 24f), god,
                "God Mode (host only, temporary damage immunity)");
            if (newGod != god) AdminCheats.ToggleGodMode();
        }
        else
        {
            GUI.Label(new Rect(area.x, y, area.width, 24f), "God Mode (host only)", _mutedStyle);
        }
        y += 30f;

        AtlyssNetworkManager manager = AtlyssNetworkManager._current;
        // Read from the network manager's own list. It shows 0 when the manager or the list is
        // missing.
        int bannedCount = manager != null && manager._bannedClientList != null
            ? manager._bannedClientList.Count : 0;
        GUI.Label(new Rect(area.x, y, area.width, 20f),
            IsHost ? "Host tools are enabled" : "Host tools are only available as host", _mutedStyle);
        y += 22f;
        GUI.Label(new Rect(area.x, y, area.width, 20f),
            "Banned clients: " + bannedCount.ToString(), _mutedStyle);
        y += 22f;
        GUI.Label(new Rect(area.x, y, area.width, 20f),
            "Individual kick and ban actions are in the PLAYERS tab.", _mutedStyle);
    }

    // ---------------- HELP ----------------

    private sealed class HelpEntry
    {
        /// <summary>
        /// A plain display pair: the command text as typed in chat and its description.
        /// </summary>
        public readonly string Command;
        public readonly string Description;

        public HelpEntry(string command, string description)
        {
            Command = command;
            Description = description;
        }
    }

    /// <summary>
    /// This is a literal table, so adding a chat command does not add a row here by itself.
    /// </summary>
    private static readonly HelpEntry[] HelpEntries = new[]
    {
        new HelpEntry("/kill, /die, /r, /reset", "Kill your character (works in any zone)"),
        new HelpEntry("/givepoints <amount>", "Add attribute points"),
        new HelpEntry("/setpoints <amount>", "Set attribute points"),
        new HelpEntry("/setexp <amount>", "Set experience"),
        new HelpEntry("/setlevel <level>", "Set level"),
        new HelpEntry("/setskillpoints <amount>", "Set skill points"),
        new HelpEntry("/setmoney <amount>", "Set money"),
        new HelpEntry("/speed <multiplier>", "Speed multiplier (0.1-5.0)"),
        new HelpEntry("/maxjumps <number>", "Max jumps (1-10)"),
        new HelpEntry("/heal", "Restore health, mana and stamina"),
        new HelpEntry("/hp <amount>, /sethp <amount>", "Set current health"),
        new HelpEntry("/debugstats", "Send stats to chat"),
        new HelpEntry("/menu", "Open or close this panel"),
        new HelpEntry("/respawn", "Respawn your character"),
        new HelpEntry("/healall", "Heal all players (host only)"),
        new HelpEntry("/clearbans", "Clear the host ban list (host only)"),
        new HelpEntry("/ban <player>", "Ban a player by name (host only)"),
        new HelpEntry("/unban <steamID64>", "Remove a SteamID64 from the ban list (host only)"),
        new HelpEntry("/pos", "Print your position to chat"),
        new HelpEntry("/god", "Toggle god mode (host only)"),
        new HelpEntry("/help, /commands", "Show command list in chat"),
    };

    /// <summary>
    /// Content height for the 21 entries is 34 + 21 × 24 + 6 = 544 units inside a 312-unit view, so
    /// the list scrolls.
    /// </summary>
    private static void DrawHelpTab(Rect area)
    {
        // Leaves 40 units at the bottom for the Send help button.
        Rect list = new Rect(area.x, area.y, area.width, area.height - 40f);
        Fill(list, new Color(0.025f, 0.022f, 0.018f, 0.92f));
        Frame(list, new Color(0.35f, 0.27f, 0.15f, 1f), 1f);

        float rowHeight = 24f;
        float scrollHeight = 34f + HelpEntries.Length * rowHeight + 6f;
        Rect scroll = new Rect(0f, 0f, list.width - 18f, scrollHeight);
        _helpScroll = GUI.BeginScrollView(list, _helpScroll, scroll, false, true);

        float rowY = 4f;
        GUI.Label(new Rect(8f, rowY, scroll.width - 16f, 20f),
            "ALL COMMANDS ALSO WORK IN CHAT", _sectionStyle);
        rowY += 26f;

        for (int i = 0; i < HelpEntries.Length; i++)
        {
            HelpEntry entry = HelpEntries[i];
            GUI.Label(new Rect(8f, rowY, 172f, 20f), entry.Command, _helpCommandStyle);
            GUI.Label(new Rect(184f, rowY, scroll.width - 192f, 20f), entry.Description, _helpDescStyle);
            rowY += rowHeight;
        }
        GUI.EndScrollView();

        if (DrawButton(new Rect(area.x, area.y + area.height - 32f, 220f, 28f), "Send help to chat"))
        {
            string message;
            bool ok = ChatPatch.TrySendHelp(out message);
            SetStatus(message, ok);
        }
    }

    private static void DrawDisabledMessage(Rect area, string text)
    {
        // Centers a 44-unit-high box vertically in the area.
        Rect box = new Rect(area.x, area.y + (area.height - 44f) * 0.5f, area.width, 44f);
        Fill(box, new Color(0.035f, 0.03f, 0.024f, 0.75f));
        Frame(box, Bronze, 1f);
        GUI.Label(box, text, _centerMessageStyle);
    }

    // ---------------- player list and moderation ----------------

    private static void RefreshPlayers()
    {
        // The list is cleared first, so if the scan throws it stays empty or partial. The
        // timestamp is updated either way, which delays the next auto-refresh by 2 seconds.
        _players.Clear();

        try
        {
            // FindObjectsOfTypeAll also returns inactive objects and ones not in a scene, which is
            // why inactive ones are filtered out below.
            Player[] anyPlayers = Resources.FindObjectsOfTypeAll<Player>();
            HashSet<uint> seenNetIds = new HashSet<uint>();

            for (int i = 0; i < anyPlayers.Length; i++)
            {
                Player player = anyPlayers[i];
                if (player == null || player.gameObject == null || !player.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Players without a nickname yet are left out.
                if (string.IsNullOrEmpty(player._nickname))
                {
                    continue;
                }

                // Removes duplicates by Mirror netId. HashSet.Add returns false for an ID already
                // seen, so the first object found is kept.
                if (seenNetIds.Add(player.netId))
                {
                    _players.Add(player);
                }
            }

            _players.Sort(ComparePlayers);
        }
        catch (Exception ex)
        {
            if (DeathCommands.Log != null)
                DeathCommands.Log.LogError("AdminMenu player list error: " + ex);
        }

        _playersRefreshTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Sort order: hosts first, then the local player, then nicknames A to Z ignoring case.
    /// </summary>
    private static int ComparePlayers(Player a, Player b)
    {
        if (a._isHostPlayer != b._isHostPlayer)
        {
            return a._isHostPlayer ? -1 : 1;
        }

        bool aLocal = a == Player._mainPlayer;
        bool bLocal = b == Player._mainPlayer;
        if (aLocal != bLocal)
        {
            return aLocal ? -1 : 1;
        }

        return string.Compare(a._nickname, b._nickname, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Rescans right after the action instead of waiting for the 2-second cycle.
    /// </summary>
    private static void KickPlayer(Player target)
    {
        string message;
        bool ok = TryKickPlayer(target, out message);
        SetStatus(message, ok);
        RefreshPlayers();
    }

    private static void BanPlayer(Player target)
    {
        string message;
        bool ok = TryBanPlayer(target, out message);
        SetStatus(message, ok);
        RefreshPlayers();
    }

    // Uses the host console's own kick handler when possible, otherwise disconnects directly.
    private static bool TryKickPlayer(Player target, out string message)
    {
        // Refuses null, the local player and any host, matching the disabled buttons in the list.
        if (target == null) { message = "Player not found"; return false; }
        if (target == Player._mainPlayer || target._isHostPlayer)
        {
            message = "Cannot kick the host";
            return false;
        }

        try
        {
            string nativeMessage;
            // Tries the game's HostConsole first. When no peer entry matches, or its handler
            // throws, this falls through to disconnecting the Mirror connection directly.
            if (TryUseHostConsole(target, false, out nativeMessage))
            {
                message = nativeMessage;
                return true;
            }

            // Fallback if the host console UI is unavailable. Uses the player's connection.
            Mirror.NetworkConnectionToClient conn = target.connectionToClient;
            if (conn == null) { message = "Connection not found"; return false; }
            conn.Disconnect();
            message = "Kicked " + target._nickname;
            return true;
        }
        catch (Exception ex)
        {
            if (DeathCommands.Log != null)
                DeathCommands.Log.LogError("AdminMenu kick error: " + ex);
            message = "Kick failed";
            return false;
        }
    }

    // Adds the SteamID64 to the native ban list (same data as HostConsole) and disconnects the player.
    internal static bool TryBanPlayer(Player target, out string message)
    {
        if (target == null) { message = "Player not found"; return false; }
        if (target == Player._mainPlayer || target._isHostPlayer)
        {
            message = "Cannot ban the host";
            return false;
        }

        string storeMessage;
        // The AdminBans entry is written first. If that fails nothing else happens and its message
        // is returned. An exception in the later steps still leaves that entry stored.
        if (!AdminBans.Add(target._steamID, target._nickname, out storeMessage))
        {
            message = storeMessage;
            return false;
        }

        try
        {
            string nativeMessage;
            // When HostConsole takes the ban, the manual list update, save and disconnect below
            // are skipped.
            if (TryUseHostConsole(target, true, out nativeMessage))
            {
                message = nativeMessage;
                return true;
            }

            AtlyssNetworkManager manager = AtlyssNetworkManager._current;
            if (manager == null) { message = "Network manager not found"; return false; }

            Mirror.NetworkConnectionToClient conn = target.connectionToClient;
            BannedClientParameter record = new BannedClientParameter();
            record._characterNickname = target._nickname;
            record._steamID = target._steamID;
            // The address falls back to an empty string when the connection or its address is
            // missing.
            record._address = conn != null && conn.address != null ? conn.address : string.Empty;

            // The record is added only when no entry has the same SteamID. An empty SteamID can
            // never match, so such a record is always appended.
            if (manager._bannedClientList != null)
            {
                bool exists = false;
                for (int i = 0; i < manager._bannedClientList.Count; i++)
                {
                    BannedClientParameter existing = manager._bannedClientList[i];
                    if (existing != null && !string.IsNullOrEmpty(record._steamID)
                        && existing._steamID == record._steamID)
                    { exists = true; break; }
                }
                if (!exists) manager._bannedClientList.Add(record);
            }

            ProfileDataManager profileManager = ProfileDataManager._current;
            // Calls the profile manager's host-settings save after the list change. This is
            // skipped when there is no profile manager.
            if (profileManager != null) profileManager.Save_HostSettingsData();

            // The disconnect comes last, after the record has been added and saved.
            if (conn != null) conn.Disconnect();
            message = "Banned " + target._nickname;
            return true;
        }
        catch (Exception ex)
        {
            if (DeathCommands.Log != null)
                DeathCommands.Log.LogError("AdminMenu ban error: " + ex);
            message = "Ban failed";
            return false;
        }
    }

    // Selects the player's peer entry in the game's HostConsole and runs its ban or kick handler.
    private static bool TryUseHostConsole(Player target, bool ban, out string message)
    {
        // Returns false with a null message when the console or the player's peer entry is
        // missing. That tells the caller to use its own path.
        HostConsole hostConsole = HostConsole._current;
        HC_PeerListEntry entry = FindPeerEntry(hostConsole, target);
        if (entry == null)
        {
            message = null;
            return false;
        }

        // Kick_Peer and Ban_Peer take no player argument, so the target is set as the console's
        // selected entry first. The selection is left set afterwards.
        hostConsole._selectedPeerEntry = entry;

        try
        {
            if (ban) hostConsole.Ban_Peer();
            else hostConsole.Kick_Peer();
        }
        catch
        {
            // Fall back to the direct implementation.
            message = null;
            return false;
        }

        // Success here only means the handler returned without throwing, hence the word
        // "requested".
        message = (ban ? "Ban requested for " : "Kick requested for ") + target._nickname;
        return true;
    }

    /// <summary>
    /// Matches by object reference or, failing that, by netId. Entries with no player are skipped,
    /// and a missing console or list gives null.
    /// </summary>
    private static HC_PeerListEntry FindPeerEntry(HostConsole console, Player target)
    {
        if (console == null || console._peerListEntries == null) return null;
        for (int i = 0; i < console._peerListEntries.Count; i++)
        {
            HC_PeerListEntry entry = console._peerListEntries[i];
            if (entry == null || entry._peerPlayer == null) continue;

            if (entry._peerPlayer == target || entry._peerPlayer.netId == target.netId)
                return entry;
        }
        return null;
    }

    /// <summary>
    /// Label on the left, value in the right 100 units, then y moves down 20 for the caller's next
    /// line.
    /// </summary>
    private static void StatLine(float x, ref float y, float width, string label, string value)
    {
        GUI.Label(new Rect(x, y, width - 100f, 20f), label, _smallLabelStyle);
        GUI.Label(new Rect(x + width - 100f, y, 100f, 20f), value, _smallValueStyle);
        y += 20f;
    }

    private static string FormatPair(int current, int max) =>
        current.ToString() + " / " + max.ToString();

    /// <summary>
    /// Cuts text to maxLength including the three-dot suffix, so a 20-character name with limit 16
    /// becomes 13 characters plus "...". Null and empty strings come back unchanged.
    /// </summary>
    private static string Shorten(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text) || text.Length <= maxLength) return text;
        return text.Substring(0, Mathf.Max(0, maxLength - 3)) + "...";
    }

    private static void DrawVital(Rect r, string label, int current, int max, Color color)
    {
        Fill(r, FieldBg);
        // The fill fraction is clamped to 0–1: 150 of 200 fills 75%, overheal fills 100%, and max
        // 0 draws an empty bar.
        float value = max > 0 ? Mathf.Clamp01(current / (float)max) : 0f;
        if (value > 0f)
            Fill(new Rect(r.x + 1f, r.y + 1f, (r.width - 2f) * value, r.height - 2f),
                new Color(color.r, color.g, color.b, 0.78f));
        Frame(r, new Color(0.35f, 0.27f, 0.15f, 1f), 1f);
        GUI.Label(r, label + "  " + current.ToString() + " / " + max.ToString(), _vitalStyle);
    }

    // ---------------- actions ----------------

    private static void ApplyLevel()
    {
        int value;
        // Out-of-range numbers are clamped, not rejected: level 0 becomes 1 and 12000 becomes
        // 9999. Only text that fails to parse, such as an empty field, shows the error.
        if (!TryParseInt(_levelInput, 1, 9999, out value))
        {
            SetStatus("Enter a valid level", false);
            return;
        }
        string message;
        bool ok = ChatPatch.TrySetLevel(value, out message);
        SetStatus(message, ok);
    }

    private static void ApplyExperience()
    {
        int value;
        if (!TryParseInt(_expInput, 0, 999999999, out value))
        {
            SetStatus("Enter a valid experience value", false);
            return;
        }
        string message;
        bool ok = ChatPatch.TrySetExperience(value, out message);
        SetStatus(message, ok);
    }

    private static void ApplyAttributePoints()
    {
        int value;
        if (!TryParseInt(_attrInput, 0, 999999999, out value))
        {
            SetStatus("Enter a valid value", false);
            return;
        }
        string message;
        bool ok = ChatPatch.TrySetAttributePoints(value, out message);
        SetStatus(message, ok);
    }

    private static void AddAttributePoints()
    {
        int value;
        // Add needs at least 1, so an entered 0 adds one point.
        if (!TryParseInt(_attrInput, 1, 999999999, out value))
        {
            SetStatus("Enter a positive value", false);
            return;
        }
        string message;
        bool ok = ChatPatch.TryAddAttributePoints(value, out message);
        SetStatus(message, ok);
    }

    private static void ApplySkillPoints()
    {
        int value;
        if (!TryParseInt(_skillInput, 0, 999999999, out value))
        {
            SetStatus("Enter a valid value", false);
            return;
        }
        string message;
        bool ok = ChatPatch.TrySetSkillPoints(value, out message);
        SetStatus(message, ok);
    }

    private static void ApplyMoney()
    {
        int value;
        if (!TryParseInt(_moneyInput, 0, 999999999, out value))
        {
            SetStatus("Enter a valid value", false);
            return;
        }
        string message;
        bool ok = ChatPatch.TrySetMoney(value, out message);
        SetStatus(message, ok);
    }

    private static void ApplySpeed()
    {
        string message;
        // Sends the slider value as already rounded. ChatPatch's message and result go to the
        // footer.
        bool ok = ChatPatch.TrySetSpeed(_speed, out message);
        SetStatus(message, ok);
    }

    private static void ApplyJumps()
    {
        string message;
        bool ok = ChatPatch.TrySetMaxJumps(Mathf.RoundToInt(_maxJumps), out message);
        SetStatus(message, ok);
    }

    private static void ApplyDashCooldown()
    {
        string message;
        bool ok = ChatPatch.TrySetDashCooldown(_dashCooldown, out message);
        SetStatus(message, ok);
    }

    private static bool TryParseInt(string text, int min, int max, out int value)
    {
        // Text from DrawIntField holds only digits, so negative numbers cannot be typed. An empty
        // string fails the parse, and any parsed value is clamped into min–max.
        if (!int.TryParse(text, out value)) return false;
        if (value < min) value = min;
        if (value > max) value = max;
        return true;
    }

    private static void SetStatus(string text, bool success)
    {
        // Stores the message with a real-time stamp, and DrawFooter shows it for 6 seconds. A
        // newer call replaces an older message right away.
        _statusText = text;
        _statusSuccess = success;
        _statusTime = Time.realtimeSinceStartup;
    }

    // ---------------- drag and drawing ----------------

    private static void HandleDrag(Rect titleArea)
    {
        Event e = Event.current;

        if (e.type == EventType.MouseDown && e.button == 0 && titleArea.Contains(e.mousePosition))
        {
            _dragging = true;
            // Stores where the window was grabbed relative to its corner, so the window does not
            // jump to the cursor.
            _dragOffset = e.mousePosition - _windowRect.position;
            GUI.FocusControl(null);
            // Marks the event as used so other GUI code in this frame ignores the click.
            e.Use();
            return;
        }

        if (e.type == EventType.MouseDrag && _dragging)
        {
            // Clamped on every drag step so the window cannot leave the canvas.
            _windowRect.position = e.mousePosition - _dragOffset;
            ClampWindow();
            e.Use();
            return;
        }

        if (e.type == EventType.MouseUp && _dragging)
        {
            _dragging = false;
            e.Use();
        }
    }

    private static void ClampWindow()
    {
        // Keeps the top-left corner between 0 and the canvas size minus the window size. On a
        // 1600×900 canvas that allows x from 0 to 920 and y from 0 to 400. A canvas smaller than
        // the window pins it to 0.
        _windowRect.x = Mathf.Clamp(_windowRect.x, 0f, Mathf.Max(0f, _virtualWidth - WindowWidth));
        _windowRect.y = Mathf.Clamp(_windowRect.y, 0f, Mathf.Max(0f, _virtualHeight - WindowHeight));
    }

    private static void Fill(Rect rect, Color color)
    {
        // Draws a solid rect by tinting the 1×1 white texture through GUI.color, then puts the
        // previous color back.
        Color old = GUI.color;
        GUI.color = color;
        GUI.DrawTexture(rect, _white);
        GUI.color = old;
    }

    private static void Frame(Rect rect, Color color, float thickness = 1f)
    {
        // Four strips of the given thickness along the inside edges of rect: top, bottom, left,
        // right.
        Fill(new Rect(rect.x, rect.y, rect.width, thickness), color);
        Fill(new Rect(rect.x, rect.y + rect.height - thickness, rect.width, thickness), color);
        Fill(new Rect(rect.x, rect.y, thickness, rect.height), color);
        Fill(new Rect(rect.x + rect.width - thickness, rect.y, thickness, rect.height), color);
    }

    /// <summary>
    /// Paints its own background and border by state, writes the text as a label, then lays an
    /// invisible GUI.Button over it for input. A disabled button skips GUI.Button and returns
    /// false, so it cannot register a click.
    /// </summary>
    private static bool DrawButton(Rect r, string text, bool danger = false, bool enabled = true)
    {
        bool hover = enabled && r.Contains(Event.current.mousePosition);
        Color fillColor;

        if (!enabled)
        {
            fillColor = new Color(0.09f, 0.08f, 0.06f, 1f);
        }
        else if (danger)
        {
            fillColor = hover ? DangerHover : Danger;
        }
        else
        {
            fillColor = hover ? ButtonHoverBg : ButtonBg;
        }

        Fill(r, fillColor);
        Frame(r, hover && enabled ? GoldBright : Bronze, 1f);
        if (hover && enabled)
        {
            Fill(new Rect(r.x + 1f, r.y + 1f, r.width - 2f, 1f), new Color(1f, 1f, 1f, 0.14f));
        }

        GUI.Label(r, text, !enabled ? _buttonDisabledStyle : (hover ? _buttonHoverStyle : _buttonTextStyle));

        if (!enabled)
        {
            return false;
        }

        return GUI.Button(r, GUIContent.none, GUIStyle.none);
    }

    /// <summary>
    /// Returns the flipped value on a click and the input value otherwise. The whole row, text
    /// included, is clickable.
    /// </summary>
    private static bool DrawToggle(Rect r, bool value, string text)
    {
        bool hover = r.Contains(Event.current.mousePosition);
        Rect box = new Rect(r.x, r.y + (r.height - 18f) * 0.5f, 18f, 18f);
        Fill(box, FieldBg);
        Frame(box, value ? Gold : (hover ? GoldBright : Bronze), 1f);
        if (value) Fill(new Rect(box.x + 5f, box.y + 5f, 8f, 8f), GoldBright);
        GUI.Label(new Rect(box.x + 26f, r.y, r.width - 26f, r.height), text, _labelStyle);

        if (GUI.Button(r, GUIContent.none, GUIStyle.none)) return !value;
        return value;
    }

    private static string DrawTextField(Rect r, string value, int maxLength)
    {
        Fill(r, FieldBg);
        Frame(r, new Color(0.4f, 0.31f, 0.16f, 1f), 1f);
        return GUI.TextField(new Rect(r.x + 4f, r.y + 1f, r.width - 8f, r.height - 2f),
            value ?? string.Empty, maxLength, _fieldStyle);
    }

    /// <summary>
    /// Caps the field at 9 characters and strips everything but 0–9, so the stored string parses as
    /// an int up to 999999999.
    /// </summary>
    private static string DrawIntField(Rect r, string value)
    {
        Fill(r, FieldBg);
        Frame(r, new Color(0.4f, 0.31f, 0.16f, 1f), 1f);
        string text = GUI.TextField(new Rect(r.x + 4f, r.y + 1f, r.width - 8f, r.height - 2f),
            value ?? string.Empty, 9, _fieldStyle);
        return DigitsOnly(text);
    }

    /// <summary>
    /// Keeps only ASCII digits, so "12a-3" becomes "123". When nothing is removed the original
    /// string is returned, and no new one is built each frame.
    /// </summary>
    private static string DigitsOnly(string value)
    {
        if (string.IsNullOrEmpty(value)) return string.Empty;
        char[] buffer = new char[value.Length];
        int count = 0;
        bool changed = false;
        for (int i = 0; i < value.Length; i++)
        {
            char character = value[i];
            if (character >= '0' && character <= '9') buffer[count++] = character;
            else changed = true;
        }
        return changed ? new string(buffer, 0, count) : value;
    }

    private static float DrawSlider(Rect r, float value, float min, float max)
    {
        Rect track = new Rect(r.x, r.y + (r.height - 8f) * 0.5f, r.width, 8f);
        Fill(track, new Color(0.045f, 0.04f, 0.03f, 1f));
        Frame(track, new Color(0.38f, 0.29f, 0.15f, 1f), 1f);

        // Handle position as a 0–1 fraction. For example, speed 1.3 on the 0.1–5 range gives 1.2 /
        // 4.9 ≈ 0.245.
        float normalized = Mathf.Clamp01((value - min) / (max - min));
        if (normalized > 0f)
            Fill(new Rect(track.x + 1f, track.y + 1f, (track.width - 2f) * normalized, track.height - 2f),
                new Color(0.55f, 0.42f, 0.2f, 1f));

        // The handle travels over the track width minus its own 12 units, so it stays inside the
        // track at both ends.
        Rect handle = new Rect(track.x + (track.width - 12f) * normalized, r.y + (r.height - 20f) * 0.5f, 12f, 20f);
        bool hover = r.Contains(Event.current.mousePosition);
        Fill(handle, hover ? Gold : new Color(0.58f, 0.45f, 0.22f, 1f));
        Frame(handle, GoldBright, 1f);
        Fill(new Rect(handle.x + 2f, handle.y + 2f, handle.width - 4f, 2f), new Color(1f, 1f, 1f, 0.25f));

        // A control ID lets this slider claim hotControl on mouse down, so drags outside its rect
        // still reach it until mouse up. IMGUI hands out IDs by call order, so sliders must be
        // drawn in the same order on every event.
        int id = GUIUtility.GetControlID(FocusType.Passive);
        Event e = Event.current;
        switch (e.GetTypeForControl(id))
        {
            case EventType.MouseDown:
                // A click anywhere in the row moves the value straight to the click position.
                if (e.button == 0 && r.Contains(e.mousePosition))
                {
                    GUIUtility.hotControl = id;
                    value = SliderValue(track, e.mousePosition.x, min, max);
                    e.Use();
                }
                break;
            case EventType.MouseDrag:
                if (GUIUtility.hotControl == id)
                {
                    value = SliderValue(track, e.mousePosition.x, min, max);
                    e.Use();
                }
                break;
            case EventType.MouseUp:
                if (GUIUtility.hotControl == id)
                {
                    GUIUtility.hotControl = 0;
                    e.Use();
                }
                break;
        }

        return value;
    }

    private static float SliderValue(Rect track, float mouseX, float min, float max)
    {
        // Maps mouse x along the track to the min–max range. For example, a 392-unit track with
        // the mouse 98 units in gives 0.25, which on 0.1–5 is 1.325; DrawMovementTab rounds that
        // to 1.3. Max(1, width) avoids dividing by zero.
        float normalized = Mathf.Clamp01((mouseX - track.x) / Mathf.Max(1f, track.width));
        return Mathf.Lerp(min, max, normalized);
    }

    // ---------------- style, fonts and colors ----------------

    private static Rect _windowRect = new Rect(0f, 0f, WindowWidth, WindowHeight);
    /// <summary>
    /// Set once the window has been centered and never cleared, so a dragged position is kept.
    /// </summary>
    private static bool _positioned;
    /// <summary>
    /// Canvas size in virtual units. Draw updates it on every event before clamping and before
    /// placing the tooltip.
    /// </summary>
    private static float _virtualWidth;
    private static float _virtualHeight;
    /// <summary>
    /// Guards EnsureInitialized, so styles and the texture are built once per process.
    /// </summary>
    private static bool _initialized;
    /// <summary>
    /// The 1×1 texture that Fill tints for every rect and frame.
    /// </summary>
    private static Texture2D _white;
    /// <summary>
    /// Held as object and applied through reflection. Null leaves every style on the skin's default
    /// font.
    /// </summary>
    private static object _gameFont;

    private static GUIStyle _titleStyle, _subtitleStyle, _labelStyle, _valueStyle;
    private static GUIStyle _smallLabelStyle, _smallValueStyle, _sectionStyle;
    private static GUIStyle _buttonTextStyle, _buttonHoverStyle, _buttonDisabledStyle;
    private static GUIStyle _tabStyle, _tabActiveStyle, _tabDisabledStyle, _fieldStyle;
    private static GUIStyle _statusOkStyle, _statusErrStyle, _mutedStyle, _mutedCenterStyle;
    private static GUIStyle _centerMessageStyle, _closeStyle, _closeHoverStyle, _vitalStyle;
    private static GUIStyle _helpCommandStyle, _helpDescStyle, _tooltipStyle;

    // Tighter palette: warm muted brown with restrained gold accent.
    private static readonly Color PanelBg = new Color(0.055f, 0.045f, 0.034f, 0.94f);
    private static readonly Color HeaderBg = new Color(0.105f, 0.08f, 0.052f, 0.98f);
    private static readonly Color FooterBg = new Color(0.075f, 0.058f, 0.038f, 0.98f);
    private static readonly Color Gold = new Color(0.78f, 0.62f, 0.30f, 1f);
    private static readonly Color GoldBright = new Color(0.96f, 0.82f, 0.47f, 1f);
    private static readonly Color Bronze = new Color(0.38f, 0.28f, 0.15f, 1f);
    private static readonly Color TextColor = new Color(0.92f, 0.87f, 0.76f, 1f);
    private static readonly Color MutedText = new Color(0.62f, 0.56f, 0.45f, 1f);
    private static readonly Color ButtonBg = new Color(0.145f, 0.112f, 0.072f, 1f);
    private static readonly Color ButtonHoverBg = new Color(0.255f, 0.195f, 0.105f, 1f);
    private static readonly Color FieldBg = new Color(0.035f, 0.030f, 0.024f, 1f);
    private static readonly Color Danger = new Color(0.58f, 0.19f, 0.15f, 1f);
    private static readonly Color DangerHover = new Color(0.76f, 0.27f, 0.20f, 1f);
    /// <summary>
    /// Used for the success and error footer styles.
    /// </summary>
    private static readonly Color SuccessColor = new Color(0.48f, 0.80f, 0.44f, 1f);
    private static readonly Color ErrorColor = new Color(0.95f, 0.40f, 0.34f, 1f);
    private static readonly Color HealthColor = new Color(0.72f, 0.18f, 0.16f, 1f);
    private static readonly Color ManaColor = new Color(0.22f, 0.42f, 0.78f, 1f);
    private static readonly Color StaminaColor = new Color(0.35f, 0.62f, 0.28f, 1f);

    private static string _statusText = string.Empty;
    private static bool _statusSuccess = true;
    /// <summary>
    /// Starts far in the past so the footer hint shows until the first SetStatus.
    /// </summary>
    private static float _statusTime = -100f;
    /// <summary>
    /// Tooltip text for the current event only; null means none.
    /// </summary>
    private static string _tooltip;

    /// <summary>
    /// These input strings stay between frames and between opens. Open refreshes them from the
    /// player when one exists.
    /// </summary>
    private static string _levelInput = "1";
    private static string _expInput = "0";
    private static string _attrInput = "0";
    private static string _skillInput = "0";
    private static string _moneyInput = "0";
    /// <summary>
    /// Slider values. These defaults are the same values the Reset buttons use.
    /// </summary>
    private static float _speed = 1f;
    private static float _maxJumps = 2f;
    private static float _dashCooldown = 0.65f;
    /// <summary>
    /// Index into TabNames, starting at 0 (PLAYER). Open and DrawWindow replace it with STATS when
    /// that tab is not allowed.
    /// </summary>
    private static int _tab;
    /// <summary>
    /// Auto-apply for the movement sliders starts off and is set only through the toggles.
    /// </summary>
    private static bool _autoApplySpeed;
    private static bool _autoApplyJumps;

    // Host ban list inputs.
    private static string _banSteamIdInput = string.Empty;
    private static string _banNicknameInput = string.Empty;

    private static Vector2 _helpScroll;
    /// <summary>
    /// Filled and sorted by RefreshPlayers. An entry may be a destroyed object by the time it is
    /// drawn.
    /// </summary>
    private static readonly List<Player> _players = new List<Player>();
    private static Vector2 _playersScroll;
    private static Vector2 _bansScroll;
    /// <summary>
    /// Set far in the past so the first PLAYERS draw refreshes immediately.
    /// </summary>
    private static float _playersRefreshTime = -100f;
    private static bool _dragging;
    private static Vector2 _dragOffset;

    /// <summary>
    /// Snapshot written by SaveGameState. _savedState says whether it is still valid.
    /// </summary>
    private static bool _savedState;
    private static bool _savedCursorVisible;
    private static CursorLockMode _savedCursorLock;
    private static bool _savedInUI;
    private static bool _savedUnlockedCamera;

    /// <summary>
    /// Runs on the first Draw. _initialized is set only after BuildStyles finishes, so an exception
    /// before then repeats the whole setup on the next event.
    /// </summary>
    private static void EnsureInitialized()
    {
        if (_initialized) return;
        _white = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        _white.SetPixel(0, 0, Color.white);
        _white.Apply();
        _white.hideFlags = HideFlags.HideAndDontSave;
        // The font is chosen before BuildStyles because MakeStyle and ApplyFont use it.
        _gameFont = FindGameFont();
        BuildStyles();
        _initialized = true;
    }

    private static void BuildStyles()
    {
        // Styles based on the button skin inherit its centered alignment, and label-based ones
        // keep the label's alignment. Every style except the text field comes from MakeStyle.
        _titleStyle = MakeStyle(GUI.skin.label, 20, GoldBright, false);
        _subtitleStyle = MakeStyle(GUI.skin.label, 10, MutedText, false);
        _labelStyle = MakeStyle(GUI.skin.label, 13, TextColor, false);
        _valueStyle = MakeStyle(GUI.skin.button, 13, Gold, false);
        _smallLabelStyle = MakeStyle(GUI.skin.label, 12, TextColor, false);
        _smallValueStyle = MakeStyle(GUI.skin.button, 12, Gold, false);
        _sectionStyle = MakeStyle(GUI.skin.label, 12, Gold, false);
        _buttonTextStyle = MakeStyle(GUI.skin.button, 12, TextColor, false);
        _buttonHoverStyle = MakeStyle(GUI.skin.button, 12, GoldBright, false);
        _buttonDisabledStyle = MakeStyle(GUI.skin.button, 12, new Color(0.42f, 0.39f, 0.34f, 1f), false);
        _tabStyle = MakeStyle(GUI.skin.button, 12, MutedText, false);
        _tabActiveStyle = MakeStyle(GUI.skin.button, 12, GoldBright, false);
        _tabDisabledStyle = MakeStyle(GUI.skin.button, 12, new Color(0.34f, 0.31f, 0.27f, 1f), false);

        // The text field keeps its skin but drops the backgrounds, since DrawIntField and
        // DrawTextField paint their own box. Focused text turns bright gold.
        _fieldStyle = new GUIStyle(GUI.skin.textField);
        _fieldStyle.fontSize = 13;
        _fieldStyle.normal.textColor = TextColor;
        _fieldStyle.hover.textColor = TextColor;
        _fieldStyle.active.textColor = TextColor;
        _fieldStyle.focused.textColor = GoldBright;
        _fieldStyle.normal.background = null;
        _fieldStyle.hover.background = null;
        _fieldStyle.active.background = null;
        _fieldStyle.focused.background = null;
        _fieldStyle.padding = new RectOffset(5, 5, 2, 2);
        _fieldStyle.wordWrap = false;
        ApplyFont(_fieldStyle);

        _statusOkStyle = MakeStyle(GUI.skin.label, 12, SuccessColor, false);
        _statusErrStyle = MakeStyle(GUI.skin.label, 12, ErrorColor, false);
        _mutedStyle = MakeStyle(GUI.skin.label, 11, MutedText, false);
        _mutedCenterStyle = MakeStyle(GUI.skin.button, 10, MutedText, false);
        _centerMessageStyle = MakeStyle(GUI.skin.button, 13, MutedText, false);
        _closeStyle = MakeStyle(GUI.skin.button, 22, TextColor, false);
        _closeHoverStyle = MakeStyle(GUI.skin.button, 22, GoldBright, false);
        _vitalStyle = MakeStyle(GUI.skin.button, 11, TextColor, false);
        _helpCommandStyle = MakeStyle(GUI.skin.label, 12, Gold, false);
        _helpDescStyle = MakeStyle(GUI.skin.label, 12, TextColor, false);
        _tooltipStyle = MakeStyle(GUI.skin.label, 11, TextColor, false);

        try
        {
            // Cursor and selection colors are settings of the shared GUI.skin, so they apply to
            // every IMGUI text field. Any failure is ignored.
            GUI.skin.settings.cursorColor = GoldBright;
            GUI.skin.settings.selectionColor = new Color(Gold.r, Gold.g, Gold.b, 0.35f);
        }
        catch { }
    }

    private static GUIStyle MakeStyle(GUIStyle baseStyle, int fontSize, Color color, bool wrap)
    {
        // Copies the base style and removes padding and backgrounds so the Fill and Frame drawing
        // shows through. Every call in this file passes false for wrap.
        GUIStyle style = new GUIStyle(baseStyle);
        style.fontSize = fontSize;
        style.padding = new RectOffset(0, 0, 0, 0);
        style.normal.textColor = color;
        style.hover.textColor = color;
        style.active.textColor = color;
        style.focused.textColor = color;
        style.wordWrap = wrap;
        style.richText = false;
        style.normal.background = null;
        style.hover.background = null;
        style.active.background = null;
        style.focused.background = null;
        ApplyFont(style);
        return style;
    }

    private static void ApplyFont(GUIStyle style)
    {
        // Sets GUIStyle.font through reflection. Any failure leaves the style on its default font.
        if (_gameFont == null) return;
        try
        {
            PropertyInfo font = typeof(GUIStyle).GetProperty("font",
                BindingFlags.Public | BindingFlags.Instance);
            if (font != null && font.CanWrite) font.SetValue(style, _gameFont, null);
        }
        catch { }
    }

    // Prefer the game's Cyrillic Latin font; fall back to an OS font with Cyrillic support.
    private static object FindGameFont()
    {
        // Stage one: loaded Font objects whose names do not look like common OS or engine fonts.
        // The first one with the needed characters is used.
        try
        {
            Type fontType = Type.GetType("UnityEngine.Font, UnityEngine.TextRenderingModule");
            if (fontType != null)
            {
                UnityEngine.Object[] fonts = Resources.FindObjectsOfTypeAll(fontType);
                for (int i = 0; i < fonts.Length; i++)
                {
                    if (fonts[i] == null || IsBuiltinFont(fonts[i].name)) continue;
                    if (HasCyrillic(fonts[i])) return fonts[i];
                }
            }
        }
        catch { }

        // Stage two: TextMesh Pro font assets, using each asset's source font from the property
        // or, failing that, from the serialized field.
        try
        {
            Type assetType = Type.GetType("TMPro.TMP_FontAsset, Unity.TextMeshPro");
            if (assetType != null)
            {
                PropertyInfo sourceFontFileProperty = assetType.GetProperty("sourceFontFile",
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                FieldInfo sourceFontFileField = assetType.GetField("m_SourceFontFile",
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                UnityEngine.Object[] assets = Resources.FindObjectsOfTypeAll(assetType);
                for (int i = 0; i < assets.Length; i++)
                {
                    if ((object)assets[i] == null) continue;
                    object sourceFont = null;
                    if (sourceFontFileProperty != null) sourceFont = sourceFontFileProperty.GetValue(assets[i], null);
                    if (sourceFont == null && sourceFontFileField != null)
                        sourceFont = sourceFontFileField.GetValue(assets[i]);
                    if (HasCyrillic(sourceFont)) return sourceFont;
                }
            }
        }
        catch { }

        // Stage three: OS fonts by name. If none qualifies this returns null.
        return FindOsFont();
    }

    private static object FindOsFont()
    {
        try
        {
            Type fontType = Type.GetType("UnityEngine.Font, UnityEngine.TextRenderingModule");
            if (fontType == null) return null;
            MethodInfo createMethod = fontType.GetMethod("CreateDynamicFontFromOSFont",
                new Type[] { typeof(string), typeof(int) });
            if (createMethod == null) return null;
            // Tried in this order at size 14. Each attempt has its own try, so one missing font
            // does not stop the rest.
            string[] names = new string[] { "Arial", "Segoe UI", "Tahoma", "Verdana", "Georgia" };
            for (int i = 0; i < names.Length; i++)
            {
                try
                {
                    object font = createMethod.Invoke(null, new object[] { names[i], 14 });
                    if (HasCyrillic(font)) return font;
                }
                catch { }
            }
        }
        catch { }
        return null;
    }

    private static bool IsBuiltinFont(string name)
    {
        // An empty name counts as built-in and is skipped. Matching ignores case and looks
        // anywhere in the name.
        if (string.IsNullOrEmpty(name)) return true;
        return name.IndexOf("Arial", StringComparison.OrdinalIgnoreCase) >= 0
            || name.IndexOf("LegacyRuntime", StringComparison.OrdinalIgnoreCase) >= 0
            || name.IndexOf("Liberation", StringComparison.OrdinalIgnoreCase) >= 0
            || name.IndexOf("Segoe", StringComparison.OrdinalIgnoreCase) >= 0
            || name.IndexOf("Tahoma", StringComparison.OrdinalIgnoreCase) >= 0
            || name.IndexOf("Verdana", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    private static bool HasCyrillic(object font)
    {
        // Finds HasCharacter(char) through reflection and requires two characters from the
        // Cyrillic block (U+0400–U+04FF) plus Latin 'A'. A null font, a missing method or any
        // exception gives false.
        if (font == null) return false;
        try
        {
            MethodInfo hasCharacterMethod = font.GetType().GetMethod("HasCharacter",
                new Type[] { typeof(char) });
            if (hasCharacterMethod == null) return false;
            return (bool)hasCharacterMethod.Invoke(font, new object[] { '\u042F' })
                && (bool)hasCharacterMethod.Invoke(font, new object[] { '\u0416' })
                && (bool)hasCharacterMethod.Invoke(font, new object[] { 'A' });
        }
        catch { return false; }
    }
}
