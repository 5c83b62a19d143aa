// A plain stand-in for the Unity engine: what the scripts call, and the engine's own part (the
// scene and its frame) for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    public static Vector3 up => N.Vector3.UnitY;
    public static Vector3 forward => N.Vector3.UnitZ;
    public float sqrMagnitude => ((N.Vector3)this).LengthSquared();
    /// <summary>
    /// For a zero vector this gives NaN components, unlike Unity, whose Normalize sets a too-small
    /// vector to zero.
    /// </summary>
    public void Normalize() => this = N.Vector3.Normalize(this);
    public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
    public static Vector3 operator *(Vector3 a, float f) => (N.Vector3)a * f;
}

public struct Quaternion
{
    const float Deg = MathF.PI / 180;
    N.Quaternion q;
    // Yaw, pitch and roll is Unity's order: z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg) };
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };
    public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
}

public static class Mathf
{
    public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Abs(float v) => Math.Abs(v);
    public static float Sqrt(float v) => MathF.Sqrt(v);
}

public static class Time
{
    public static float time, deltaTime;
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public enum KeyCode { Space }

public static class Input
{
    // The host's part sets the axes and the keys held this frame.
    public static readonly Dictionary<string, float> axes = new();
    public static readonly HashSet<KeyCode> held = new();
    internal static HashSet<KeyCode> last = new();
    /// <summary>
    /// An unset axis reads as 0 here, unlike Unity, which throws for an axis not set up in its
    /// input manager.
    /// </summary>
    public static float GetAxis(string name) => axes.GetValueOrDefault(name);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
    public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine(message);
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class RequireComponent : Attribute
{
    /// <summary>
    /// The attribute does nothing here, whereas Unity's AddComponent also adds the required
    /// component.
    /// </summary>
    public RequireComponent(Type type) { }
}

public struct LayerMask
{
    int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };

    // The index of the name among the layers of ProjectSettings/TagManager.asset.
    public static int NameToLayer(string name) =>
        File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings/TagManager.asset"))
            .SkipWhile(l => l != "  layers:").Skip(1).TakeWhile(l => l.StartsWith("  -"))
            .Select(l => l.Substring(3).Trim()).ToList().IndexOf(name);
}

public class GameObject
{
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    internal readonly List<Component> components = new();

    public GameObject()
    {
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool CompareTag(string t) => tag == t;
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour { }

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
    Transform parent;
    readonly List<Transform> children = new();

    public Vector3 position => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
    public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
    public Vector3 forward => rotation * Vector3.forward;

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p.children.Add(this);
    }

    // About its own axes.
    public void Rotate(Vector3 e) => localRotation = localRotation * Quaternion.Euler(e.x, e.y, e.z);
    public IEnumerator GetEnumerator() => children.GetEnumerator();
}

public class Camera : Behaviour
{
    public int cullingMask = -1;
    public static Camera main => Engine.scene.Where(o => o.CompareTag("MainCamera"))
        .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c?.enabled == true);
}

public class Rigidbody : Component
{
    public Vector3 velocity;
}

public class Collider : Component
{
    public Vector3 size; // a box around its object
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);

    // The colliders on layers in the mask whose box lies within radius of the position.
    public static Collider[] OverlapSphere(Vector3 position, float radius, int mask) =>
        Engine.scene.Where(o => (mask >> o.layer & 1) == 1).Select(o => o.GetComponent<Collider>())
            .Where(c => c != null && N.Vector3.Distance(position, N.Vector3.Clamp(position,
                c.transform.position + c.size * -0.5f, c.transform.position + c.size * 0.5f)) <= radius).ToArray();
}

// The engine's own part, driven by the host: the scene and the frame.
public static class Engine
{
    internal static readonly List<GameObject> scene = new();
    static readonly HashSet<MonoBehaviour> started = new();

    public static void LoadScene()
    {
        scene.Clear();
        started.Clear();
        Time.time = 0;
    }

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        var behaviours = scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        foreach (var b in behaviours.Where(started.Add).ToList())
            Call(b, "Start");
        // Start and Update run here even when enabled is false, unlike Unity, which skips both for
        // disabled behaviours.
        foreach (var b in behaviours)
            Call(b, "Update");
        Input.last = new HashSet<KeyCode>(Input.held);
    }

    /// <summary>
    /// Only non-public Start and Update are found here, while Unity calls them whatever their
    /// access; Unity also calls Awake, which this stub never does.
    /// </summary>
    static void Call(MonoBehaviour b, string name) =>
        b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(b, null);
}
