// Stand-in for the Unity engine (Time, Screen, Camera, Animator, AnimationCurve, Resources, Application, Debug, Audio, Input, renderers, attributes): not Unity's code; written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class HeaderAttribute : Attribute {
    public readonly string header;

    public HeaderAttribute(string header) => this.header = header;
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class SpaceAttribute : Attribute {
    public readonly float height;

    public SpaceAttribute(float height = 8f) => this.height = height;
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }

public static class Time {
    internal static double _time;
    internal static double _unscaledTime;
    static float _timeScale = 1f;

    public static float time => (float)_time;

    public static float deltaTime { get; private set; }

    public static float unscaledTime => (float)_unscaledTime;

    public static float unscaledDeltaTime { get; private set; }

    public static float realtimeSinceStartup => (float)_unscaledTime;

    public static int frameCount { get; private set; }

    public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }

    public static float maximumDeltaTime { get; set; } = 1f / 3f;

    internal static void Advance(float dt) {
        frameCount++;
        unscaledDeltaTime = dt;
        _unscaledTime += dt;
        deltaTime = Math.Min(dt, maximumDeltaTime) * _timeScale;
        _time += deltaTime;
    }

    internal static void ResetState() {
        _time = 0;
        _unscaledTime = 0;
        _timeScale = 1f;
        deltaTime = 0f;
        unscaledDeltaTime = 0f;
        frameCount = 0;
        maximumDeltaTime = 1f / 3f;
    }
}

public struct Resolution {
    public int width { get; set; }
    public int height { get; set; }
}

public static class Screen {
    public const int DefaultWidth = 720;
    public const int DefaultHeight = 1280;

    static Resolution[] _resolutions;

    public static int width { get; set; } = DefaultWidth;

    public static int height { get; set; } = DefaultHeight;

    public static bool fullScreen { get; set; }

    public static Resolution currentResolution => new Resolution { width = width, height = height };

    public static Resolution[] resolutions { get => _resolutions ?? new[] { currentResolution }; set => _resolutions = value; }

    public static void SetResolution(int width, int height, bool fullscreen) {
        Screen.width = width;
        Screen.height = height;
        fullScreen = fullscreen;
    }

    internal static void ResetState() {
        width = DefaultWidth;
        height = DefaultHeight;
        fullScreen = false;
        _resolutions = null;
    }
}

public enum KeyCode {
    None = 0,
    Escape = 27
}

public static class Input {
    static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
    static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    public static void PressKey(KeyCode key) => pending.Add(key);

    internal static void BeginFrame() {
        down.Clear();
        down.UnionWith(pending);
        pending.Clear();
    }

    internal static void EndFrame() => down.Clear();

    internal static void ResetState() {
        pending.Clear();
        down.Clear();
    }
}

public static class Application {
    static string _persistentDataPath;

    public static string persistentDataPath {
        get {
            string path = _persistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistentData");
            Directory.CreateDirectory(path);
            return path;
        }
        set => _persistentDataPath = value;
    }

    public static bool isQuitRequested { get; private set; }

    public static void Quit() => isQuitRequested = true;

    internal static void ResetState() => isQuitRequested = false;
}

public static class Debug {
    public static bool verbose;

    public static TextWriter writer = Console.Error;

    public static readonly List<string> errors = new List<string>();

    public static void Log(object message) {
        if (verbose) writer.WriteLine(message);
    }

    public static void LogWarning(object message) => writer.WriteLine("Warning: " + message);

    public static void LogError(object message) {
        errors.Add(message?.ToString());
        writer.WriteLine("Error: " + message);
    }
}

public class Sprite : Object {
    public Sprite(string name) => this.name = name;
}

public class TextAsset : Object {
    readonly string _text;

    public TextAsset(string text) => _text = text ?? string.Empty;

    public string text => _text;
}

public class RuntimeAnimatorController : Object {
    public RuntimeAnimatorController(string name) => this.name = name;
}

public class AudioClip : Object {
    public AudioClip(string name) => this.name = name;
}

public static class Resources {
    static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
    static readonly string[] extensions = { ".json", ".csv", ".txt", ".bytes", "" };

    public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

    public static void Register(string path, Object obj) => registered[Normalize(path)] = obj;

    public static T Load<T>(string path) where T : Object {
        if (path == null) return null;
        string key = Normalize(path);
        if (registered.TryGetValue(key, out Object obj) && obj) {
            if (obj is T t) return t;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return (T)(object)go.GetComponent(typeof(T));
            return null;
        }
        if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
        foreach (string ext in extensions) {
            string file = Path.Combine(root, key + ext);
            if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(key) };
        }
        return null;
    }

    static string Normalize(string path) => path.Replace('\\', '/').Trim('/');

    internal static void ResetState() => registered.Clear();
}

public class Camera : Behaviour {
    static Camera _main;

    [SerializeField] float _orthographicSize = 5f;

    public static Camera main {
        get {
            if (_main) return _main;
            foreach (Component c in Engine.components) if (c is Camera cam && cam.isActiveAndEnabled) return cam;
            return null;
        }
        set => _main = value;
    }

    public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }

    float UnitsPerPixel => 2f * _orthographicSize / Math.Max(1, Screen.height);

    public Vector3 ScreenToWorldPoint(Vector3 position) {
        Vector3 c = transform.position;
        float u = UnitsPerPixel;
        return new Vector3(c.x + (position.x - Screen.width / 2f) * u, c.y + (position.y - Screen.height / 2f) * u,
            c.z + position.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 c = transform.position;
        float u = UnitsPerPixel;
        return new Vector3((position.x - c.x) / u + Screen.width / 2f, (position.y - c.y) / u + Screen.height / 2f,
            position.z - c.z);
    }
}

public static class RectTransformUtility {
    public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
        out Vector2 localPoint) {
        Vector3 world;
        if (cam == null) {
            world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
        } else {
            float depth = rect.position.z - cam.transform.position.z;
            world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
        }
        localPoint = rect.InverseTransformPoint(world);
        return true;
    }
}

public struct AnimatorStateInfo {
    readonly string _name;

    internal AnimatorStateInfo(string name, float length, float time) {
        _name = name;
        this.length = length;
        normalizedTime = length > 0f ? time / length : 1f;
    }

    public float length { get; }

    public float normalizedTime { get; }

    public bool IsName(string name) => _name != null && _name == name;
}

public class Animator : Behaviour {
    [Serializable]
    public class State {
        public string name;
        public float length;
        public string endEvent;
        public bool loop;
    }

    [SerializeField] List<State> _states = new List<State>();
    [SerializeField] RuntimeAnimatorController _controller;
    State _current;
    float _time;
    bool _endSent;
    readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
    readonly HashSet<string> _triggers = new HashSet<string>();

    public void AddState(string name, float length, string endEvent = null, bool loop = false) {
        _states.RemoveAll(s => s.name == name);
        _states.Add(new State { name = name, length = length, endEvent = endEvent, loop = loop });
    }

    public string currentState => Current?.name;

    public bool IsTriggerSet(string name) => _triggers.Contains(name);

    State Current => _current ?? (_states.Count > 0 ? _states[0] : null);

    public RuntimeAnimatorController runtimeAnimatorController { get => _controller; set => _controller = value; }

    public void Play(string stateName) {
        _current = _states.Find(s => s.name == stateName) ?? new State { name = stateName, length = 0f };
        _time = 0f;
        _endSent = false;
        _triggers.Clear();
    }

    public void Update(float deltaTime) {
        State s = Current;
        if (s == null) return;
        _time += deltaTime;
        if (!s.loop && !_endSent && !string.IsNullOrEmpty(s.endEvent) && _time >= s.length) {
            _endSent = true;
            gameObject.SendMessage(s.endEvent);
        }
    }

    public void Rebind() {
        _current = null;
        _time = 0f;
        _endSent = false;
        _bools.Clear();
        _triggers.Clear();
    }

    public void SetBool(string name, bool value) => _bools[name] = value;

    public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

    public void SetTrigger(string name) => _triggers.Add(name);

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
        State s = Current;
        return s == null ? new AnimatorStateInfo(null, 0f, 0f) : new AnimatorStateInfo(s.name, s.length, _time);
    }
}

[Serializable]
public struct Keyframe {
    [SerializeField] float _time;
    [SerializeField] float _value;

    public Keyframe(float time, float value) {
        _time = time;
        _value = value;
    }

    public float time => _time;

    public float value => _value;
}

[Serializable]
public class AnimationCurve {
    [SerializeField] Keyframe[] _keys;

    public AnimationCurve(params Keyframe[] keys) {
        _keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
        Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

    public float Evaluate(float time) {
        if (_keys == null || _keys.Length == 0) return 0f;
        if (time <= _keys[0].time) return _keys[0].value;
        for (int i = 1; i < _keys.Length; i++) {
            Keyframe a = _keys[i - 1];
            Keyframe b = _keys[i];
            if (time <= b.time) {
                float span = b.time - a.time;
                return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
            }
        }
        return _keys[_keys.Length - 1].value;
    }
}

public class SpriteRenderer : Component {
    [SerializeField] Sprite _sprite;
    [SerializeField] Color _color = Color.white;
    [SerializeField] string _sortingLayerName = "Default";
    [SerializeField] int _sortingOrder;

    public Sprite sprite { get => _sprite; set => _sprite = value; }

    public Color color { get => _color; set => _color = value; }

    public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }

    public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
}

public class Canvas : Behaviour {
    [SerializeField] bool _overrideSorting;
    [SerializeField] string _sortingLayerName = "Default";
    [SerializeField] int _sortingOrder;

    public bool overrideSorting { get => _overrideSorting; set => _overrideSorting = value; }

    public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }

    public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
}

public class ParticleSystem : Component {
    [SerializeField] float _startDelay;

    public float startDelay { get => _startDelay; set => _startDelay = value; }

    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;
}

public class AudioSource : Behaviour {
    public static readonly List<string> log = new List<string>();

    [SerializeField] AudioClip _clip;
    [SerializeField] bool _loop;
    [SerializeField] bool _mute;
    [SerializeField] float _volume = 1f;

    public AudioClip clip { get => _clip; set => _clip = value; }

    public bool loop { get => _loop; set => _loop = value; }

    public bool mute { get => _mute; set => _mute = value; }

    public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }

    public bool isPlaying { get; private set; }

    public void Play() {
        isPlaying = true;
        Record(_clip);
    }

    public void Stop() => isPlaying = false;

    public void PlayOneShot(AudioClip clip) => Record(clip);

    static void Record(AudioClip clip) {
        if (!clip) return;
        log.Add(clip.name);
        Debug.Log("AudioSource: play " + clip.name);
    }
}
