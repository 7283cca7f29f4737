/*
 * Handheld controller paired with one drone at a time. Each frame it reads the holding hand's
 * right stick or touchpad, joins it with the left axes sent by the alternate grip, and passes both
 * plus the trigger to the drone. Every StatusUpdateDelay seconds it rewrites its screen with the
 * drone's position, distance and health. It detonates the drone beyond 150 units. Grabbing and
 * releasing it trades holds with the alternate grip.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;

public class RemoteControlDroneController : FVRPhysicalObject
{
    [Header("Drone stuff")]
    public RemoteControlDroneControllerAlternateGrip AltGrip;
    public RawImage RenderTarget;
    public GameObject TutorialImage;
    public GameObject TopScreenText;
    public Text ScreenText;
    public RenderTexture RenderTexture;
    
    public float StatusUpdateDelay = 0.5f;
    private float _elapsed;

    private bool _flashedLastTime;

    private Vector2 _lAxes;
    private Vector2 _rAxes;
    
    private RemoteControlDrone _connectedDrone;

    public bool SetConnectedDrone(RemoteControlDrone drone)
    {
        // Refuses a second drone while one is connected; null lets the connected drone go.
        if (_connectedDrone && drone) return false;
        _connectedDrone = drone;
        if (_connectedDrone)
        {
            // A damaged camera shows status text in place of the live feed.
            RenderTarget.gameObject.SetActive(!drone.IsCameraDamaged);
            TopScreenText.SetActive(drone.IsCameraDamaged);
            TutorialImage.SetActive(false);
        }
        else
        {
            RenderTarget.gameObject.SetActive(false);
            TopScreenText.SetActive(true);
        }
        
        return true;
    }

    public void CameraFeedLost()
    {
        RenderTarget.gameObject.SetActive(false);
        TopScreenText.SetActive(true);
    }
    
    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed > StatusUpdateDelay)
        {
            _elapsed = 0;
            UpdateStatus();
        }

        if (_connectedDrone && Vector3.Distance(_connectedDrone.transform.position, transform.position) > 150)
        {
            _connectedDrone.Explode();
        }
    }

    public void SetLAxes(Vector2 axes)
    {
        _lAxes = axes;
    }

    private bool _blockExplode;
    public override void BeginInteraction(FVRViveHand hand)
    {
        // If the other hand held the controller by proxy through the alternate grip, that hand
        // goes back to the grip before this hand takes the main grip.
        if(AltGrip.IsProxyGrabbing) AltGrip.EndProxyGrab(hand.OtherHand);
        base.BeginInteraction(hand);
        // A trigger press that grabs the controller must not detonate the drone. The flag is
        // cleared by the first UpdateInteraction that sees the trigger go down.
        _blockExplode = hand.Input.TriggerDown;
    }

    public override void EndInteraction(FVRViveHand hand)
    {
        base.EndInteraction(hand);
        // If the other hand still holds the alternate grip, it takes over the main grip by proxy;
        // else a proxy hold that is let go ends, with no hand to hand back.
        if(AltGrip.IsHeld) AltGrip.BeginProxyGrab(hand.OtherHand);
        else if(AltGrip.IsProxyGrabbing) AltGrip.EndProxyGrab(null);
    }

    public override void UpdateInteraction(FVRViveHand hand)
    {
        base.UpdateInteraction(hand);
        
        // Index and WMR hands read the thumbstick and other hands read the touchpad, matching what
        // the movement hook blanks.
        if (hand.CMode == ControlMode.Index || hand.CMode == ControlMode.WMR)
            _rAxes = hand.Input.Secondary2AxisInputAxes;
        else
            _rAxes = hand.Input.TouchpadAxes;

        // This dead zone applies to climb only: a |y| below 0.8 becomes 0. So 0.5 holds altitude,
        // while 0.9 climbs at 9 with the default MaxUpDownSpeed of 10.
        if (Mathf.Abs(_rAxes.y) < 0.8f) _rAxes.y = 0;
        
        if (_connectedDrone) _connectedDrone.Drive(_lAxes, _rAxes, hand.Input.TriggerDown && !_blockExplode);
        _blockExplode = _blockExplode && !hand.Input.TriggerDown;
    }

    private void UpdateStatus()
    {
        Vector3 pos = Vector3.zero;
        string wiConn = "  <color=red>FAIL</color>";
        string wiCam = "  <color=red>FAIL</color>";
        string wiRot = "  <color=red>FAIL</color>";
        string strFlash = "";
        float dist = 0;
        
        if (_connectedDrone)
        {
            pos = _connectedDrone.transform.position;
            wiCam = !_connectedDrone.IsCameraDamaged ? "  <color=green>OK  </color>" : "  <color=red>FAIL</color>";
            
            dist = Vector3.Distance(transform.position, pos);

            switch (_connectedDrone.NumRotorsDamaged)
            {
                case 0:
                    wiRot = "  <color=green>OK  </color>";
                    break;
                case 1:
                    wiRot = "  <color=yellow>WARN</color>";
                    break;
                default:
                    wiRot = "  <color=red>FAIL</color>";
                    break;
            }
            
            // This flag toggles on every status update, so the TOO FAR warning blinks at
            // StatusUpdateDelay intervals.
            _flashedLastTime = !_flashedLastTime;
            // Between 100 and 150 units the link shows a warning; past 150, Update detonates the
            // drone.
            if (dist > 100)
            {
                wiConn = "  <color=yellow>WARN</color>";
                if (_flashedLastTime) strFlash = "<color=red>!! TOO FAR</color>";
            }
            else
            {
                wiConn = "  <color=green>OK  </color>";
            }
        }
        
        // Altitude is the Y coordinate. The 0.## format prints at most two decimals, for example
        // 12.5 rather than 12.50.
        ScreenText.text = string.Format("Position: (X {0:0.##}, Z {1:0.##})\nAltitude: {2:0.##}\nDistance: {3:0.##} {4}\n\nStatus\n{5} Connection\n{6} Camera\n{7} Rotors\n\nInputs\nL (X {8:0.##}, Y {9:0.##})\nR (X {10:0.##}, Y {11:0.##})",
            pos.x, pos.z, pos.y,
            dist, strFlash,
            wiConn, wiCam, wiRot,
            _lAxes.x, _lAxes.y, _rAxes.x, _rAxes.y);
    }
}
