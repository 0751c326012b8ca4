using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The plugin keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the plugin once for the run, in a folder of its own, and lays out a fresh lobby for each
/// test; what a test saved or switched on is cleared after it.
/// </summary>
public abstract class PluginTest : IDisposable
{
    protected static readonly string InitialConfig;
    protected readonly GameSession Session;

    static PluginTest()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("plugin").FullName);
        GameSession.LoadPlugin();
        InitialConfig = File.ReadAllText(PluginInfo.PLUGIN_GUID + ".cfg");
    }

    protected PluginTest(bool client = false, bool solo = false)
    {
        Session = new GameSession(client, solo);
        Session.Frame();
    }

    protected Player Local => Session.Local;
    protected static string Config => File.ReadAllText(PluginInfo.PLUGIN_GUID + ".cfg");

    public void Dispose()
    {
        AdminMenu.Close();
        if (AdminCheats.GodMode) AdminCheats.ToggleGodMode();
        AdminSettings.Reset(null);
        AdminSettings.SaveBannedPlayersRaw(string.Empty);
        Session.Leave();
        File.Delete("hostSettings.json");
    }

    /// <summary>Types a line into chat and returns the lines that followed the player's own.</summary>
    protected List<string> Say(string line)
    {
        Session.NewChat();
        Session.Say(line);
        return Session.NewChat().Skip(1).ToList();
    }

    protected string Reply(string line) => string.Join("\n", Say(line));

    protected static Rect Label(string text) => GUI.Labels.First(label => label.Key == text).Value;

    protected static bool Shows(string text) => GUI.Labels.Any(label => label.Key == text);

    protected void Click(string text) => Assert.True(Session.Click(text), "no label " + text);

    protected void OpenTab(string tab)
    {
        if (!Shows("ADMIN PANEL")) Say("/menu");
        Click(tab);
    }

    /// <summary>Clicks the button drawn on the same row as the row's label.</summary>
    protected void ClickInRow(string row, string button)
    {
        Rect line = Label(row);
        Rect target = GUI.Labels.First(label => label.Key == button
            && label.Value.y + label.Value.height / 2f > line.y && label.Value.y + label.Value.height / 2f < line.yMax).Value;
        Session.Click(target.x + target.width / 2f, target.y + target.height / 2f);
    }

    /// <summary>Clicks the text field that starts 270 units right of a row label, clears it and types.</summary>
    protected void TypeInRow(string row, string text)
    {
        Rect label = Label(row);
        Session.Click(label.x + 300f, label.y + 14f);
        Session.Back(9);
        Session.Type(text);
    }

    /// <summary>Types a SteamID64 and a nickname into the BANLIST tab's fields and adds the ban.</summary>
    protected void AddBan(string steamId, string nickname)
    {
        OpenTab("BANLIST");
        Rect title = Label("BANNED PLAYERS");
        Session.Click(title.x + 100f, title.y + 41f);
        Session.Back(20);
        Session.Type(steamId);
        Session.Click(title.x + 300f, title.y + 41f);
        Session.Back(24);
        Session.Type(nickname);
        Click("Add Ban");
    }
}
