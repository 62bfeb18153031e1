// A stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), not the real thing:
// only what the game's scripts call, plus the members marked "host", which a host program and the tests use to
// drive it. Nothing is drawn and nothing sounds; the only physics is Rigidbody2D.velocity, and the host decides contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal virtual bool alive => true;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a?.alive == true ? ReferenceEquals(a, b) : b?.alive != true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only GameObjects can be destroyed here, since casting a component fails, whereas Unity
        /// removes just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
        public static void Destroy(Object obj, float t) => Engine.Run(null, Engine.After(t, obj));
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        /// <summary>
        /// The rotation argument is ignored and the copy keeps the original's angles, unlike Unity.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Engine.Copy(original, map);
            foreach (var part in map.Values.OfType<Component>())
                for (var type = part.GetType(); type != null; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(part) is Object o && map.TryGetValue(o, out var inCopy)) field.SetValue(part, inCopy);
            copy.transform.position = position;
            foreach (var script in map.Values.OfType<MonoBehaviour>()) Engine.Call(script, "Awake");
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool kept, destroyed;
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        internal override bool alive => !destroyed;
        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
        /// <summary>
        /// No OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string tag) => this.tag == tag;

        /// host: adds a component, which wakes at once
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Awake runs at once even on an inactive object, whereas Unity waits until the object
            // is first active.
            if (component is MonoBehaviour script) Engine.Call(script, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        // Depth first, this object first; inactive objects only when asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this);

        /// <summary>
        /// Matches the name only, whereas Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool alive => gameObject.alive;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        Transform up;
        public Vector3 position, localEulerAngles;
        public Transform parent { get => up; set { up?.children.Remove(this); up = value; value?.children.Add(this); } }
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// The angles are simply added with no wrap, so z can leave 0 to 360, unlike Unity's
        /// localEulerAngles.
        /// </summary>
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Engine.Call(this, methodName);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    /// host: the frame loop and the engine's messages
    public static class Engine
    {
        /// host: the objects of the loaded scene, kept ones included, in the order they were made
        public static readonly List<GameObject> objects = new();
        internal static readonly List<GameObject> doomed = new();
        static readonly List<Routine> routines = new();
        class Routine { public MonoBehaviour owner; public IEnumerator body; public float wait; }

        /// host: runs one frame of that many seconds, scaled by Time.timeScale for movement, waits and delays
        public static void Step(float seconds)
        {
            float scaled = seconds * Time.timeScale;
            var live = objects.Where(g => g.activeInHierarchy).ToList();
            foreach (var body in live.Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b is not null))
                body.transform.position += (Vector3)body.velocity * scaled;
            var scripts = live.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var script in scripts.Where(s => !s.started))
                if (Running(script)) { script.started = true; Call(script, "Start"); }
            foreach (var script in scripts)
                if (script.started && Running(script)) Call(script, "Update");
            foreach (var routine in routines.ToList())
                if (routine.owner is not null && !routine.owner.alive) routines.Remove(routine);
                else if ((routine.wait -= scaled) <= 0) Advance(routine);
            foreach (var g in doomed.ToList()) Kill(g);
            doomed.Clear();
            if (SceneManager.next is string scene)
            {
                SceneManager.next = null;
                foreach (var g in objects.Where(g => g.transform.parent is null && !g.kept).ToList()) Kill(g);
                SceneManager.active = scene;
                SceneManager.scenes[scene]();
            }
        }

        /// host: sends an engine message (OnMouseDown, OnTriggerEnter2D, ...) to the scripts of an object
        public static void Send(GameObject target, string message, params object[] args)
        {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToList()) Call(script, message, args);
        }

        /// host: drops every object and routine, and sets time and sound going again
        public static void Reset()
        {
            foreach (var g in objects.ToList()) Kill(g);
            routines.Clear();
            doomed.Clear();
            Time.timeScale = 1;
            AudioListener.pause = false;
        }

        static bool Running(MonoBehaviour script) => script.enabled && script.gameObject.activeInHierarchy;

        internal static void Call(MonoBehaviour script, string method, params object[] args)
        {
            var m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(script, args.Take(m.GetParameters().Length).ToArray());
        }

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Advance(routine);
        }

        static void Advance(Routine routine)
        {
            if (routine.body.MoveNext()) routine.wait = (routine.body.Current as WaitForSeconds)?.seconds ?? 0;
            else routines.Remove(routine);
        }

        internal static IEnumerator After(float t, Object obj)
        {
            yield return new WaitForSeconds(t);
            Object.Destroy(obj);
        }

        static void Kill(GameObject g)
        {
            // No OnDestroy is sent, unlike Unity.
            foreach (var part in g.Tree().ToList()) { objects.Remove(part); part.destroyed = true; }
            g.transform.parent = null;
        }

        internal static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var part in original.components.Skip(1)) copy.components.Add((Component)(map[part] = part.Clone()));
            foreach (var child in original.transform.children) Copy(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }
    }

    public static class Time { public static float timeScale = 1; }
    public static class Input { public static Vector3 mousePosition; }
    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
    public static class AudioListener { public static bool pause; }

    public static class Random
    {
        static readonly System.Random numbers = new();
        public static int Range(int minInclusive, int maxExclusive) => numbers.Next(minInclusive, maxExclusive);
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class WaitForSeconds { public readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

    public record struct Vector2(float x, float y) { public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0); }
    public record struct Vector3(float x, float y, float z)
    {
        public static readonly Vector3 zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    }
    public struct Quaternion { public static readonly Quaternion identity; }
    public record struct Color(float r, float g, float b, float a) { public static readonly Color white = new(1, 1, 1, 1); }
    public record struct Color32(byte r, byte g, byte b, byte a)
    {
        public static implicit operator Color(Color32 c) => new(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    /// <summary>
    /// isPlaying stays true once set, whereas in Unity it turns false when the clip ends or is
    /// stopped.
    /// </summary>
    public class AudioSource : Behaviour { public AudioClip clip; public bool isPlaying; public void Play() => isPlaying = true; }
    /// <summary>
    /// These calls do nothing, so no animation state ever changes, unlike Unity.
    /// </summary>
    public class Animator : Behaviour { public void SetBool(string name, bool value) { } public void SetTrigger(string name) { } }
    public class SpriteRenderer : Behaviour { public Sprite sprite; }
    public class Rigidbody2D : Component { public Vector2 velocity; }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
    public class Collision2D
    {
        public Collision2D(GameObject gameObject) => this.gameObject = gameObject;
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> prefs = new();
        static string file;

        /// host: keeps the prefs in this text file, a "key=value" a line, starting from what it holds
        public static void UseFile(string path)
        {
            file = path;
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path)) { var kv = line.Split('='); prefs[kv[0]] = int.Parse(kv[1]); }
        }

        public static int GetInt(string key, int defaultValue = 0) => prefs.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
        public static void Save() { if (file != null) File.WriteAllLines(file, prefs.Select(kv => kv.Key + "=" + kv.Value)); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new();
        /// host: the folder that art (.png, a Sprite) and sounds (.wav, an AudioClip) are read from
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// host: holds a prefab, outside the scene, for Load by this name
        public static void Add(string name, GameObject prefab)
        {
            foreach (var g in prefab.Tree()) Engine.objects.Remove(g);
            prefabs[name] = prefab;
        }

        public static Object Load(string path) =>
            prefabs.TryGetValue(path, out var prefab) ? prefab : Files(Path.GetDirectoryName(path), Path.GetFileName(path)).FirstOrDefault();
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static T[] LoadAll<T>(string path) where T : Object => Files(path, "*").OfType<T>().ToArray();

        static IEnumerable<Object> Files(string dir, string name)
        {
            dir = Path.Combine(folder, dir);
            if (!Directory.Exists(dir)) return [];
            return Directory.GetFiles(dir, name + ".*").Order(StringComparer.Ordinal).Select(f =>
            {
                Object asset = f.EndsWith(".wav") ? new AudioClip() : new Sprite();
                asset.name = Path.GetFileNameWithoutExtension(f);
                return asset;
            });
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new();
        internal static string next, active;
        /// host: registers the code that builds a scene
        public static void Add(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string sceneName) => next = sceneName;
        public static Scene GetActiveScene() => new() { name = active };
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent { Action calls; public void AddListener(Action call) => calls += call; public void Invoke() => calls?.Invoke(); }
    public class UnityEvent<T> { Action<T> calls; public void AddListener(Action<T> call) => calls += call; public void Invoke(T arg) => calls?.Invoke(arg); }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }
    public class Button : Component { public bool interactable = true; public readonly UnityEvent onClick = new(); }

    public class Image : Component
    {
        float fill = 1;
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0, 1); }
    }

    public class Toggle : Component
    {
        bool on = true;
        public readonly UnityEvent<bool> onValueChanged = new();
        public bool isOn { get => on; set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
    }
}
