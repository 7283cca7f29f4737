/*
 * Spins one drone rotor and takes hits on it. The first projectile or explosive hit stops and
 * hides the rotor and reports it to the drone.
 */
using FistVR;
using UnityEngine;

public class RemoteControlDroneRotor : MonoBehaviour, IFVRDamageable
{
    public RemoteControlDrone Drone;
    public Transform RotorObject;
    public Renderer RotorRenderer;
    public ParticleSystem ParticleSystem;
    
    public float RotorSpeed;
    public bool Active;
    public bool Damaged;

    public void Damage(Damage dam)
    {
        if (Damaged) return;
        if(dam.Class == FistVR.Damage.DamageClass.Projectile || dam.Class == FistVR.Damage.DamageClass.Explosive)
        {
            ParticleSystem.Play();
            Active = false;
            Damaged = true;
            Drone.RotorDamaged(this);
            RotorRenderer.enabled = false;
        }
    }

    public void Update()
    {
        RotorObject.Rotate(Vector3.forward * RotorSpeed, Space.Self);
        // Eases 5% per frame toward a jittered top speed, or toward 0 once inactive. From rest
        // with the default 150, the first frame reaches about 7.5 degrees.
        float target = !Active ? 0 : Drone.MaxRotorSpeed * Random.Range(0.95f, 1.05f);
        RotorSpeed = Mathf.Lerp(RotorSpeed, target, 0.05f);
    }
}
