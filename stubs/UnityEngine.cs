// Plain stand-in for the Unity engine (UnityEngine), not the engine itself: the members the plug-in calls, with
// real vector math, a scene of live objects, a simple rigid-body step and a frame call (Engine) that a host
// drives. There is no renderer, audio device or transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        /// <summary>
        /// A zero normal divides by zero and gives NaN here, unlike Unity, which returns the vector
        /// unchanged when the normal is close to zero.
        /// </summary>
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 normal) => v - normal * (Dot(v, normal) / Dot(normal, normal));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 v = axis.normalized * MathF.Sin(angle * Mathf.Deg2Rad / 2);
            return new(v.x, v.y, v.z, MathF.Cos(angle * Mathf.Deg2Rad / 2));
        }

        // Unity's order: around z, then x, then y.
        public static Quaternion Euler(Vector3 e) => AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, new(1, 0, 0)) * AngleAxis(e.z, Vector3.forward);

        // With the world's up, looking along f is a pitch then a yaw.
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return f == Vector3.zero ? identity : Euler(new(-MathF.Asin(f.y) * Mathf.Rad2Deg, MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, sign = dot < 0 ? -1 : 1;
            float angle = MathF.Acos(MathF.Min(1, dot * sign)), sin = MathF.Sin(angle);
            // Nearly equal rotations blend straight, which is the limit of the arc.
            float wa = sin < 1e-5f ? 1 - t : MathF.Sin((1 - t) * angle) / sin;
            float wb = (sin < 1e-5f ? t : MathF.Sin(t * angle) / sin) * sign;
            Quaternion q = new(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color clear => default;
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Abs(float f) => MathF.Abs(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        private static readonly System.Random _random = new();
        /// <summary>
        /// NextDouble is below 1, so max is never returned, unlike Unity's float Range, which
        /// includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new(Range(-1, 1), Range(-1, 1), Range(-1, 1)); while (v.magnitude > 1);
                return v;
            }
        }
    }

    // One frame is one physics step.
    public static class Time
    {
        public static float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
    }

    public static class Physics
    {
        public static Vector3 gravity = new(0, -9.81f, 0);
    }

    public static class Application
    {
        // This is a player, not the editor.
        public static bool isEditor => false;
    }

    public enum Space { World, Self }

    public class HeaderAttribute(string header) : Attribute
    {
        public readonly string header = header;
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // False for null and for destroyed objects.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new(original.name + "(Clone)");
            clone.SetActive(false);
            foreach (Component c in original.components.Where(c => c is not Transform))
                clone.Attach((Component)c.MemberwiseClone());
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetActive(original.activeSelf);
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o && o.activeSelf).SelectMany(o => o.components.Where(c => c && c.enabled).OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            c.awake = false;
            components.Add(c);
            if (activeSelf) c.Send("Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Awake runs once, when a component's object is first active.
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                foreach (Component c in components.ToArray()) c.Send("Awake");
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o && o.activeSelf && o.name == name);
    }

    public class Component : Object
    {
        internal bool awake;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool enabled = true;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Calls a message method such as Update, whatever its access, as the engine does.
        internal void Send(string message)
        {
            if (message == "Awake")
            {
                if (awake) return;
                awake = true;
            }
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    // Without parents, local and world place are the same.
    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 position { get => localPosition; set => localPosition = value; }
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value); }

        public void Rotate(Vector3 eulers, Space relativeTo) =>
            localRotation = relativeTo == Space.Self ? localRotation * Quaternion.Euler(eulers) : Quaternion.Euler(eulers) * localRotation;
    }

    public class MonoBehaviour : Component
    {
        // Runs to the first yield now, then on to the next yield each frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.routines.Add((this, routine));
        }
    }

    // Unit mass and inertia; moved by the frame call.
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float drag, angularDrag = 0.05f;
        private Quaternion? _moveRotation;
        private Vector3 _torque;

        public Quaternion rotation => transform.rotation;
        public void MoveRotation(Quaternion rot) => _moveRotation = rot;
        public void AddTorque(Vector3 torque) => _torque += torque;

        internal void Step(float dt)
        {
            velocity = (velocity + Physics.gravity * dt) * Mathf.Clamp01(1 - drag * dt);
            angularVelocity = (angularVelocity + _torque * dt) * Mathf.Clamp01(1 - angularDrag * dt);
            _torque = Vector3.zero;
            transform.position += velocity * dt;
            Quaternion spin = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity);
            transform.rotation = spin * (_moveRotation ?? transform.rotation);
            _moveRotation = null;
        }
    }

    public class AudioSource : Component
    {
        public float pitch = 1, volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, since no clip ever ends here, unlike Unity, where it
        /// turns false when a clip finishes or when there is no clip.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
    }

    public class Camera : Component
    {
        public RenderTexture targetTexture;
    }

    public static class GL
    {
        // No renderer: a render texture holds no pixels here, so there is nothing to clear.
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class Renderer : Component { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    // The host's part: a fresh scene and a frame call.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new();
        internal static readonly List<Object> doomed = new();

        public static void NewScene()
        {
            objects.ForEach(Kill);
            objects.Clear();
            routines.Clear();
            doomed.Clear();
        }

        public static void Frame()
        {
            // Start, OnEnable and OnDisable are never sent here, unlike Unity, which calls Start
            // before a behaviour's first Update.
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) b.Send("FixedUpdate");
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(Time.fixedDeltaTime);
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) b.Send("Update");
            // Every yielded value waits exactly one frame, so WaitForSeconds and other yield
            // instructions are not honoured as in Unity. A routine also keeps running while its
            // object is inactive, unlike Unity, which stops coroutines when the object is
            // deactivated.
            foreach (var r in routines.ToArray())
                if (!r.owner || !r.routine.MoveNext()) routines.Remove(r);
            doomed.ForEach(Kill);
            doomed.Clear();
        }

        private static void Kill(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g) g.components.ForEach(c => c.destroyed = true);
        }
    }
}
