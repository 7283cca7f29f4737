/*
 * Wraps the game's per-hand movement update with a Harmony prefix and postfix. While a hand holds
 * the controller or its alternate grip, the prefix saves that hand's input and blanks the stick or
 * touchpad axes and direction flags. The postfix then writes the saved input back, so locomotion
 * reads no stick input from that hand. Other hands pass through untouched.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;

[HarmonyPatch(typeof(FVRMovementManager))]
public static class RemoteControlDroneHooks
{
    private static HandInput _handInput;

    internal static void ApplyHook()
    {
        // Patches every annotated method in this class; it is called from the plugin's Awake.
        Harmony.CreateAndPatchAll(typeof(RemoteControlDroneHooks));
    }

    [HarmonyPatch(typeof(FVRMovementManager), "UpdateMovementWithHand")]
    [HarmonyPrefix]
    public static void JoyStickInputBlockEnter(FVRViveHand hand)
    {
        FVRInteractiveObject interactable = hand.CurrentInteractable;
        if (!(interactable is RemoteControlDroneController
            || interactable is RemoteControlDroneControllerAlternateGrip
        )) return;

        // Saving must come before the clearing below. One static slot is enough because the prefix
        // and postfix bracket a single call.
        _handInput = hand.Input;

        // Uses the same control-mode split the controller uses to read sticks, so exactly that
        // input is hidden from movement.
        if (hand.CMode == ControlMode.Index || hand.CMode == ControlMode.WMR)
        {
            hand.Input.Secondary2AxisInputAxes = Vector2.zero;
            
            hand.Input.Secondary2AxisInputDown = false;
            hand.Input.Secondary2AxisInputPressed = false;
            hand.Input.Secondary2AxisInputUp = false;

            hand.Input.Secondary2AxisCenterDown = false;
            hand.Input.Secondary2AxisCenterPressed = false;
            hand.Input.Secondary2AxisCenterUp = false;
            hand.Input.Secondary2AxisNorthDown = false;
            hand.Input.Secondary2AxisNorthPressed = false;
            hand.Input.Secondary2AxisNorthUp = false;
            hand.Input.Secondary2AxisEastDown = false;
            hand.Input.Secondary2AxisEastPressed = false;
            hand.Input.Secondary2AxisEastUp = false;
            hand.Input.Secondary2AxisSouthDown = false;
            hand.Input.Secondary2AxisSouthPressed = false;
            hand.Input.Secondary2AxisSouthUp = false;
            hand.Input.Secondary2AxisWestDown = false;
            hand.Input.Secondary2AxisWestPressed = false;
            hand.Input.Secondary2AxisWestUp = false;
        }
        else
        {
            hand.Input.TouchpadAxes = Vector2.zero;
            
            hand.Input.TouchpadDown = false;
            hand.Input.TouchpadPressed = false;
            hand.Input.TouchpadUp = false;

            hand.Input.TouchpadCenterDown = false;
            hand.Input.TouchpadCenterPressed = false;
            hand.Input.TouchpadCenterUp = false;
            hand.Input.TouchpadNorthDown = false;
            hand.Input.TouchpadNorthPressed = false;
            hand.Input.TouchpadNorthUp = false;
            hand.Input.TouchpadEastDown = false;
            hand.Input.TouchpadEastPressed = false;
            hand.Input.TouchpadEastUp = false;
            hand.Input.TouchpadSouthDown = false;
            hand.Input.TouchpadSouthPressed = false;
            hand.Input.TouchpadSouthUp = false;
            hand.Input.TouchpadWestDown = false;
            hand.Input.TouchpadWestPressed = false;
            hand.Input.TouchpadWestUp = false;
        }
    }
    
    [HarmonyPatch(typeof(FVRMovementManager), "UpdateMovementWithHand")]
    [HarmonyPostfix]
    public static void JoyStickInputBlockExit(FVRViveHand hand)
    {
        FVRInteractiveObject interactable = hand.CurrentInteractable;
        // Mirrors the prefix's test, so only hands it blanked get the saved input back.
        if (!(interactable is RemoteControlDroneController
              || interactable is RemoteControlDroneControllerAlternateGrip
             )) return;
        hand.Input = _handInput;
    }
}
