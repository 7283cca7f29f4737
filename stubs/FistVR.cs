// Plain stand-in for the game's own assembly (FistVR), not the game: hands that take and let go of objects,
// locomotion by stick, the item database, the player body, sound, damage and the donor items, with the members
// the plug-in calls and what a host needs to drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FistVR
{
    public enum ControlMode { Vive, Index, WMR }

    public struct HandInput
    {
        public bool TriggerDown;
        public Vector3 Pos;
        public Quaternion Rot;
        public Vector2 Secondary2AxisInputAxes, TouchpadAxes;
        public bool Secondary2AxisInputDown, Secondary2AxisInputPressed, Secondary2AxisInputUp;
        public bool Secondary2AxisCenterDown, Secondary2AxisCenterPressed, Secondary2AxisCenterUp;
        public bool Secondary2AxisNorthDown, Secondary2AxisNorthPressed, Secondary2AxisNorthUp;
        public bool Secondary2AxisEastDown, Secondary2AxisEastPressed, Secondary2AxisEastUp;
        public bool Secondary2AxisSouthDown, Secondary2AxisSouthPressed, Secondary2AxisSouthUp;
        public bool Secondary2AxisWestDown, Secondary2AxisWestPressed, Secondary2AxisWestUp;
        public bool TouchpadDown, TouchpadPressed, TouchpadUp;
        public bool TouchpadCenterDown, TouchpadCenterPressed, TouchpadCenterUp;
        public bool TouchpadNorthDown, TouchpadNorthPressed, TouchpadNorthUp;
        public bool TouchpadEastDown, TouchpadEastPressed, TouchpadEastUp;
        public bool TouchpadSouthDown, TouchpadSouthPressed, TouchpadSouthUp;
        public bool TouchpadWestDown, TouchpadWestPressed, TouchpadWestUp;
    }

    public class FVRViveHand : MonoBehaviour
    {
        public FVRViveHand OtherHand;
        public ControlMode CMode;
        public HandInput Input;
        public FVRInteractiveObject CurrentInteractable;

        // Lets go of what the hand holds, then takes obj; null only lets go.
        public void ForceSetInteractable(FVRInteractiveObject obj)
        {
            FVRInteractiveObject held = CurrentInteractable;
            CurrentInteractable = obj;
            if (held) held.EndInteraction(this);
            if (obj) obj.BeginInteraction(this);
        }

        private void Update()
        {
            if (CurrentInteractable) CurrentInteractable.UpdateInteraction(this);
        }
    }

    public class FVRInteractiveObject : MonoBehaviour
    {
        protected FVRViveHand m_hand;

        // Held while a hand has it as CurrentInteractable.
        public bool IsHeld => Array.Exists(FindObjectsOfType<FVRViveHand>(), h => h.CurrentInteractable == this);

        protected virtual void Awake() { }
        public virtual void BeginInteraction(FVRViveHand hand) => m_hand = hand;
        public virtual void UpdateInteraction(FVRViveHand hand) { }
        public virtual void EndInteraction(FVRViveHand hand) => m_hand = null;
        public virtual void SimpleInteraction(FVRViveHand hand) { }

        public void ForceBreakInteraction()
        {
            if (m_hand && m_hand.CurrentInteractable == this) m_hand.ForceSetInteractable(null);
        }
    }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
        public Transform PoseOverride;
        public FVRQuickBeltSlot QuickbeltSlot;
        public virtual void SetQuickBeltSlot(FVRQuickBeltSlot slot) => QuickbeltSlot = slot;
    }

    public class FVRQuickBeltSlot : MonoBehaviour { }

    public class FVRMovementManager : MonoBehaviour
    {
        public FVRViveHand[] Hands;

        private void Update()
        {
            foreach (FVRViveHand hand in Hands) UpdateMovementWithHand(hand);
        }

        // Walks the player at up to 2 m/s by the hand's stick, or its touchpad where the controller has
        // none; not inlined, so a patch holds for every caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMovementWithHand(FVRViveHand hand)
        {
            Vector2 axes = hand.CMode == ControlMode.Index || hand.CMode == ControlMode.WMR ? hand.Input.Secondary2AxisInputAxes : hand.Input.TouchpadAxes;
            GM.CurrentPlayerBody.transform.position += new Vector3(axes.x, 0, axes.y) * (2 * Time.deltaTime);
        }
    }

    public class FVRPlayerBody : MonoBehaviour
    {
        public int IFF;
        public int GetPlayerIFF() => IFF;
    }

    public static class GM
    {
        public static FVRPlayerBody CurrentPlayerBody;
    }

    public class AIEntity : MonoBehaviour
    {
        public int IFFCode;
    }

    public static class IM
    {
        public static readonly Dictionary<string, FVRObject> OD = new();
    }

    // An item database entry; its prefab loads over a few frames, as from a bundle.
    public class FVRObject(GameObject prefab)
    {
        public AnvilCallback<GameObject> GetGameObjectAsync() => new(prefab, 3);
    }

    // A load under way: a coroutine that finishes after its frames, or at once with CompleteNow.
    public class AnvilCallback<T>(T asset, int frames) : IEnumerator
    {
        public bool IsCompleted => frames <= 0;
        public T Result => IsCompleted ? asset : default;
        public object Current => null;
        public bool MoveNext() => --frames > 0;
        public void CompleteNow() => frames = 0;
        public void Reset() => throw new NotSupportedException();
    }

    public enum FVRPooledAudioType { UIChirp }

    public class AudioEvent { }

    public static class SM
    {
        // No audio device here: the sound plays nowhere.
        public static void PlayCoreSound(FVRPooledAudioType type, AudioEvent clipSet, Vector3 pos) { }
    }

    public class Damage
    {
        public enum DamageClass { Projectile, Melee, Explosive }
        public DamageClass Class;
    }

    public interface IFVRDamageable
    {
        void Damage(Damage dam);
    }

    public class RemoteMissileLauncher : MonoBehaviour
    {
        public GameObject MissilePrefab;
    }

    public class RemoteMissile : MonoBehaviour
    {
        public GameObject[] SpawnOnExplode;
    }
}
