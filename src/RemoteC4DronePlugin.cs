/*
 * Entry point of the plugin. On startup it preloads the asset folder beside its own assembly, then
 * installs the Harmony patches that stop the drone controls from also moving the player.
 */
using BepInEx;
using Sodalite.Api;
using System.IO;
using System.Reflection;
using UnityEngine;

[BepInProcess("h3vr.exe")]
[BepInPlugin("cylevex.RemoteC4Drone", "RemoteC4Drone", "1.0.0")]
[BepInDependency("cylevex.Sodalite", "1.1.1")]
[BepInIncompatibility("Modmas2021.Modmas_Day23")]
public class RemoteC4DronePlugin : BaseUnityPlugin {
    private void Awake()
    {
	LoadAssets();
	RemoteControlDroneHooks.ApplyHook();
    }

    private void LoadAssets()
    {
        GameAPI.PreloadAllAssets(Path.Combine(BasePath, "remotec4drone_preload"));
    }

    private static readonly string BasePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
}
