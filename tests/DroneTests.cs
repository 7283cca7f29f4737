/*
 * Checks the plug-in end to end through DroneScene: locomotion hooked while a hand holds a
 * controller part, flight from the sticks or touchpads, the power switch, the status screen,
 * detonation by trigger, distance or blast, and damage to rotors, camera and body. The static
 * constructor starts the plug-in once, and each test builds its own scene. Flying gives most tests
 * a switched-on, released drone, with the controller in the right hand and its alternate grip in
 * the left. Screen steps enough frames for one refresh before it reads the text.
 */
using FistVR;
using UnityEngine;
using Xunit;

public class DroneTests
{
    /// <summary>
    /// Damage holds only its class, which no test changes, so one instance serves every test.
    /// </summary>
    private static readonly Damage Shot = new Damage { Class = Damage.DamageClass.Projectile };

    // Once per process: a second patch would save the zeroed input over the real one.
    static DroneTests() => DroneScene.StartPlugin();

    // The drone switched on in the right hand, let go as that hand takes the main grip, the left on the other.
    private static DroneScene Flying()
    {
        DroneScene s = new DroneScene();
        s.Right.ForceSetInteractable(s.DroneGrip);
        s.Switch.SimpleInteraction(s.Right);
        // ForceSetInteractable ends the drone grip before taking the controller; a held drone
        // stays inactive, so this release is what lets it fly.
        s.Right.ForceSetInteractable(s.Controller);
        s.Left.ForceSetInteractable(s.AltGrip);
        return s;
    }

    // Long enough for one refresh of the status screen.
    private static string Screen(DroneScene s)
    {
        // Reading after 26 frames sees one new refresh, and two calls in a row see two.
        DroneScene.Frames(26);
        return s.Controller.ScreenText.text;
    }

    [Fact]
    public void PluginStartHooksLocomotion()
    {
        DroneScene s = new DroneScene();
        s.Right.ForceSetInteractable(s.Controller);
        s.Right.Input.Secondary2AxisInputAxes = new Vector2(0, 1);
        s.Right.Input.Secondary2AxisNorthPressed = true;
        // HandInput is a struct, so this is a snapshot; comparing it afterwards shows the hooked
        // call leaves every input field as it found it.
        HandInput input = s.Right.Input;
        // Without the hook, the (0, 1) stick would move the player 2 × Time.deltaTime metres along
        // Z.
        s.Movement.UpdateMovementWithHand(s.Right);
        Assert.Equal(Vector3.zero, GM.CurrentPlayerBody.transform.position);
        Assert.Equal(input, s.Right.Input);
    }

    [Fact]
    public void StickWalksOnlyAHandThatHoldsNoControllerPart()
    {
        DroneScene s = new DroneScene();
        s.Right.ForceSetInteractable(s.Controller);
        s.Left.ForceSetInteractable(s.AltGrip);
        s.Left.Input.Secondary2AxisInputAxes = new Vector2(0, 1);
        // The left hand holds only the alternate grip and the right hand the controller, so
        // neither stick walks.
        DroneScene.Frames(10);
        Assert.Equal(Vector3.zero, GM.CurrentPlayerBody.transform.position);
        // Taking the drone body ends the alternate-grip hold, so the left stick walks again: ten
        // frames at 2 m/s cover 20 × Time.deltaTime metres.
        s.Left.ForceSetInteractable(s.DroneGrip);
        DroneScene.Frames(10);
        Assert.True(GM.CurrentPlayerBody.transform.position.z > 0.3f);
    }

    [Fact]
    public void TouchpadStandsInForTheStickOnOtherControllers()
    {
        DroneScene s = Flying();
        // Vive mode has no stick, so the touchpads fly the drone as the sticks would while the
        // player stays put.
        s.Left.CMode = s.Right.CMode = ControlMode.Vive;
        s.Left.Input.TouchpadAxes = new Vector2(0, 1);
        s.Right.Input.TouchpadAxes = new Vector2(0, 1);
        DroneScene.Frames(50);
        Assert.Equal(Vector3.zero, GM.CurrentPlayerBody.transform.position);
        Assert.True(s.Drone.transform.position.z > 8 && s.Drone.transform.position.y > 2);
    }

    [Fact]
    public void PowerSwitchTurnsTheDroneOnAndOff()
    {
        DroneScene s = Flying();
        Assert.Equal(Quaternion.Euler(s.Switch.Eulers_On), s.Switch.SwitchPiece.localRotation);
        Assert.True(s.Drone.On && s.Drone.Active && s.Drone.Camera.enabled);
        Assert.Equal(GM.CurrentPlayerBody.GetPlayerIFF(), s.Drone.AIEntity.IFFCode);
        Assert.Same(s.Controller.RenderTexture, s.Drone.Camera.targetTexture);
        Assert.True(s.Controller.RenderTarget.gameObject.activeSelf);
        Assert.False(s.Controller.TutorialImage.activeSelf);

        s.Switch.SimpleInteraction(s.Right);
        Assert.Equal(Quaternion.Euler(s.Switch.Eulers_Off), s.Switch.SwitchPiece.localRotation);
        Assert.False(s.Drone.On || s.Drone.Active || s.Drone.Rotors[0].Active || s.Drone.Camera.enabled);
        Assert.Null(s.Drone.Camera.targetTexture);
        // The controller lets the drone go.
        Assert.False(s.Controller.RenderTarget.gameObject.activeSelf);
        Assert.True(s.Controller.TopScreenText.activeSelf);
        // With the drone off, the status screen reports the connection as failed.
        Assert.Contains("FAIL</color> Connection", Screen(s));
    }

    [Fact]
    public void SecondDroneStaysOffWhileTheFirstIsConnected()
    {
        DroneScene s = Flying();
        RemoteControlDronePowerSwitch second = s.SpawnDrone(new Vector3(50, 1, 0));
        second.SimpleInteraction(s.Right);
        Assert.False(second.Drone.On);
        // The screen still reports the first drone, at X 0, Z 3.
        Assert.StartsWith("Position: (X 0, Z 3)", Screen(s));
    }

    [Fact]
    public void SticksFlyTheDroneThatHoversUprightWithoutInput()
    {
        DroneScene s = Flying();
        Vector3 start = s.Drone.transform.position;
        // Tilted 30° about X; hovering must level the drone and hold it within 1 cm of its start.
        s.Drone.transform.rotation = Quaternion.Euler(new Vector3(30, 0, 0));
        DroneScene.Frames(50);
        Assert.True(Vector3.Distance(start, s.Drone.transform.position) < 0.01f);
        // A y above 0.99 puts the up axis within about 8° of vertical, since cos 8° ≈ 0.990.
        Assert.True((s.Drone.transform.rotation * Vector3.up).y > 0.99f);
        Assert.True(s.Drone.Rotors[0].RotorSpeed > 100);

        s.Left.Input.Secondary2AxisInputAxes = new Vector2(0, 1);
        s.Right.Input.Secondary2AxisInputAxes = new Vector2(0, 1);
        DroneScene.Frames(50);
        Vector3 moved = s.Drone.transform.position - start;
        // Both sticks forward make the drone climb and move along Z with no sideways drift.
        Assert.True(moved.z > 8 && moved.y > 2 && Mathf.Abs(moved.x) < 0.01f);

        s.Left.Input.Secondary2AxisInputAxes = Vector2.zero;
        s.Right.Input.Secondary2AxisInputAxes = new Vector2(1, 0);
        DroneScene.Frames(50);
        // The right stick held sideways yaws the drone; a forward.z below 0.9 means it turned more
        // than about 26°.
        Assert.True(s.Drone.transform.forward.z < 0.9f);
    }

    [Fact]
    public void ClimbIgnoresTheStickInsideTheDeadZone()
    {
        DroneScene s = Flying();
        // At 0.79 up the altitude stays at 1, while at 0.81 down the drone descends, so the climb
        // dead zone ends between 0.79 and 0.81 of stick travel.
        s.Right.Input.Secondary2AxisInputAxes = new Vector2(0, 0.79f);
        DroneScene.Frames(50);
        Assert.InRange(s.Drone.transform.position.y, 0.99f, 1.01f);
        s.Right.Input.Secondary2AxisInputAxes = new Vector2(0, -0.81f);
        DroneScene.Frames(50);
        Assert.True(s.Drone.transform.position.y < 0);
    }

    [Fact]
    public void StatusScreenReportsTheDrone()
    {
        DroneScene s = Flying();
        s.Right.Input.Secondary2AxisInputAxes = new Vector2(0.5f, 0);
        // Distance 3.16 is sqrt(10), from the origin to (0, 1, 3); the expected text keeps the
        // space after that number, so the match is exact to the character.
        Assert.Equal("Position: (X 0, Z 3)\nAltitude: 1\nDistance: 3.16 \n\nStatus\n"
            + "  <color=green>OK  </color> Connection\n  <color=green>OK  </color> Camera\n  <color=green>OK  </color> Rotors\n\n"
            + "Inputs\nL (X 0, Y 0)\nR (X 0.5, Y 0)", Screen(s));
    }

    [Fact]
    public void ScreenWarnsPast100MetresAndTheDroneDetonatesPast150()
    {
        DroneScene s = Flying();
        s.Drone.transform.position = new Vector3(0, 1, 120);
        // Over two refreshes in a row, TOO FAR appears in one and not the other, so it blinks
        // while the connection warns.
        string first = Screen(s), second = Screen(s);
        Assert.Contains("WARN</color> Connection", first);
        Assert.NotEqual(first.Contains("TOO FAR"), second.Contains("TOO FAR"));
        Assert.True(s.Drone);
        s.Drone.transform.position = new Vector3(0, 1, 160);
        DroneScene.Frames(1);
        Assert.False(s.Drone);
    }

    [Fact]
    public void TriggerDetonatesTheDrone()
    {
        DroneScene s = Flying();
        s.Right.Input.TriggerDown = true;
        DroneScene.Frames(1);
        Assert.False(s.Drone);
        // The explosion clone appears at the drone's position.
        Assert.Equal(s.Drone.transform.position, GameObject.Find("Explosion(Clone)").transform.position);
    }

    [Fact]
    public void OnlyADroneThatExplodesDetonates()
    {
        DroneScene s = Flying();
        Damage blast = new Damage { Class = Damage.DamageClass.Explosive };
        s.Drone.DoesExplode = false;
        s.Right.Input.TriggerDown = true;
        // Neither the held trigger nor an explosive hit sets off a drone with DoesExplode false,
        // and no explosion is spawned.
        s.Drone.Damage(blast);
        DroneScene.Frames(1);
        Assert.True(s.Drone);
        Assert.Null(GameObject.Find("Explosion(Clone)"));

        s.Right.Input.TriggerDown = false;
        s.Drone.DoesExplode = true;
        // With the trigger released, the explosive hit alone now destroys the drone.
        s.Drone.Damage(blast);
        DroneScene.Frames(1);
        Assert.False(s.Drone);
    }

    [Fact]
    public void TriggerDownAtGrabTimeDoesNotDetonate()
    {
        DroneScene s = new DroneScene();
        s.Right.ForceSetInteractable(s.DroneGrip);
        s.Switch.SimpleInteraction(s.Right);
        // The trigger is already down when the controller is taken, so it must be released and
        // pressed again before the drone detonates.
        s.Right.Input.TriggerDown = true;
        s.Right.ForceSetInteractable(s.Controller);
        DroneScene.Frames(1);
        Assert.True(s.Drone);
        s.Right.Input.TriggerDown = false;
        DroneScene.Frames(1);
        s.Right.Input.TriggerDown = true;
        DroneScene.Frames(1);
        Assert.False(s.Drone);
    }

    [Fact]
    public void HitsTakeOutARotorAndTheCamera()
    {
        DroneScene s = Flying();
        RemoteControlDroneRotor rotor = s.Drone.Rotors[0];
        rotor.Damage(Shot);
        // One projectile hit takes a rotor out (inactive, hidden, particles playing) while the
        // drone stays active.
        Assert.False(rotor.Active || rotor.RotorRenderer.enabled);
        Assert.True(rotor.ParticleSystem.isPlaying && s.Drone.Active);
        // A melee hit on the camera cuts the feed and brings up the top screen text instead.
        s.Drone.Camera.GetComponent<RemoteControlDroneCamera>().Damage(new Damage { Class = Damage.DamageClass.Melee });
        Assert.False(s.Drone.Camera.enabled || s.Controller.RenderTarget.gameObject.activeSelf);
        Assert.True(s.Controller.TopScreenText.activeSelf);
    }

    [Fact]
    public void OneLostRotorWarnsAndTwoGroundTheDrone()
    {
        DroneScene s = Flying();
        s.Drone.Rotors[0].Damage(new Damage { Class = Damage.DamageClass.Melee });
        // After a melee hit, rotor 0 still counts as OK.
        Assert.Contains("OK  </color> Rotors", Screen(s));
        s.Drone.Rotors[0].Damage(Shot);
        s.Drone.Rotors[0].Damage(Shot);
        // Projectile hits on rotor 0 give WARN, and one more rotor down gives FAIL.
        Assert.Contains("WARN</color> Rotors", Screen(s));
        s.Drone.Rotors[1].Damage(Shot);
        Assert.Contains("FAIL</color> Rotors", Screen(s));
        // A grab and release, which restarts a healthy drone in GrabbingStops…, leaves this one
        // inactive.
        s.Right.ForceSetInteractable(s.DroneGrip);
        s.Right.ForceSetInteractable(null);
        Assert.False(s.Drone.Active);
    }

    [Fact]
    public void FifthBodyHitBreaksTheDroneForGood()
    {
        DroneScene s = Flying();
        for (int i = 0; i < 4; i++) s.Drone.Damage(Shot);
        Assert.True(s.Drone.On);
        s.Drone.Damage(Shot);
        Assert.False(s.Drone.On);
        // Switching off and on again doesn't bring a drone broken this way back.
        s.Switch.SimpleInteraction(s.Right);
        s.Switch.SimpleInteraction(s.Right);
        Assert.False(s.Drone.On);
    }

    [Fact]
    public void GrabbingStopsTheDroneLettingGoStartsItAndTheBeltSwitchesItOff()
    {
        DroneScene s = Flying();
        DroneScene.Frames(50);
        s.Right.ForceSetInteractable(s.DroneGrip);
        float spinning = s.Drone.Rotors[0].RotorSpeed;
        // While held, the drone is inactive and its rotors slow down.
        DroneScene.Frames(10);
        Assert.False(s.Drone.Active);
        Assert.True(s.Drone.Rotors[0].RotorSpeed < spinning);
        s.Right.ForceSetInteractable(null);
        Assert.True(s.Drone.Active);
        // Putting the drone on a quick-belt slot switches it off.
        s.DroneGrip.SetQuickBeltSlot(new GameObject("Slot").AddComponent<FVRQuickBeltSlot>());
        Assert.False(s.Drone.On);
    }

    [Fact]
    public void AlternateGripProxiesToTheControllerWhileTheMainGripIsFree()
    {
        DroneScene s = new DroneScene();
        s.Left.Input.Pos = new Vector3(1, 2, 3);
        // With the main grip free, taking the alternate grip gives the left hand the controller
        // itself, posed at the hand's position.
        s.Left.ForceSetInteractable(s.AltGrip);
        Assert.Same(s.Controller, s.Left.CurrentInteractable);
        Assert.Equal(s.Left.Input.Pos, s.Controller.PoseOverride.position);

        // Once the right hand takes the main grip, the left hand falls back to the alternate grip
        // and the pose override returns to zero.
        s.Right.ForceSetInteractable(s.Controller);
        Assert.Same(s.AltGrip, s.Left.CurrentInteractable);
        Assert.Equal(Vector3.zero, s.Controller.PoseOverride.position);
        s.Left.Input.Secondary2AxisInputAxes = new Vector2(1, 0);
        DroneScene.Frames(1);
        // Full right on the stick moves the circle pad 0.01 along -X.
        Assert.Equal(new Vector3(-0.01f, 0, 0), s.AltGrip.CirclePad.localPosition);

        // When the main grip is released, the left hand holds the controller again, the pad
        // recentres, and the screen shows the left stick at zero though its axes still read (1,
        // 0).
        s.Right.ForceSetInteractable(null);
        Assert.Same(s.Controller, s.Left.CurrentInteractable);
        Assert.Equal(Vector3.zero, s.AltGrip.CirclePad.localPosition);
        Assert.Contains("L (X 0, Y 0)", Screen(s));

        // A proxy hold let go ends there: a later main grab leaves the other hand empty.
        s.Left.ForceSetInteractable(null);
        s.Right.ForceSetInteractable(s.Controller);
        Assert.Null(s.Left.CurrentInteractable);
        Assert.Equal(Vector3.zero, s.Controller.PoseOverride.position);
    }
}
