using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start: the mod loader loads the plug-in, the game builds the scene, and the player flies the drone with the
// two sticks given, each -1..1, then detonates it.
float[] sticks = args.Select(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
if (sticks.Length != 4 || sticks.Any(v => !(v >= -1 && v <= 1)))
{
    Console.Error.WriteLine("usage: dotnet run --project example -- LX LY RX RY (each stick axis -1..1)");
    return 2;
}

DroneScene.StartPlugin();
DroneScene scene = new DroneScene();

scene.Left.ForceSetInteractable(scene.DroneGrip);
scene.Switch.SimpleInteraction(scene.Right);
scene.Left.ForceSetInteractable(null);
scene.Right.ForceSetInteractable(scene.Controller);
scene.Left.ForceSetInteractable(scene.AltGrip);
scene.Left.Input.Secondary2AxisInputAxes = new Vector2(sticks[0], sticks[1]);
scene.Right.Input.Secondary2AxisInputAxes = new Vector2(sticks[2], sticks[3]);

// Three seconds of frames; the screen is printed whenever it refreshes to something new.
string shown = null;
for (int i = 0; i < 3 / Time.deltaTime; i++)
{
    Engine.Frame();
    if (scene.Controller.ScreenText.text != shown) Console.WriteLine((shown = scene.Controller.ScreenText.text) + "\n");
}

scene.Right.Input.TriggerDown = true;
Engine.Frame();
Vector3 blast = GameObject.Find("Explosion(Clone)").transform.position;
Console.WriteLine($"Drone gone: {!scene.Drone}");
Console.WriteLine($"Explosion at (X {blast.x:0.##}, Y {blast.y:0.##}, Z {blast.z:0.##})");
return 0;
