/*
 * Builds one scene for the example and the tests alike: a player body, two Index-mode hands that
 * refer to each other, a movement manager walking the player with both, an item-database entry for
 * the missile launcher whose missile carries the explosion object, the controller with its
 * alternate grip, and a drone with its power switch. The controller, the alternate grip and the
 * drone body are built inactive, wired, then activated, so their Awake, which Unity holds back
 * until activation, runs with every field already set. Both callers run StartPlugin before
 * building any scene.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the hosts' part: the mod loader's start, and the game's scene with the drone and its controller built as
/// their prefabs would be. The example and the tests both join the plug-in's classes through here.
/// </summary>
public class DroneScene
{
    public FVRViveHand Left, Right;
    public FVRMovementManager Movement;
    public RemoteControlDronePowerSwitch Switch;
    public RemoteControlDrone Drone;
    public RemoteControlDroneInteractable DroneGrip;
    public RemoteControlDroneController Controller;
    public RemoteControlDroneControllerAlternateGrip AltGrip;

    /// <summary>
    /// As BepInEx does: the plug-in is a component on the loader's object, so its Awake runs at once.
    /// </summary>
    public static RemoteC4DronePlugin StartPlugin()
    {
        return new GameObject("BepInEx_Manager").AddComponent<RemoteC4DronePlugin>();
    }

    public static void Frames(int count)
    {
        // Each step runs one engine frame; Program times three seconds as 3 / Time.deltaTime
        // frames, so a count here is a duration.
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public DroneScene()
    {
        // GM.CurrentPlayerBody and the IM.OD entry are static, so each new scene overwrites what
        // an earlier one left there.
        Engine.NewScene();
        GM.CurrentPlayerBody = new GameObject("Player").AddComponent<FVRPlayerBody>();
        // Once the drone is switched on, its AIEntity.IFFCode is expected to equal this code.
        GM.CurrentPlayerBody.IFF = 1;
        Left = Hand("Left");
        Right = Hand("Right");
        Left.OtherHand = Right;
        Right.OtherHand = Left;
        Movement = new GameObject("Movement").AddComponent<FVRMovementManager>();
        // FVRMovementManager.Update walks the player with each hand listed here, every frame.
        Movement.Hands = new[] { Left, Right };

        // The donor item whose missile's explosion the drone borrows.
        GameObject missile = new GameObject("RemoteMissile");
        // The blast shows up as a clone of this Explosion object, which tests and Program find as
        // Explosion(Clone).
        missile.AddComponent<RemoteMissile>().SpawnOnExplode = new[] { new GameObject("Explosion") };
        GameObject launcher = new GameObject("RemoteMissileLauncher");
        launcher.AddComponent<RemoteMissileLauncher>().MissilePrefab = missile;
        // GetGameObjectAsync on this entry hands the launcher back only after three frames.
        IM.OD["RemoteMissileLauncher"] = new FVRObject(launcher);

        // Left inactive until the controller and its alternate grip are linked both ways.
        GameObject controller = Inactive("Controller");
        Controller = controller.AddComponent<RemoteControlDroneController>();
        Controller.PoseOverride = new GameObject("PoseOverride").transform;
        Controller.RenderTexture = new RenderTexture();
        Controller.RenderTarget = Inactive("Feed").AddComponent<RawImage>();
        Controller.TutorialImage = new GameObject("TutorialImage");
        Controller.TopScreenText = Inactive("TopScreenText");
        Controller.ScreenText = new GameObject("ScreenText").AddComponent<Text>();
        AltGrip = Inactive("AlternateGrip").AddComponent<RemoteControlDroneControllerAlternateGrip>();
        AltGrip.CirclePad = new GameObject("CirclePad").transform;
        AltGrip.Controller = Controller;
        Controller.AltGrip = AltGrip;
        // The controller wakes first, then its alternate grip.
        controller.SetActive(true);
        AltGrip.gameObject.SetActive(true);

        // With the player at the origin, this gives the status screen Position (X 0, Z 3),
        // Altitude 1 and Distance sqrt(0² + 1² + 3²) ≈ 3.16.
        Switch = SpawnDrone(new Vector3(0, 1, 3));
        Drone = Switch.Drone;
        DroneGrip = Drone.GetComponent<RemoteControlDroneInteractable>();
    }

    /// <summary>
    /// Builds a drone at the given place and returns its power switch.
    /// </summary>
    public RemoteControlDronePowerSwitch SpawnDrone(Vector3 position)
    {
        GameObject body = Inactive("Drone");
        body.transform.position = position;
        body.AddComponent<Rigidbody>();
        body.AddComponent<AudioSource>();
        RemoteControlDrone drone = body.AddComponent<RemoteControlDrone>();
        // Tests clear this to check that a drone that doesn't explode survives both the trigger
        // and blasts.
        drone.DoesExplode = true;
        drone.AIEntity = body.AddComponent<AIEntity>();
        body.AddComponent<RemoteControlDroneInteractable>();
        // Four rotors; the tests expect one lost rotor to warn and two to ground the drone.
        drone.Rotors = new RemoteControlDroneRotor[4];
        for (int i = 0; i < drone.Rotors.Length; i++)
        {
            GameObject part = new GameObject("Rotor" + i);
            drone.Rotors[i] = part.AddComponent<RemoteControlDroneRotor>();
            drone.Rotors[i].Drone = drone;
            drone.Rotors[i].RotorObject = part.transform;
            drone.Rotors[i].RotorRenderer = part.AddComponent<Renderer>();
            drone.Rotors[i].ParticleSystem = part.AddComponent<ParticleSystem>();
        }

        GameObject camera = new GameObject("DroneCamera");
        camera.AddComponent<RemoteControlDroneCamera>().Drone = drone;
        drone.Camera = camera.AddComponent<Camera>();
        // Stays off until the drone is switched on, when it renders into the controller's texture.
        drone.Camera.enabled = false;

        RemoteControlDronePowerSwitch powerSwitch = new GameObject("PowerSwitch").AddComponent<RemoteControlDronePowerSwitch>();
        powerSwitch.SwitchPiece = new GameObject("SwitchPiece").transform;
        // When switched on, the piece turns 45° about Z; Eulers_Off keeps its default.
        powerSwitch.Eulers_On = new Vector3(0, 0, 45);
        powerSwitch.AudEven_Switch = new AudioEvent();
        powerSwitch.Drone = drone;
        body.SetActive(true);
        return powerSwitch;
    }

    private static FVRViveHand Hand(string name)
    {
        FVRViveHand hand = new GameObject(name).AddComponent<FVRViveHand>();
        // In Index mode, locomotion reads Secondary2AxisInputAxes rather than TouchpadAxes.
        hand.CMode = ControlMode.Index;
        hand.Input.Rot = Quaternion.identity;
        return hand;
    }

    private static GameObject Inactive(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }
}
