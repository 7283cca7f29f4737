/*
 * Forwards every hit, of any class, to its drone as camera damage.
 */
using FistVR;
using UnityEngine;

public class RemoteControlDroneCamera : MonoBehaviour, IFVRDamageable
{
    public RemoteControlDrone Drone;
    public void Damage(Damage dam)
    {
        Drone.CameraDamaged(this);
    }
}
