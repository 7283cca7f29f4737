using FistVR;
using UnityEngine;

public class RemoteControlDronePowerSwitch : FVRInteractiveObject
{
    public Transform SwitchPiece;
    public Vector3 Eulers_Off;
    public Vector3 Eulers_On;
    public AudioEvent AudEven_Switch;
    public RemoteControlDrone Drone;

    private bool _isOn;
    /// <summary>
    /// Every simple interaction flips the switch, or leaves it on while the drone is off and not
    /// Broken, and turns the drone on or off to match.
    /// </summary>
    public override void SimpleInteraction(FVRViveHand hand)
    {
        base.SimpleInteraction(hand);
        ToggleSwitch();
    }

    private void ToggleSwitch()
    {
        // A drone switched off elsewhere, such as by the quickbelt, counts as off, so one press
        // turns it on again.
        _isOn = !_isOn || !Drone.On && !Drone.Broken;
        SM.PlayCoreSound(FVRPooledAudioType.UIChirp, AudEven_Switch, transform.position);
        SwitchPiece.localEulerAngles = _isOn ? Eulers_On : Eulers_Off;
        // Switch position and drone state can disagree if TurnOn refuses, such as when the drone
        // is Broken.
        Drone.TurnOn(_isOn);
    }
}
