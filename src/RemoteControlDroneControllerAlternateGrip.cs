/*
 * Second grip on the controller that carries the left stick: while held, it moves a visible pad
 * and sends its axes to the controller. When the controller itself is not held, grabbing this grip
 * becomes a proxy grab of the controller. The pose point saved at Awake is restored when the proxy
 * ends.
 */
using FistVR;
using System;
using UnityEngine;

public class RemoteControlDroneControllerAlternateGrip : FVRInteractiveObject
{
    [Header("Drone Stuff")]
    public Transform CirclePad;
    public RemoteControlDroneController Controller;
    public float CirclePadTravel = 0.01f;

    [NonSerialized]
    public bool IsProxyGrabbing = false;
    
    private Vector3 _origPoseOverridePos;
    private Quaternion _origPoseOverrideRot;

    protected override void Awake()
    {
        base.Awake();
        _origPoseOverridePos = Controller.PoseOverride.localPosition;
        _origPoseOverrideRot = Controller.PoseOverride.localRotation;
    }

    public override void BeginInteraction(FVRViveHand hand)
    {
        base.BeginInteraction(hand);
        if(!Controller.IsHeld)
            BeginProxyGrab(hand);
    }

    public override void UpdateInteraction(FVRViveHand hand)
    {
        base.UpdateInteraction(hand);
        Vector2 lAxes;
        if (hand.CMode == ControlMode.Index || hand.CMode == ControlMode.WMR)
            lAxes = hand.Input.Secondary2AxisInputAxes;
        else
            lAxes = hand.Input.TouchpadAxes;
        
        // The pad moves opposite to the stick by up to CirclePadTravel, so full right (1, 0) gives
        // an x of -0.01.
        CirclePad.localPosition = new Vector3(-lAxes.x, 0, -lAxes.y) * CirclePadTravel;

        Controller.SetLAxes(lAxes);
    }

    public override void EndInteraction(FVRViveHand hand)
    {
        base.EndInteraction(hand);
        CirclePad.localPosition = Vector3.zero;
        // Zeroing on release stops the drone from keeping the last lateral input.
        Controller.SetLAxes(Vector2.zero);
    }

    public void BeginProxyGrab(FVRViveHand hand)
    {
        // Moving the pose point to the hand keeps the controller from snapping into a preset pose
        // when the hand switches to it.
        Controller.PoseOverride.position = hand.Input.Pos;
        Controller.PoseOverride.rotation = hand.Input.Rot;
        ForceBreakInteraction();
        hand.ForceSetInteractable(Controller);
        IsProxyGrabbing = true;
    }

    public void EndProxyGrab(FVRViveHand hand)
    {
        // Restores the pose point saved in Awake before the hand, if any, is handed back to this
        // grip.
        Controller.PoseOverride.localPosition = _origPoseOverridePos;
        Controller.PoseOverride.localRotation = _origPoseOverrideRot;
        Controller.ForceBreakInteraction();
        if (hand) hand.ForceSetInteractable(this);
        IsProxyGrabbing = false;
    }
}
