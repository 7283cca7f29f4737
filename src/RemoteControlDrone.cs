/*
 * Flies a remote drone as a physics body. A controller feeds stick input through Drive, and
 * FixedUpdate turns it into level-holding velocity, yaw and tilt. TurnOn pairs the drone with a
 * controller in the scene and routes the camera to that controller's texture. StartDrone and
 * StopDrone switch thrust, drag and rotor audio. Rotors, the camera part and hits on the body
 * report damage here, and enough damage stops, breaks or detonates the drone using effects
 * borrowed from the game's remote missile launcher.
 */
using FistVR;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class RemoteControlDrone : MonoBehaviour, IFVRDamageable
{
    public bool Active, On, Broken, DoesExplode;
    public float MaxLateralSpeed = 25;
    public float MaxRotationSpeed = 8;
    public float MaxUpDownSpeed = 10;
    public float MaxRotorSpeed = 150;

    public AIEntity AIEntity;
    public RemoteControlDroneRotor[] Rotors;
    public Camera Camera;

    private AudioSource _as;
    private Rigidbody _rb;

    public int NumRotorsDamaged;
    public bool IsCameraDamaged;

    private AnvilCallback<GameObject> _donor;
    
    private Vector2 _lateralInput;
    private Vector2 _otherInput;

    private RemoteControlDroneController _controller;
    private void Awake()
    {
        _as = GetComponent<AudioSource>();
        _rb = GetComponent<Rigidbody>();
        if(!Application.isEditor)
        {
            // Loads the launcher in the background so its missile's explosion effects are ready
            // when Explode runs. Outside the game, the drone instead powers on at once.
            _donor = IM.OD["RemoteMissileLauncher"].GetGameObjectAsync();
            StartCoroutine(_donor);
        }
        else
        {
            TurnOn(true);
        }
    }

    void FixedUpdate()
    {
        if (Active)
        {
            _as.pitch = Random.Range(0.98f, 1.02f);
            // This is a yaw-only rotation from forward flattened onto the horizontal plane.
            // Slerping toward it each step levels out pitch and roll.
            Quaternion targetR = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up));
            _rb.MoveRotation(Quaternion.Slerp(_rb.rotation, targetR, Time.fixedDeltaTime * 5));

            // Adds back one step's worth of gravity, so a body under gravity holds its height when
            // the input is zero.
            Vector3 gravityAcceleration = -Physics.gravity * Time.fixedDeltaTime;
            // The right stick's Y sets the climb and the left stick sets lateral speed, in the yaw
            // frame. A left input of (0, 1) with zero right input gives (0, 0, 25) before
            // rotation.
            Vector3 v = Vector3.up * _otherInput.y * MaxUpDownSpeed + new Vector3(_lateralInput.x, 0, _lateralInput.y) * MaxLateralSpeed;
            Vector3 targetV = targetR * v;
            _rb.velocity = Vector3.Lerp(_rb.velocity, targetV, 3 * Time.fixedDeltaTime) + gravityAcceleration;

            Vector3 targetAngularV = new Vector3(0, MaxRotationSpeed, 0) * _otherInput.x;
            _rb.angularVelocity = Vector3.Lerp(_rb.angularVelocity, targetAngularV, 3 * Time.fixedDeltaTime);

            // The torque axis lies perpendicular to travel, so the drone tips toward its motion.
            // Forward (0, 0, 25) gives the axis (25, 0, 0), nose down. A zero vector normalizes to
            // zero, so there is no tilt when idle.
            Vector3 tiltVec = targetR * new Vector3(v.z, 0, -v.x);
            _rb.AddTorque(tiltVec.normalized * 0.2f);
        }
    }

    public void RotorDamaged(RemoteControlDroneRotor rotor)
    {
        NumRotorsDamaged++;
        _as.volume = (float)Rotors.Length / NumRotorsDamaged;
        if (NumRotorsDamaged >= 2)
        {
            StopDrone();
            _rb.AddTorque(Random.insideUnitSphere * 10);
        }
    }

    public void CameraDamaged(RemoteControlDroneCamera droneCamera)
    {
        IsCameraDamaged = true;
        Camera.enabled = false;
        ClearOutRenderTexture(Camera.targetTexture);
        if (_controller) _controller.CameraFeedLost();
    }

    public void StopDrone()
    {
        foreach (var rotor in Rotors)
            rotor.Active = false;
        Active = false;
        StartCoroutine(StopAudio());
        _rb.drag = 0;
        _rb.angularDrag = 0.05f;
    }

    public void StartDrone()
    {
        // Stays down while off or with two or more rotors lost. Damaged rotors remain still.
        if (!On || NumRotorsDamaged > 1) return;
        foreach (var rotor in Rotors)
            rotor.Active = !rotor.Damaged;
        Active = true;
        _rb.drag = 4;
        _rb.angularDrag = 3;
        _as.Play();
    }

    private IEnumerator StopAudio()
    {
        float elapsed = 0f;
        while (elapsed < 0.3f)
        {
            // Pitch falls from 1 to 0.6 over 0.3 s, reaching 0.8 at 0.15 s, before the sound
            // stops.
            _as.pitch = Mathf.Lerp(0.6f, 1, 1 - elapsed / 0.3f);
            elapsed += Time.deltaTime;
            yield return null;
        }
        _as.Stop();
    }

    public void Explode()
    {
        if (!DoesExplode) return;
        // Destroy takes effect at the end of the frame, so transform.position is still valid
        // below.
        Destroy(gameObject);
        if (!_donor.IsCompleted)
            _donor.CompleteNow();
        RemoteMissileLauncher launcher = _donor.Result.GetComponent<RemoteMissileLauncher>();
        RemoteMissile payload = launcher.MissilePrefab.GetComponent<RemoteMissile>();
        foreach (var effect in payload.SpawnOnExplode)
            Instantiate(effect, transform.position, Quaternion.identity);
    }

    public void TurnOn(bool on)
    {
        if (on == On || Broken) return;
        if (!Application.isEditor)
        {
            AIEntity.IFFCode = GM.CurrentPlayerBody.GetPlayerIFF();
        }
        
        if (on)
        {
            _controller = FindObjectOfType<RemoteControlDroneController>();
            // With no controller in the scene, or one already paired to another drone, the drone
            // stays off and On is left unchanged.
            if (!_controller || !_controller.SetConnectedDrone(this)) return;
            if (!IsCameraDamaged)
            {
                Camera.targetTexture = _controller.RenderTexture;
                Camera.enabled = true;
            }
        }
        else
        {
            StopDrone();
            Camera.enabled = false;
            ClearOutRenderTexture(Camera.targetTexture);
            _controller.SetConnectedDrone(null);
            Camera.targetTexture = null;
        }

        On = on;
    }

    public void Drive(Vector2 lAxes, Vector2 rAxes, bool trigger)
    {
        _lateralInput = lAxes;
        _otherInput = rAxes;
        if (trigger) Explode();
    }

    private void ClearOutRenderTexture(RenderTexture renderTexture)
    {
        RenderTexture rt = RenderTexture.active;
        RenderTexture.active = renderTexture;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = rt;
    }

    private int _shotsTaken = 0;
    public void Damage(Damage dam)
    {
        
        if (dam.Class == FistVR.Damage.DamageClass.Projectile)
        {
            _shotsTaken++;
            // The fifth projectile hit breaks the drone. TurnOn(false) runs before Broken is set,
            // because TurnOn returns early once Broken is true.
            if (_shotsTaken > 4)
            {
                TurnOn(false);
                Broken = true;
                _rb.AddTorque(Random.insideUnitSphere * 10);
            }
        } else if(dam.Class == FistVR.Damage.DamageClass.Explosive)
        {
            Explode();
        }
    }
}
