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
public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8f) { } }

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }

// Advanced only by Engine.Step.
public static class Time {
    internal static double _time, _unscaledTime;
    static float _timeScale = 1f;

    public static float time => (float)_time;
    public static float deltaTime { get; private set; }
    public static float unscaledTime => (float)_unscaledTime;
    public static float unscaledDeltaTime { get; private set; }
    public static int frameCount { get; private set; }
    public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }
    public static float maximumDeltaTime { get; set; } = 1f / 3f;

    internal static void Advance(float dt) {
        frameCount++;
        _unscaledTime += unscaledDeltaTime = dt;
        _time += deltaTime = Math.Min(dt, maximumDeltaTime) * _timeScale;
    }

    internal static void ResetState() {
        _time = _unscaledTime = 0;
        _timeScale = 1f;
        deltaTime = unscaledDeltaTime = 0f;
        frameCount = 0;
        maximumDeltaTime = 1f / 3f;
    }
}

public struct Resolution {
    public int width { get; set; }
    public int height { get; set; }
}

public static class Screen {
    static Resolution[] _resolutions;

    /// <summary>
    /// Width and height start at a fixed 720 by 1280 and have public setters, unlike Unity, where
    /// they are read-only and report the real window.
    /// </summary>
    public static int width { get; set; } = 720;
    public static int height { get; set; } = 1280;
    public static bool fullScreen { get; set; }
    public static Resolution currentResolution => new() { width = width, height = height };
    /// <summary>
    /// Gives only the current size unless the host assigns a list, unlike Unity, which lists the
    /// display's supported full-screen modes.
    /// </summary>
    public static Resolution[] resolutions { get => _resolutions ?? new[] { currentResolution }; set => _resolutions = value; }

    public static void SetResolution(int width, int height, bool fullscreen) {
        Screen.width = width;
        Screen.height = height;
        fullScreen = fullscreen;
    }

    internal static void ResetState() {
        SetResolution(720, 1280, false);
        _resolutions = null;
    }
}

public enum KeyCode { None = 0, Escape = 27 }

public static class Input {
    static readonly HashSet<KeyCode> pending = new(), down = new();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    // Host side: GetKeyDown(key) is true during the next frame step only.
    public static void PressKey(KeyCode key) => pending.Add(key);

    internal static void BeginFrame() {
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

    /// <summary>
    /// Defaults to a folder under the system temp directory and can be assigned, unlike Unity's
    /// read-only, per-platform path.
    /// </summary>
    public static string persistentDataPath {
        get {
            string path = _persistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistentData");
            Directory.CreateDirectory(path);
            return path;
        }
        set => _persistentDataPath = value;
    }

    public static bool isQuitRequested { get; internal set; }
    /// <summary>
    /// Only raises isQuitRequested, unlike Unity, where Quit shuts the player down.
    /// </summary>
    public static void Quit() => isQuitRequested = true;
}

public static class Debug {
    public static bool verbose;
    public static TextWriter writer = Console.Error;
    public static readonly List<string> errors = new();

    /// <summary>
    /// Writes only when verbose is set, unlike Unity, which logs every call by default. LogError
    /// also appends to errors.
    /// </summary>
    public static void Log(object message) { if (verbose) writer.WriteLine(message); }
    public static void LogWarning(object message) => writer.WriteLine("Warning: " + message);

    public static void LogError(object message) {
        errors.Add(message?.ToString());
        writer.WriteLine("Error: " + message);
    }
}

public class Sprite : Object { public Sprite(string name) => this.name = name; }

public class TextAsset : Object {
    public TextAsset(string text) => this.text = text ?? string.Empty;
    public string text { get; }
}

public class RuntimeAnimatorController : Object { public RuntimeAnimatorController(string name) => this.name = name; }

public class AudioClip : Object { public AudioClip(string name) => this.name = name; }

// Load<TextAsset> reads root/path with .json, .csv, .txt or .bytes; other objects come from Register.
public static class Resources {
    internal static readonly Dictionary<string, Object> registered = new();

    public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

    public static void Register(string path, Object obj) => registered[Normalize(path)] = obj;

    public static T Load<T>(string path) where T : Object {
        if (path == null) return null;
        string key = Normalize(path);
        if (registered.TryGetValue(key, out Object obj) && obj)
            return obj as T ?? (obj is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(object)go.GetComponent(typeof(T)) : null);
        if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
        foreach (string ext in new[] { ".json", ".csv", ".txt", ".bytes", "" }) {
            string file = Path.Combine(root, key + ext);
            if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(key) };
        }
        return null;
    }

    static string Normalize(string path) => path.Replace('\\', '/').Trim('/');
}

// Orthographic: orthographicSize is half the screen height in world units, centred on the camera.
public class Camera : Behaviour {
    static Camera _main;

    /// <summary>
    /// With nothing assigned, takes the first active and enabled camera with no tag check, unlike
    /// Unity, which requires the MainCamera tag and has no setter.
    /// </summary>
    public static Camera main {
        get {
            if (_main) return _main;
            foreach (Component c in Engine.components) if (c is Camera cam && cam.isActiveAndEnabled) return cam;
            return null;
        }
        set => _main = value;
    }

    [field: SerializeField] public float orthographicSize { get; set; } = 5f;

    float UnitsPerPixel => 2f * orthographicSize / Math.Max(1, Screen.height);
    static Vector3 Half => new(Screen.width / 2f, Screen.height / 2f);

    public Vector3 ScreenToWorldPoint(Vector3 position) {
        Vector3 c = transform.position, h = Half;
        float u = UnitsPerPixel;
        return new(c.x + (position.x - h.x) * u, c.y + (position.y - h.y) * u, c.z + position.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 c = transform.position, h = Half;
        float u = UnitsPerPixel;
        return new((position.x - c.x) / u + h.x, (position.y - c.y) / u + h.y, position.z - c.z);
    }
}

// A null camera means screen space is world space (a screen-space UI canvas).
public static class RectTransformUtility {
    public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);

    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
        float z = rect.position.z;
        localPoint = rect.InverseTransformPoint(cam == null ? new Vector3(screenPoint.x, screenPoint.y, z)
            : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, z - cam.transform.position.z)));
        return true;
    }
}

public struct AnimatorStateInfo {
    internal AnimatorStateInfo(float length, float time) {
        this.length = length;
        normalizedTime = length > 0f ? time / length : 1f;
    }

    public float length { get; }
    public float normalizedTime { get; }
}

// Plays host-configured states (AddState); a non-looping state with an end event sends it to its GameObject once its time reaches its length.
public class Animator : Behaviour {
    [Serializable]
    public class State {
        public string name, endEvent;
        public float length;
        public bool loop;
    }

    [SerializeField] List<State> _states = new();
    State _current;
    float _time;
    bool _endSent;
    readonly Dictionary<string, bool> _bools = new();
    readonly HashSet<string> _triggers = new();

    // Host side: the first state added is the default state.
    public void AddState(string name, float length, string endEvent = null, bool loop = false) {
        _states.RemoveAll(s => s.name == name);
        _states.Add(new State { name = name, length = length, endEvent = endEvent, loop = loop });
    }

    public string currentState => Current?.name;
    public bool IsTriggerSet(string name) => _triggers.Contains(name);
    State Current => _current ?? (_states.Count > 0 ? _states[0] : null);
    [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

    /// <summary>
    /// An unknown name switches to a new zero-length state with no end event, unlike Unity, which
    /// warns that the state cannot be found.
    /// </summary>
    public void Play(string stateName) {
        _current = _states.Find(s => s.name == stateName) ?? new State { name = stateName };
        Restart();
    }

    void Restart() {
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
        _bools.Clear();
        Restart();
    }

    public void SetBool(string name, bool value) => _bools[name] = value;
    public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
    /// <summary>
    /// Triggers and bools are only stored and drive no transitions, unlike Unity's state machine.
    /// Play and Rebind clear the triggers.
    /// </summary>
    public void SetTrigger(string name) => _triggers.Add(name);
    /// <summary>
    /// layerIndex is ignored, unlike Unity, where each layer has its own state.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new(Current?.length ?? 0f, Current == null ? 0f : _time);
}

[Serializable]
public struct Keyframe {
    [SerializeField] float _time, _value;

    public Keyframe(float time, float value) { _time = time; _value = value; }

    public float time => _time;
    public float value => _value;
}

// Linear between keys, clamped at the ends.
[Serializable]
public class AnimationCurve {
    [SerializeField] Keyframe[] _keys;

    public AnimationCurve(params Keyframe[] keys) {
        _keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
        Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
    }

    public float Evaluate(float time) {
        if (_keys == null || _keys.Length == 0) return 0f;
        if (time <= _keys[0].time) return _keys[0].value;
        for (int i = 1; i < _keys.Length; i++) {
            Keyframe a = _keys[i - 1], b = _keys[i];
            if (time <= b.time) {
                float span = b.time - a.time;
                return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
            }
        }
        return _keys[^1].value;
    }
}

public class SpriteRenderer : Component {
    [field: SerializeField] public Sprite sprite { get; set; }
    [field: SerializeField] public Color color { get; set; } = Color.white;
    [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
    [field: SerializeField] public int sortingOrder { get; set; }
}

public class Canvas : Behaviour {
    [field: SerializeField] public bool overrideSorting { get; set; }
    [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
    [field: SerializeField] public int sortingOrder { get; set; }
}

// Emits nothing.
public class ParticleSystem : Component {
    [field: SerializeField] public float startDelay { get; set; }
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

// Plays nothing: each Play/PlayOneShot appends the clip's name to log (host side, cleared by Engine.Reset).
public class AudioSource : Behaviour {
    public static readonly List<string> log = new();

    [field: SerializeField] public AudioClip clip { get; set; }
    [field: SerializeField] public bool loop { get; set; }
    [field: SerializeField] public bool mute { get; set; }
    /// <summary>
    /// Stays true until Stop, even for a non-looping clip, unlike Unity, where it turns false once
    /// the clip finishes.
    /// </summary>
    public bool isPlaying { get; private set; }

    public void Play() {
        isPlaying = true;
        PlayOneShot(clip);
    }

    public void Stop() => isPlaying = false;

    public void PlayOneShot(AudioClip clip) {
        if (!clip) return;
        log.Add(clip.name);
        Debug.Log("AudioSource: play " + clip.name);
    }
}
