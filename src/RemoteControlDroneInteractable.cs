/*
 * Handles physical grabs of the drone body. Picking it up cuts thrust, and letting go restarts it
 * if StartDrone allows. Stowing it in a quickbelt slot turns it off.
 */
using FistVR;
using UnityEngine;

public class RemoteControlDroneInteractable : FVRPhysicalObject
{
    private RemoteControlDrone _drone;

    protected override void Awake()
    {
        base.Awake();
        _drone = GetComponent<RemoteControlDrone>();
    }

    public override void BeginInteraction(FVRViveHand hand)
    {
        base.BeginInteraction(hand);
        _drone.StopDrone();
    }

    public override void EndInteraction(FVRViveHand hand)
    {
        base.EndInteraction(hand);
        _drone.StartDrone();
    }

    public override void SetQuickBeltSlot(FVRQuickBeltSlot slot)
    {
        base.SetQuickBeltSlot(slot);
        if(slot) _drone.TurnOn(false);
    }
}
