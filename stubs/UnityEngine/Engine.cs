// Stand-in for the Unity engine (the host frame loop, lifecycle, coroutines, Invoke, SendMessage, Destroy, scene loads): not Unity's code; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float _seconds;

    public WaitForSeconds(float seconds) => _seconds = seconds;
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour _owner;
    internal readonly Stack<IEnumerator> _stack = new();
    internal bool _done, _running;
    internal Engine.Wait _wait;
    internal double _resumeAt;
    internal object _waitFor;
    internal int _yieldFrame, _serial;

    internal Coroutine() { }
}

// A scene load: progress reaches 0.9 the frame after the request and holds there while allowSceneActivation is false;
// once allowed, the scene loads at the end of that frame and isDone is set.
public class AsyncOperation : YieldInstruction {
    internal string _scene;
    internal bool _sync;
    internal int _createdFrame;

    internal AsyncOperation() { }

    /// <summary>
    /// Only progress, isDone and allowSceneActivation exist here; Unity's AsyncOperation also has a
    /// priority and a completed event, which this stub lacks.
    /// </summary>
    public float progress { get; internal set; }
    public bool isDone { get; private set; }
    public bool allowSceneActivation { get; set; } = true;

    internal void Finish() {
        progress = 1f;
        isDone = true;
    }
}

// Host side: what Unity's player loop does; the example program and the tests drive it, the game's scripts never call it.
public static class Engine {
    internal enum Wait { Frame, Seconds, EndOfFrame, Coroutine, Async }

    internal const int DontDestroyHandle = -1;

    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Component> components = new();
    static readonly List<Coroutine> coroutines = new();
    static readonly List<(MonoBehaviour target, MethodInfo method, double due)> invokes = new();
    static readonly List<(Object obj, double due)> destroys = new();
    static readonly Dictionary<string, Action> scenes = new();
    static readonly List<AsyncOperation> sceneOps = new();
    internal static Scene activeScene = new("Untitled", 0);
    static int sceneCounter;
    static bool inFrame, loadingScene;

    // Host side: when true, an exception thrown by a script callback is rethrown out of the engine (after being
    // logged and recorded); when false it is logged and the frame goes on, as in Unity.
    public static bool throwExceptions;
    public static readonly List<Exception> exceptions = new();
    public static bool isInFrame => inFrame;

    // Destroys every object without callbacks and resets all engine state.
    public static void Reset() {
        foreach (GameObject go in objects) go._destroyed = true;
        foreach (Component c in components) c._destroyed = true;
        foreach (Coroutine co in coroutines) co._done = true;
        objects.Clear();
        components.Clear();
        coroutines.Clear();
        invokes.Clear();
        destroys.Clear();
        scenes.Clear();
        sceneOps.Clear();
        activeScene = new("Untitled", ++sceneCounter);
        inFrame = loadingScene = false;
        exceptions.Clear();
        Time.ResetState();
        Random.ResetState();
        Input.ResetState();
        Screen.ResetState();
        Camera.main = null;
        Resources.registered.Clear();
        Application.isQuitRequested = false;
        AudioSource.log.Clear();
        Debug.errors.Clear();
        SceneManager.ResetState();
    }

    // The builder SceneManager.LoadScene(name) runs to create the scene's objects.
    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    // An inert template object: never active in the scene, never found, not unloaded with scenes; its clones are active.
    public static GameObject CreatePrefab(string name, params Type[] components) => new(name, components, true);

    // Turns an existing object into an inert prefab (it becomes a root; its live components get OnDisable).
    public static void MarkPrefab(GameObject go) {
        go.transform.SetParent(null, false);
        go._isPrefab = true;
        RefreshTree(go);
    }

    // One frame: time advances by dt (scaled, clamped at maximumDeltaTime), then Start, Update, coroutines, Invokes,
    // Animators, LateUpdate, end-of-frame coroutines, destroys, scene loads.
    public static void Step(float dt) {
        if (inFrame) throw new InvalidOperationException("Engine.Step called from inside a frame.");
        inFrame = true;
        try {
            Time.Advance(dt);
            Input.BeginFrame();
            Each<MonoBehaviour>(mb => mb._live && !mb._started && !mb._destroyed, mb => {
                mb._started = true;
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            });
            // No FixedUpdate message is sent in a frame here, unlike Unity's player loop, which
            // calls FixedUpdate on its fixed timestep ahead of Update.
            RunMessage("Update");
            RunCoroutines(false);
            foreach (var e in TakeDue(invokes, e => e.due <= Time._time + 1e-9).OrderBy(e => e.due))
                if (!e.target._destroyed) Invoke(e.method, e.target, null);
            Each<Animator>(a => a._live, a => a.Update(Time.deltaTime));
            RunMessage("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            foreach (AsyncOperation op in sceneOps.ToArray()) {
                if (!op._sync) {
                    if (Time.frameCount <= op._createdFrame) continue;
                    if (op.progress < 0.9f) op.progress = 0.9f;
                    if (!op.allowSceneActivation) continue;
                }
                sceneOps.Remove(op);
                Load(op);
            }
        } finally {
            inFrame = false;
            Input.EndFrame();
            objects.RemoveAll(o => o._destroyed);
            components.RemoveAll(c => c._destroyed);
            coroutines.RemoveAll(c => c._done);
        }
    }

    // Steps until that much unscaled time has passed or Application.Quit was called.
    public static void Run(float seconds, float dt = 1f / 30f) {
        double end = Time._unscaledTime + seconds;
        while (!Application.isQuitRequested && Time._unscaledTime < end - 1e-6) Step(dt);
    }

    // Steps until condition is true (checked before each step); false if maxSeconds passed or Application.Quit was called first.
    public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 30f) {
        double end = Time._unscaledTime + maxSeconds;
        while (true) {
            if (condition()) return true;
            if (Application.isQuitRequested || Time._unscaledTime >= end - 1e-6) return false;
            Step(dt);
        }
    }

    internal static Component CreateComponent(Type type, GameObject go) {
        if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            throw new ArgumentException("AddComponent: " + type + " is not a component type.");
        var c = (Component)Activator.CreateInstance(type, true);
        c._go = go;
        go._components.Add(c);
        components.Add(c);
        return c;
    }

    internal static RectTransform ReplaceWithRectTransform(GameObject go) {
        Transform old = go._transform;
        var rt = new RectTransform { _go = go, _localPosition = old._localPosition, _localEuler = old._localEuler, _localScale = old._localScale, _parent = old._parent };
        if (old._parent is not null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
        foreach (Transform child in old._children) {
            child._parent = rt;
            rt._children.Add(child);
        }
        old._children.Clear();
        old._destroyed = true;
        go._transform = rt;
        go._components[0] = rt;
        components.Add(rt);
        return rt;
    }

    // Brings a component's Awake/OnEnable/OnDisable in line with its object's state.
    internal static void Refresh(Component c) {
        if (c._destroyed || c._go is null) return;
        GameObject go = c._go;
        if (!go.activeInHierarchy) {
            SetLive(c, false);
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            return;
        }
        if (!c._awoken) {
            c._awoken = true;
            Call(c, "Awake");
            if (c._destroyed || !go.activeInHierarchy) return;
        }
        SetLive(c, !(c is Behaviour b) || b.enabled);
    }

    static void SetLive(Component c, bool live) {
        if (c._live == live) return;
        c._live = live;
        Call(c, live ? "OnEnable" : "OnDisable");
    }

    internal static void RefreshTree(GameObject root) {
        foreach (GameObject go in root.Tree()) if (!go._destroyed) foreach (Component c in go._components.ToArray()) Refresh(c);
    }

    internal static object Call(Component c, string methodName) {
        MethodInfo m = Reflect.Find0(c.GetType(), methodName);
        return m == null ? null : Invoke(m, c, null);
    }

    static object Invoke(MethodInfo m, object target, object[] args) {
        try {
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        } catch (Exception ex) {
            Report(ex);
            return null;
        }
    }

    internal static void Report(Exception ex) {
        exceptions.Add(ex);
        Debug.LogError(ex.ToString());
        if (throwExceptions) ExceptionDispatchInfo.Capture(ex).Throw();
    }

    // Runs on a snapshot of the matching components those still live when their turn comes.
    static void Each<T>(Func<T, bool> pick, Action<T> run) where T : Component {
        foreach (T c in components.OfType<T>().Where(pick).ToList()) if (c._live && !c._destroyed) run(c);
    }

    static void RunMessage(string methodName) => Each<MonoBehaviour>(mb => mb._started && mb._live && Reflect.Find0(mb.GetType(), methodName) != null, mb => Call(mb, methodName));

    static List<T> TakeDue<T>(List<T> list, Predicate<T> due) {
        var taken = list.FindAll(due);
        list.RemoveAll(due);
        return taken;
    }

    internal static void ScheduleDestroy(Object obj, float t) {
        if (obj is not null && !obj._destroyed) destroys.Add((obj, Time._time + Math.Max(0f, t)));
    }

    static void RunDestroys() {
        for (int pass = 0; pass < 100; pass++) {
            var due = TakeDue(destroys, d => d.due <= Time._time);
            if (due.Count == 0) return;
            foreach (var d in due) DestroyNow(d.obj);
        }
    }

    // OnDisable then OnDestroy on everything under a GameObject, or on one component.
    internal static void DestroyNow(Object obj) {
        if (obj is null || obj._destroyed) return;
        if (obj is GameObject go) {
            var tree = go.Tree();
            foreach (GameObject g in tree) g._destroying = true;
            foreach (GameObject g in tree) foreach (Component c in g._components.ToArray()) Disable(c);
            foreach (GameObject g in tree) foreach (Component c in g._components.ToArray()) if (c._awoken && !c._destroyed) Call(c, "OnDestroy");
            foreach (GameObject g in tree) {
                g._destroyed = true;
                foreach (Component c in g._components) c._destroyed = true;
            }
            go._transform._parent?._children.Remove(go._transform);
        } else if (obj is Component comp) {
            if (comp is Transform) {
                Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject instead.");
                return;
            }
            Disable(comp);
            if (comp._awoken) Call(comp, "OnDestroy");
            comp._destroyed = true;
            comp._go?._components.Remove(comp);
        } else obj._destroyed = true;
    }

    static void Disable(Component c) {
        SetLive(c, false);
        if (c is MonoBehaviour mb) {
            StopCoroutines(mb);
            invokes.RemoveAll(e => ReferenceEquals(e.target, mb));
        }
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
        if (routine == null) {
            Debug.LogError("StartCoroutine: routine is null.");
            return null;
        }
        if (owner._destroyed || !owner._go.activeInHierarchy) {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { _owner = owner };
        co._stack.Push(routine);
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner) {
        foreach (Coroutine co in coroutines) if (ReferenceEquals(co._owner, owner)) co._done = true;
    }

    // Runs a coroutine until it yields something to wait for, or ends.
    static void Advance(Coroutine co) {
        co._running = true;
        try {
            while (!co._done) {
                IEnumerator top = co._stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception ex) {
                    co._done = true;
                    Report(ex);
                    return;
                }
                if (co._done) return;
                if (!moved) {
                    co._stack.Pop();
                    if (co._stack.Count == 0) {
                        co._done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                co._serial++;
                co._yieldFrame = Time.frameCount;
                co._waitFor = null;
                if (y is IEnumerator nested) {
                    co._stack.Push(nested);
                    continue;
                }
                if (y is Coroutine || y is AsyncOperation) {
                    if (y is Coroutine { _done: true } || y is AsyncOperation { isDone: true }) continue;
                    co._wait = y is Coroutine ? Wait.Coroutine : Wait.Async;
                    co._waitFor = y;
                    return;
                }
                if (y is WaitForSeconds w) {
                    co._wait = Wait.Seconds;
                    co._resumeAt = Time._time + w._seconds;
                    return;
                }
                co._wait = y is WaitForEndOfFrame ? Wait.EndOfFrame : Wait.Frame;
                return;
            }
        } finally {
            co._running = false;
        }
    }

    static void RunCoroutines(bool endOfFrame) {
        foreach (var (co, serial) in coroutines.Where(c => !c._done).Select(c => (c, c._serial)).ToList()) {
            if (co._done || co._running || co._serial != serial) continue;
            MonoBehaviour owner = co._owner;
            if (owner._destroyed || !owner._go.activeInHierarchy) {
                co._done = true;
                continue;
            }
            bool ready = endOfFrame ? co._wait == Wait.EndOfFrame : co._wait switch {
                Wait.Frame => co._yieldFrame < Time.frameCount,
                Wait.Seconds => co._yieldFrame < Time.frameCount && Time._time >= co._resumeAt - 1e-9,
                Wait.Coroutine => ((Coroutine)co._waitFor)._done,
                Wait.Async => ((AsyncOperation)co._waitFor).isDone,
                _ => false
            };
            if (ready) Advance(co);
        }
    }

    internal static void AddInvoke(MonoBehaviour target, string methodName, float time) {
        MethodInfo m = Reflect.Find0(target.GetType(), methodName);
        if (m == null) Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
        else invokes.Add((target, m, Time._time + time));
    }

    internal static void CancelInvoke(MonoBehaviour target, string methodName) {
        invokes.RemoveAll(e => ReferenceEquals(e.target, target) && e.method.Name == methodName);
    }

    internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options) {
        bool received = false;
        if (go.activeInHierarchy) {
            foreach (Component c in go._components.ToArray()) {
                if (c is not MonoBehaviour || c._destroyed) continue;
                MethodInfo m = Reflect.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                Type pt = ps.Length == 1 ? ps[0].ParameterType : null;
                Invoke(m, c, pt == null ? null : new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
            }
        }
        if (!received && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver on '" + go.name + "'.");
    }

    internal static bool HasScene(string name) {
        if (name != null && scenes.ContainsKey(name)) return true;
        Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered with Engine.RegisterScene.");
        return false;
    }

    internal static void RequestLoad(AsyncOperation op) {
        op._createdFrame = Time.frameCount;
        // Called from outside a frame, a synchronous load happens at once in this stub, whereas
        // Unity's SceneManager.LoadScene never loads before the next frame.
        if (op._sync && !inFrame && !loadingScene) Load(op);
        else sceneOps.Add(op);
    }

    static void Load(AsyncOperation op) {
        if (HasScene(op._scene)) {
            loadingScene = true;
            try {
                foreach (GameObject go in objects.ToArray())
                    if (!go._destroyed && go._transform._parent is null && !go._isPrefab && go._sceneHandle != DontDestroyHandle) DestroyNow(go);
                activeScene = new(op._scene, ++sceneCounter);
                scenes[op._scene]?.Invoke();
                SceneManager.RaiseSceneLoaded(activeScene);
                RunDestroys();
            } finally {
                loadingScene = false;
            }
        }
        op.Finish();
    }
}

// Reflection lookups of engine messages, most-derived declaration first, any visibility.
static class Reflect {
    const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static readonly Dictionary<(Type, string), MethodInfo> zeroArg = new();
    static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new();

    internal static MethodInfo Find0(Type type, string name) {
        if (zeroArg.TryGetValue((type, name), out MethodInfo found)) return found;
        for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType) {
            MethodInfo m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            if (m != null && !m.IsGenericMethodDefinition) found = m;
        }
        return zeroArg[(type, name)] = found;
    }

    // A method by name taking no parameter or one parameter that accepts value.
    internal static MethodInfo FindMessage(Type type, string name, object value) {
        Type argType = value?.GetType();
        if (messages.TryGetValue((type, name, argType), out MethodInfo found)) return found;
        for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType) {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in t.GetMethods(Declared)) {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) zero ??= m;
                else if (ps.Length == 1 && one == null && (argType == null || ps[0].ParameterType.IsAssignableFrom(argType))) one = m;
            }
            found = argType != null ? one ?? zero : zero ?? one;
        }
        return messages[(type, name, argType)] = found;
    }
}
