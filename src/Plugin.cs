/*
 * A BepInEx plugin that sets up its logger and settings, applies its Harmony patches, then
 * forwards Unity's frame, GUI and quit callbacks to static admin helpers.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Mirror;
using UnityEngine;
using System.Reflection;

public static class PluginInfo
{
    public const string PLUGIN_GUID = "AdminCMDS";
    public const string PLUGIN_NAME = "AdminCMDSV2";
    public const string PLUGIN_VERSION = "2.0.0";
}

[BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
public class DeathCommands : BaseUnityPlugin
{
    public static BepInEx.Logging.ManualLogSource Log;
    internal static DeathCommands Instance;

    private void Awake()
    {
        Instance = this;
        Log = base.Logger;
        Log.LogInfo($"Plugin {PluginInfo.PLUGIN_NAME} v{PluginInfo.PLUGIN_VERSION} is loaded!");

        // Settings are initialized before Harmony patching, so patched code already has them
        // available.
        AdminSettings.Initialize(this);

        // Applies every Harmony patch class in this assembly, using the GUID as the Harmony id.
        new Harmony(PluginInfo.PLUGIN_GUID).PatchAll(Assembly.GetExecutingAssembly());
        Log.LogInfo("Harmony patches applied successfully!");
    }

    private void Update()
    {
        AdminMenu.Update();
        AdminBans.Update();
        AdminCheats.Update();
        AdminSettings.Update();
    }

    private void OnGUI()
    {
        AdminMenu.Draw();
    }

    private void OnApplicationQuit()
    {
        // Settings are flushed once when the application quits.
        AdminSettings.Flush();
    }
}
