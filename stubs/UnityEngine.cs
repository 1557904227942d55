// Stand-in for the Unity engine: what the scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class SerializeField : Attribute { }
public class Space : Attribute { }
public class HideInInspector : Attribute { }

public record struct Vector2(float x, float y)
{
    public static Vector2 zero => new();
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

public record struct Vector3(float x, float y, float z)
{
    public Vector3(float x, float y) : this(x, y, 0) { }
    public static Vector3 zero => new();
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    /// <summary>
    /// A zero vector gives NaN here, while Unity returns the zero vector.
    /// </summary>
    public Vector3 normalized => this * (1 / magnitude);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    /// <summary>
    /// z is left out here, while Unity prints all three components.
    /// </summary>
    public override string ToString() => $"({x:0.00}, {y:0.00})";
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color white => new(1, 1, 1, 1);
    public static Color red => new(1, 0, 0, 1);
}

public static class Mathf
{
    public static float Sin(float f) => MathF.Sin(f);
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

public static class Random
{
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
}

public static class Time
{
    /// <summary>
    /// deltaTime is fixed at 1/60 in this stub; Unity's varies each frame.
    /// </summary>
    public static float time, deltaTime = 1 / 60f;
    /// <summary>
    /// This follows game time here, unlike Unity, which reports wall-clock time since startup.
    /// </summary>
    public static float realtimeSinceStartup => time;
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in memory here, while Unity saves them between runs.
    /// </summary>
    static Dictionary<string, int> ints = new();
    public static bool HasKey(string key) => ints.ContainsKey(key);
    public static int GetInt(string key) => ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => ints[key] = value;
    public static void DeleteAll() => ints.Clear();
}

public class GameObject
{
    internal static List<GameObject> all = new();
    internal List<Component> components = new();
    public string name, tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;

    public GameObject(string name = "")
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public bool activeInHierarchy => activeSelf && transform.parent?.gameObject.activeInHierarchy != false;
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }
}

public class Component
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    internal Component CopyTo(GameObject owner)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

// Keeps world positions, so that a position set reads back unchanged.
public class Transform : Component
{
    Vector3 world;
    Transform up;
    internal List<Transform> children = new();

    public Vector3 position
    {
        get => world;
        set
        {
            children.ForEach(c => c.position += value - world);
            world = value;
        }
    }

    public Vector3 localPosition
    {
        get => world - (up?.world ?? Vector3.zero);
        set => position = value + (up?.world ?? Vector3.zero);
    }

    public Transform parent
    {
        get => up;
        set
        {
            up?.children.Remove(this);
            up = value;
            up?.children.Add(this);
        }
    }

    public void SetParent(Transform parent) => this.parent = parent;
    public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.coroutines.Add(routine);

    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
        // Components are copied shallowly and children are not cloned, unlike Unity, which clones
        // the whole hierarchy.
        copy.components.AddRange(original.components.Skip(1).Select(c => c.CopyTo(copy)));
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        return copy;
    }

    public static void Destroy(GameObject obj)
    {
        obj.transform.parent = null;
        // The object goes away at once here, while Unity defers destruction to the end of the
        // frame.
        Remove(obj.transform);
    }

    static void Remove(Transform t)
    {
        GameObject.all.Remove(t.gameObject);
        t.children.ForEach(Remove);
    }
}

public class WaitUntil
{
    internal Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
}

public class WaitForSecondsRealtime : WaitUntil
{
    public WaitForSecondsRealtime(float seconds) : base(Until(Time.time + seconds)) { }
    static Func<bool> Until(float end) => () => Time.time >= end;
}

public class SpriteRenderer : Behaviour
{
    public Color color = Color.white;
}

public class LineRenderer : Behaviour
{
    public string sortingLayerName;
    public int sortingOrder;
    public Vector3[] points = new Vector3[0];
    public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
    public void SetPosition(int index, Vector3 position) => points[index] = position;
}

public class Material
{
    public Dictionary<string, Vector2> offsets = new();
    public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
}

public class AudioSource : Behaviour
{
    public bool mute;
}

public class Camera : Behaviour
{
    public static Camera main => GameObject.all.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy)?.GetComponent<Camera>();

    // Orthographic: a screen of 800 x 600 pixels, 10 a unit.
    public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x - 400) / 10, (p.y - 300) / 10, p.z);
}

public enum TouchPhase { Began }

public record struct Touch(TouchPhase phase, Vector2 position);

public static class Input
{
    public static bool touchSupported = true, mouseDown;
    public static float axis;
    public static Vector3 mousePosition;
    public static List<Touch> touches = new();
    public static int touchCount => touches.Count;
    public static Touch GetTouch(int index) => touches[index];
    public static float GetAxis(string name) => name == "Horizontal" ? axis : 0;
    /// <summary>
    /// Only button 0 is ever down here; Unity reports all mouse buttons.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
}

public record Collision2D(GameObject gameObject)
{
    public Transform transform => gameObject.transform;
}

public class BoxCollider2D : Behaviour
{
    public Vector2 size;
    internal Vector2 min => (Vector2)transform.position + size * -0.5f;
    internal Vector2 max => (Vector2)transform.position + size * 0.5f;
    internal bool Overlaps(BoxCollider2D o) => min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y;
}

public class Rigidbody2D : Component
{
    public bool simulated = true;
    public Vector2 velocity;
    internal List<BoxCollider2D> contacts = new();
}

public record struct RaycastHit2D(Vector2 point, Transform transform)
{
    public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
}

public static class Physics2D
{
    static IEnumerable<BoxCollider2D> Boxes() => Engine.Active<BoxCollider2D>().Where(b => b.enabled);

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
    {
        Vector2 d = ((Vector3)direction).normalized;
        RaycastHit2D hit = new RaycastHit2D();
        foreach (BoxCollider2D box in Boxes())
        {
            float x1 = (box.min.x - origin.x) / d.x, x2 = (box.max.x - origin.x) / d.x, y1 = (box.min.y - origin.y) / d.y, y2 = (box.max.y - origin.y) / d.y;
            float enter = Math.Max(Math.Min(x1, x2), Math.Min(y1, y2));
            // A box that contains the origin has enter ≤ 0 and is skipped, while Unity by default
            // reports colliders that the ray starts in.
            if (enter > 0 && enter <= Math.Min(Math.Max(x1, x2), Math.Max(y1, y2)) && enter <= distance)
            {
                hit = new RaycastHit2D(origin + d * enter, box.transform);
                distance = enter;
            }
        }
        return hit;
    }

    // Bodies fall; a falling body that meets a box is held on its top.
    internal static void Step()
    {
        foreach (Rigidbody2D body in Engine.Active<Rigidbody2D>())
        {
            List<BoxCollider2D> touching = new();
            BoxCollider2D own = body.GetComponent<BoxCollider2D>();
            if (body.simulated)
            {
                body.velocity += new Vector2(0, -9.81f) * Time.deltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                touching = Boxes().Where(b => b != own && b.Overlaps(own)).ToList();
            }
            foreach (BoxCollider2D box in touching.Where(b => body.velocity.y <= 0))
            {
                body.transform.position += new Vector3(0, box.max.y - own.min.y);
                body.velocity = new Vector2(body.velocity.x, 0);
            }
            // Messages go only to the moving body's components, while Unity also informs the other
            // object.
            Tell(body, "OnCollisionEnter2D", touching.Except(body.contacts));
            Tell(body, "OnCollisionExit2D", body.contacts.Except(touching));
            body.contacts = touching;
        }
    }

    static void Tell(Rigidbody2D body, string message, IEnumerable<BoxCollider2D> boxes)
    {
        foreach (BoxCollider2D box in boxes.ToList())
        {
            body.gameObject.components.ForEach(c => Engine.Send(c, message, new Collision2D(box.gameObject)));
        }
    }
}

public static class Engine
{
    internal static List<IEnumerator> coroutines = new();

    internal static List<T> Active<T>() => GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

    internal static void Send(Component c, string message, params object[] args) => c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);

    internal static bool Resume(IEnumerator routine)
    {
        while (!(routine.Current is WaitUntil wait && !wait.predicate()))
        {
            if (!routine.MoveNext())
            {
                return false;
            }
        }
        return true;
    }

    // Runs one frame; a scene requested before it loads first.
    public static void Frame()
    {
        if (SceneManager.requested != null)
        {
            GameObject.all.Clear();
            coroutines.Clear();
            SceneManager.Load();
        }
        Time.time += Time.deltaTime;
        foreach (MonoBehaviour m in Active<MonoBehaviour>().Where(m => m.enabled && !m.started).ToList())
        {
            m.started = true;
            Send(m, "Start");
        }
        Physics2D.Step();
        Active<MonoBehaviour>().Where(m => m.enabled).ToList().ForEach(m => Send(m, "Update"));
        coroutines.RemoveAll(r => !Resume(r));
        Input.mouseDown = false;
        Input.axis = 0;
        Input.touches.Clear();
    }
}
