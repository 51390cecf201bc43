// Plain stand-in for the Unity engine, the scripts' host: only the members that src/ and the example
// host call. Objects, components, messages, Invokes, Destroys and scene loads behave as Unity's do;
// nothing is drawn. Engine.PlayFrame plays one frame: the host's clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public static class Engine
    {
        internal class Timer { public GameObject owner; public float due, rate; public Action act; }
        internal static readonly List<Timer> timers = new List<Timer>();

        /// <summary>Runs the pending Starts, then every enabled behaviour's Update, then the due Invokes and Destroys.</summary>
        public static void PlayFrame(float seconds)
        {
            Time.time += seconds;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in Behaviours()) b.Call("Update");
            Timer t;
            while ((t = timers.Where(x => x.due <= Time.time).OrderBy(x => x.due).FirstOrDefault()) != null)
            {
                if (t.rate > 0) t.due += t.rate; else timers.Remove(t);
                t.act();
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            GameObject.live.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList().Where(b => b.enabled && GameObject.live.Contains(b.gameObject));
    }

    public static class Time { public static float time; }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        /// <summary>
        /// An axis never set reads 0, with no smoothing. Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only text files under a Resources folder next to the working directory load, and
            // each gives a TextAsset. A missing file gives null, as in Unity.
            var file = Path.Combine("Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public class Object
    {
        public string name;

        public static void Destroy(Object obj, float t = 0f)
        {
            // Only GameObjects are removed. A component passed here is ignored, while Unity
            // destroys that component. Removal waits for the timer step of a played frame.
            if (obj is GameObject g) Engine.timers.Add(new Engine.Timer { owner = g, due = Time.time + t, act = g.Remove });
        }

        public override string ToString() => name ?? GetType().Name;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            live.Add(this);
            transform = AddComponent<Transform>();
        }

        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag no object carries gives null in this stub. Unity throws when the tag is not
        /// defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => live.FirstOrDefault(g => g.tag == tag);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                b.Call("Awake");
                b.Call("OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) received |= b.Call(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver) Console.WriteLine($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>Takes the object and its children out of the scene.</summary>
        internal void Remove()
        {
            if (!live.Remove(this)) return;
            foreach (var child in transform.children.ToList()) child.gameObject.Remove();
            // Enabled behaviours get OnDisable only. Unity also calls OnDestroy, which this stub
            // never sends.
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => b.enabled)) b.Call("OnDisable");
            Engine.timers.RemoveAll(t => t.owner == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() =>
            GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.SendMessage(methodName, value, options);

        public override string ToString() => $"{gameObject.name} ({GetType().Name})";
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Console.WriteLine(message);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.timers.Add(new Engine.Timer { owner = gameObject, due = Time.time + time, rate = repeatRate, act = () => Call(methodName) });

        /// <summary>Calls each method of that name, public or private, with the value converted to its parameter.</summary>
        internal bool Call(string methodName, object value = null)
        {
            var found = false;
            foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == methodName))
            {
                var p = m.GetParameters();
                if (p.Length > 1) continue;
                found = true;
                // A convertible value is changed to the parameter's type, so the string "3"
                // reaches an int parameter as 3. Unity does no such conversion.
                if (p.Length == 1 && value is IConvertible && typeof(IConvertible).IsAssignableFrom(p[0].ParameterType))
                    value = Convert.ChangeType(value, p[0].ParameterType, CultureInfo.InvariantCulture);
                m.Invoke(this, p.Length == 0 ? null : new[] { value });
            }
            return found;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>World position, rotation and scale aside.</summary>
        Vector3 position => parentTransform == null ? localPosition : parentTransform.position + localPosition;

        /// <summary>Keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                localPosition = world - (value?.position ?? Vector3.zero);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public class Animator : Behaviour
    {
        /// <summary>Each trigger set, in order: no state machine runs here.</summary>
        public readonly List<string> triggers = new List<string>();
        public bool applyRootMotion = true;
        public RuntimeAnimatorController runtimeAnimatorController;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Collider : Component { public bool enabled = true; }
    public class ParticleSystem : Component { public Color startColor = Color.white; }
    public class SkinnedMeshRenderer : Component { public Material material; }
    public class Material : Object { public Shader shader; }
    public class Shader : Object { }
    public class RuntimeAnimatorController : Object { }
    public class TextAsset : Object { public string text; }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { public Color color = Color.white; }
    public class Text : Component { public string text; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        /// <summary>The host's scenes in build order, and how it lays out a scene by name.</summary>
        public static string[] buildOrder = new string[0];
        public static Action<string> layout;
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // Loading happens at once, inside the call, and every live object is removed first.
            // Unity completes LoadScene in the next frame, and its LoadSceneAsync returns an
            // AsyncOperation, which this stub does not.
            foreach (var g in GameObject.live.ToList()) g.Remove();
            active.name = sceneName;
            layout(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(buildOrder[sceneBuildIndex]);
        public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);
    }
}
