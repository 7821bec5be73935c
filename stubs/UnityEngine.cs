// Stand-in for the Unity engine (UnityEngine): only the members the scripts call, and Engine, the host's
// plain frame loop with scenes, coroutines and trigger messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool dead;

    internal virtual bool Dead => dead;

    public static void Destroy(Object target)
    {
        // Marks the object dead at once, so it compares equal to null in the same frame, where
        // Unity waits until the frame ends; on a component only its own flag is set, which nothing
        // reads, so the component stays, unlike Unity, which removes it.
        target.dead = true;
        (target as GameObject)?.transform.children.ForEach(child => Destroy(child.gameObject));
    }

    public static void DestroyObject(Object target) => Destroy(target);

    public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

    // As in Unity, a destroyed object equals null.
    public static bool operator ==(Object a, Object b) => a is null || a.Dead ? b is null || b.Dead : ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    public List<Component> components = new List<Component>();
    internal bool keep;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => !dead && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only sets the flag; Unity also sends OnEnable or OnDisable.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        // The new script's Awake waits for the next Step, whereas Unity calls it during
        // AddComponent on an active object.
        T component = new T { name = name, gameObject = this };
        components.Add(component);
        return component;
    }

    /// <summary>
    /// An unknown tag gives null here, unlike Unity, which throws.
    /// </summary>
    public static GameObject FindWithTag(string tag) => Engine.objects.Find(g => g.tag == tag && g.activeInHierarchy);

    public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
}

public class Component : Object
{
    public GameObject gameObject;

    internal override bool Dead => gameObject.dead;

    public Transform transform => gameObject.transform;

    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

// A child follows its parent's position; rotation is the object's own.
public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    internal List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
        set => localPosition = parentTransform is null ? value : value - parentTransform.position;
    }

    public Vector3 forward => rotation * Vector3.forward;

    public Transform root => parentTransform is null ? this : parentTransform.root;

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            Engine.routines.Add((this, routine));
        }
    }

    public static void print(object message) => Debug.Log(message);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 forward => new Vector3(0, 0, 1);

    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
}

// A turn about the up axis alone: the bus and the passengers move on flat ground.
public struct Quaternion
{
    public float yaw;

    public static Quaternion identity => new Quaternion();

    public static Quaternion LookRotation(Vector3 forward) => new Quaternion { yaw = (float)Math.Atan2(forward.x, forward.z) };

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
        new Quaternion { yaw = a.yaw + (float)Math.IEEERemainder(b.yaw - a.yaw, 2 * Math.PI) * Math.Clamp(t, 0, 1) };

    public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(
        v.x * MathF.Cos(q.yaw) + v.z * MathF.Sin(q.yaw), v.y, v.z * MathF.Cos(q.yaw) - v.x * MathF.Sin(q.yaw));
}

public class Rigidbody : Component
{
    public Vector3 velocity;
}

public class Collider : Component
{
    public bool enabled = true, isTrigger;
    public float radius = 0.5f;
}

public class Animator : Component
{
    public void SetBool(string name, bool value)
    {
    }

    public void SetTrigger(string name)
    {
    }
}

public class AudioSource : Component
{
    public float clipLength = 1;
    float end;

    public bool isPlaying => Time.unscaledTime < end;

    public void Play()
    {
        end = Time.unscaledTime + clipLength;
        Debug.Log(name + " plays");
    }
}

public static class AudioListener
{
    public static bool pause;
}

public class Camera : Component
{
    public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
}

public class Sprite : Object
{
}

public static class Time
{
    public static float timeScale = 1, deltaTime, time, unscaledTime;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

// Kept in memory for the run.
public static class PlayerPrefs
{
    public static SortedDictionary<string, int> saved = new SortedDictionary<string, int>();

    public static int GetInt(string key) => saved.GetValueOrDefault(key);

    public static void SetInt(string key, int value) => saved[key] = value;
}

public enum NetworkReachability
{
    NotReachable,
    ReachableViaLocalAreaNetwork
}

public static class Application
{
    public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static bool quitting;

    public static void OpenURL(string url) => Debug.Log("Opening " + url);

    /// <summary>
    /// Only sets a flag that the host's read loop checks, where a Unity player would close.
    /// </summary>
    public static void Quit() => quitting = true;
}

public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public class WaitUntil : CustomYieldInstruction
{
    readonly Func<bool> predicate;

    public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

    public override bool keepWaiting => !predicate();
}

// Waits in game time, so it stands still while Time.timeScale is 0.
public class WaitForSeconds : CustomYieldInstruction
{
    readonly float end;

    public WaitForSeconds(float seconds) => end = Time.time + seconds;

    public override bool keepWaiting => Time.time < end;
}

public class AsyncOperation
{
    public float progress;
    public bool allowSceneActivation = true;
    internal int scene;
}

// The engine's running part, stepped by the host: a scene load asked for, then Awake, Start and Update on
// active objects, coroutines, rigidbodies moving by their velocity, and trigger messages.
public static class Engine
{
    public static List<GameObject> objects = new List<GameObject>();
    internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
    internal static List<AsyncOperation> loading = new List<AsyncOperation>();
    internal static Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
    internal static Scene active;
    internal static int next = -1;
    static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    public static void Register(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

    public static void Reset()
    {
        objects.ForEach(g => g.dead = true);
        objects.Clear();
        routines.Clear();
        loading.Clear();
        scenes.Clear();
        touching.Clear();
        PlayerPrefs.saved.Clear();
        next = -1;
        Time.timeScale = 1;
        Time.time = Time.unscaledTime = 0;
        AudioListener.pause = Application.quitting = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static void Run(float seconds, float step)
    {
        for (int frame = (int)Math.Round(seconds / step); frame > 0; frame--)
        {
            Step(step);
        }
    }

    public static void Step(float step)
    {
        if (next >= 0)
        {
            Load();
        }
        Time.deltaTime = step * Time.timeScale;
        Time.time += Time.deltaTime;
        Time.unscaledTime += step;
        List<MonoBehaviour> behaviours = Active<MonoBehaviour>();
        foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        foreach (MonoBehaviour b in behaviours.Where(b => b.awoken && !b.started && b.gameObject.activeInHierarchy))
        {
            b.started = true;
            Send(b, "Start");
        }
        foreach (MonoBehaviour b in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy))
        {
            Send(b, "Update");
        }
        routines.RemoveAll(r => r.owner.Dead);
        foreach (var r in routines.ToList())
        {
            if (!(r.routine.Current is CustomYieldInstruction wait && wait.keepWaiting) && !r.routine.MoveNext())
            {
                routines.Remove(r);
            }
        }
        foreach (Rigidbody body in Active<Rigidbody>())
        {
            // Bodies move by velocity alone, with no gravity or collision response, unlike Unity
            // physics.
            body.transform.position += body.velocity * Time.deltaTime;
        }
        Triggers();
        foreach (AsyncOperation op in loading.ToList())
        {
            if (op.progress < 0.9f)
            {
                // Progress climbs by 0.1 a frame whatever the work, so it reaches 0.9 after nine
                // frames.
                op.progress = Math.Min(0.9f, op.progress + 0.1f);
            }
            else if (op.allowSceneActivation)
            {
                op.progress = 1;
                loading.Remove(op);
                next = op.scene;
            }
        }
        objects.RemoveAll(g => g.dead);
    }

    // Like Unity, logs what a message or button throws.
    public static void Send(MonoBehaviour target, string message, params object[] args)
    {
        try
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.Log(e.InnerException);
        }
    }

    static List<T> Active<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

    // Enabled colliders under different roots, one a trigger, touch while their spheres overlap. The
    // scripts on both objects and their roots are told; one switched off or gone leaves with no exit.
    static void Triggers()
    {
        List<Collider> colliders = Active<Collider>().FindAll(c => c.enabled);
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root
                    && Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                {
                    now.Add((a, b));
                }
            }
        }
        foreach (var pair in now.Except(touching).ToList())
        {
            Tell(pair, "OnTriggerEnter");
        }
        foreach (var pair in touching.Except(now).Where(p => colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToList())
        {
            Tell(pair, "OnTriggerExit");
        }
        touching = now;
    }

    static void Tell((Collider a, Collider b) pair, string message)
    {
        foreach (var (self, other) in new[] { pair, (pair.b, pair.a) })
        {
            var targets = new[] { self.gameObject, self.transform.root.gameObject }.Distinct().SelectMany(g => g.components);
            foreach (MonoBehaviour b in targets.OfType<MonoBehaviour>().ToList())
            {
                Send(b, message, other);
            }
        }
    }

    static void Load()
    {
        foreach (GameObject g in objects.Where(g => !g.transform.root.gameObject.keep).ToList())
        {
            Object.Destroy(g);
        }
        active = new Scene { buildIndex = next, name = scenes[next].name };
        next = -1;
        scenes[active.buildIndex].build();
    }
}
