// Stand-in for the Unity engine (the host frame loop, lifecycle, coroutines, Invoke, SendMessage, Destroy, scene loads): not Unity's code; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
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
    internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
    internal bool _done;
    internal bool _running;
    internal Engine.Wait _wait;
    internal double _resumeAt;
    internal object _waitFor;
    internal int _yieldFrame;
    internal int _serial;

    internal Coroutine() { }
}

public static class Engine {
    internal enum Wait {
        Frame,
        Seconds,
        EndOfFrame,
        Coroutine,
        Async
    }

    sealed class InvokeEntry {
        public MonoBehaviour target;
        public MethodInfo method;
        public double due;
    }

    sealed class DestroyEntry {
        public Object obj;
        public double due;
    }

    internal const int DontDestroyHandle = -1;

    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Component> components = new List<Component>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
    static readonly List<DestroyEntry> destroys = new List<DestroyEntry>();
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    internal static readonly List<AsyncOperation> sceneOps = new List<AsyncOperation>();
    internal static Scene activeScene = new Scene("Untitled", 0);
    static int sceneCounter;
    static bool inFrame;
    static bool loadingScene;

    public static bool throwExceptions;

    public static readonly List<Exception> exceptions = new List<Exception>();

    public static bool isInFrame => inFrame;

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
        activeScene = new Scene("Untitled", ++sceneCounter);
        inFrame = false;
        loadingScene = false;
        exceptions.Clear();
        Time.ResetState();
        Random.ResetState();
        Input.ResetState();
        Screen.ResetState();
        Camera.main = null;
        Resources.ResetState();
        Application.ResetState();
        AudioSource.log.Clear();
        Debug.errors.Clear();
        SceneManager.ResetState();
    }

    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    public static GameObject CreatePrefab(string name, params Type[] components) {
        var types = components ?? Type.EmptyTypes;
        var go = new GameObject(name, Array.IndexOf(types, typeof(RectTransform)) >= 0, true);
        go._isPrefab = true;
        foreach (Type t in types) if (t != typeof(Transform) && t != typeof(RectTransform)) go.AddComponent(t);
        return go;
    }

    public static void MarkPrefab(GameObject go) {
        go.transform.SetParent(null, false);
        go._isPrefab = true;
        RefreshTree(go);
    }

    public static void Step(float dt) {
        if (inFrame) throw new InvalidOperationException("Engine.Step called from inside a frame.");
        inFrame = true;
        try {
            Time.Advance(dt);
            Input.BeginFrame();
            RunStarts();
            RunMessage("Update");
            RunCoroutines(false);
            RunInvokes();
            RunAnimators();
            RunMessage("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            RunSceneLoads();
        } finally {
            inFrame = false;
            Input.EndFrame();
            Compact();
        }
    }

    public static void Run(float seconds, float dt = 1f / 30f) {
        double end = Time._unscaledTime + seconds;
        while (!Application.isQuitRequested && Time._unscaledTime < end - 1e-6) Step(dt);
    }

    public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 30f) {
        double end = Time._unscaledTime + maxSeconds;
        while (true) {
            if (condition()) return true;
            if (Application.isQuitRequested || Time._unscaledTime >= end - 1e-6) return false;
            Step(dt);
        }
    }

    internal static Component CreateComponent(Type type, GameObject go) {
        if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent: " + type + " is not a component type.");
        var c = (Component)Activator.CreateInstance(type, true);
        c._go = go;
        go._components.Add(c);
        components.Add(c);
        return c;
    }

    internal static RectTransform ReplaceWithRectTransform(GameObject go) {
        Transform old = go._transform;
        var rt = new RectTransform();
        rt._go = go;
        rt._localPosition = old._localPosition;
        rt._localEuler = old._localEuler;
        rt._localScale = old._localScale;
        rt._parent = old._parent;
        if ((object)old._parent != null) {
            int i = old._parent._children.IndexOf(old);
            old._parent._children[i] = rt;
        }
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

    internal static void Refresh(Component c) {
        if (c._destroyed || (object)c._go == null) return;
        GameObject go = c._go;
        if (!go.activeInHierarchy) {
            if (c._live) {
                c._live = false;
                Call(c, "OnDisable");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            return;
        }
        if (!c._awoken) {
            c._awoken = true;
            Call(c, "Awake");
            if (c._destroyed || !go.activeInHierarchy) return;
        }
        bool want = !(c is Behaviour b) || b.enabled;
        if (want && !c._live) {
            c._live = true;
            Call(c, "OnEnable");
        } else if (!want && c._live) {
            c._live = false;
            Call(c, "OnDisable");
        }
    }

    internal static void RefreshTree(GameObject root) {
        var tree = new List<GameObject>();
        root.CollectTree(tree);
        foreach (GameObject go in tree) {
            if (go._destroyed) continue;
            foreach (Component c in go._components.ToArray()) Refresh(c);
        }
    }

    internal static object Call(Component c, string methodName) {
        MethodInfo m = Reflect.Find0(c.GetType(), methodName);
        if (m == null) return null;
        try {
            return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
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

    static void RunStarts() {
        var pending = new List<MonoBehaviour>();
        foreach (Component c in components) if (c is MonoBehaviour mb && mb._live && !mb._started && !mb._destroyed) pending.Add(mb);
        foreach (MonoBehaviour mb in pending) {
            if (mb._live && !mb._started && !mb._destroyed) {
                mb._started = true;
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            }
        }
    }

    static void RunMessage(string methodName) {
        var targets = new List<MonoBehaviour>();
        foreach (Component c in components) if (c is MonoBehaviour mb && mb._started && mb._live && Reflect.Find0(mb.GetType(), methodName) != null) targets.Add(mb);
        foreach (MonoBehaviour mb in targets) if (mb._live && !mb._destroyed) Call(mb, methodName);
    }

    static void RunAnimators() {
        var targets = new List<Animator>();
        foreach (Component c in components) if (c is Animator a && a._live) targets.Add(a);
        foreach (Animator a in targets) if (a._live && !a._destroyed) a.Update(Time.deltaTime);
    }

    static void Compact() {
        objects.RemoveAll(o => o._destroyed);
        components.RemoveAll(c => c._destroyed);
        coroutines.RemoveAll(c => c._done);
    }

    internal static void ScheduleDestroy(Object obj, float t) {
        if ((object)obj == null || obj._destroyed) return;
        destroys.Add(new DestroyEntry { obj = obj, due = Time._time + Math.Max(0f, t) });
    }

    static void RunDestroys() {
        for (int pass = 0; pass < 100; pass++) {
            var due = destroys.FindAll(d => d.due <= Time._time);
            if (due.Count == 0) return;
            destroys.RemoveAll(d => d.due <= Time._time);
            foreach (DestroyEntry d in due) DestroyNow(d.obj);
        }
    }

    internal static void DestroyNow(Object obj) {
        if ((object)obj == null || obj._destroyed) return;
        if (obj is GameObject go) {
            var tree = new List<GameObject>();
            go.CollectTree(tree);
            foreach (GameObject g in tree) g._destroying = true;
            foreach (GameObject g in tree) foreach (Component c in g._components.ToArray()) Disable(c);
            foreach (GameObject g in tree) foreach (Component c in g._components.ToArray()) if (c._awoken && !c._destroyed) Call(c, "OnDestroy");
            foreach (GameObject g in tree) {
                g._destroyed = true;
                foreach (Component c in g._components) c._destroyed = true;
            }
            Transform p = go._transform._parent;
            if ((object)p != null) p._children.Remove(go._transform);
            return;
        }
        if (obj is Component comp) {
            if (comp is Transform) {
                Debug.LogError("Destroying a Transform is not allowed; destroy its GameObject instead.");
                return;
            }
            Disable(comp);
            if (comp._awoken) Call(comp, "OnDestroy");
            comp._destroyed = true;
            comp._go?._components.Remove(comp);
            return;
        }
        obj._destroyed = true;
    }

    static void Disable(Component c) {
        if (c._live) {
            c._live = false;
            Call(c, "OnDisable");
        }
        if (c is MonoBehaviour mb) {
            StopCoroutines(mb);
            CancelInvokes(mb);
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
                if (y is Coroutine other) {
                    if (other._done) continue;
                    co._wait = Wait.Coroutine;
                    co._waitFor = other;
                    return;
                }
                if (y is AsyncOperation op) {
                    if (op.isDone) continue;
                    co._wait = Wait.Async;
                    co._waitFor = op;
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
        var snapshot = new List<(Coroutine co, int serial)>();
        foreach (Coroutine co in coroutines) if (!co._done) snapshot.Add((co, co._serial));
        foreach (var (co, serial) in snapshot) {
            if (co._done || co._running || co._serial != serial) continue;
            MonoBehaviour owner = co._owner;
            if (owner._destroyed || !owner._go.activeInHierarchy) {
                co._done = true;
                continue;
            }
            bool ready;
            if (endOfFrame) {
                ready = co._wait == Wait.EndOfFrame;
            } else {
                switch (co._wait) {
                    case Wait.Frame:
                        ready = co._yieldFrame < Time.frameCount;
                        break;
                    case Wait.Seconds:
                        ready = co._yieldFrame < Time.frameCount && Time._time >= co._resumeAt - 1e-9;
                        break;
                    case Wait.Coroutine:
                        ready = ((Coroutine)co._waitFor)._done;
                        break;
                    case Wait.Async:
                        ready = ((AsyncOperation)co._waitFor).isDone;
                        break;
                    default:
                        ready = false;
                        break;
                }
            }
            if (ready) Advance(co);
        }
    }

    internal static void AddInvoke(MonoBehaviour target, string methodName, float time) {
        MethodInfo m = Reflect.Find0(target.GetType(), methodName);
        if (m == null) {
            Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
            return;
        }
        invokes.Add(new InvokeEntry { target = target, method = m, due = Time._time + time });
    }

    internal static void CancelInvokes(MonoBehaviour target) => invokes.RemoveAll(e => ReferenceEquals(e.target, target));

    static void RunInvokes() {
        var due = invokes.FindAll(e => e.due <= Time._time + 1e-9);
        if (due.Count == 0) return;
        invokes.RemoveAll(e => e.due <= Time._time + 1e-9);
        due.Sort((a, b) => a.due.CompareTo(b.due));
        foreach (InvokeEntry e in due) {
            if (e.target._destroyed) continue;
            try {
                e.method.Invoke(e.target, BindingFlags.DoNotWrapExceptions, null, null, null);
            } catch (Exception ex) {
                Report(ex);
            }
        }
    }

    internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options,
        bool broadcast) {
        var targets = new List<GameObject>();
        if (broadcast) {
            go.CollectTree(targets);
        } else targets.Add(go);
        bool received = false;
        foreach (GameObject g in targets) {
            if (!g.activeInHierarchy) continue;
            foreach (Component c in g._components.ToArray()) {
                if (!(c is MonoBehaviour) || c._destroyed) continue;
                MethodInfo m = Reflect.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                object[] args = null;
                if (m.GetParameters().Length == 1) {
                    Type pt = m.GetParameters()[0].ParameterType;
                    args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                try {
                    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                } catch (Exception ex) {
                    Report(ex);
                }
            }
        }
        if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver on '" + go.name + "'.");
    }

    internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);

    internal static void RequestLoad(AsyncOperation op) {
        op._createdFrame = Time.frameCount;
        if (op._sync && !inFrame && !loadingScene) {
            DoLoad(op._scene);
            op.Finish();
            return;
        }
        sceneOps.Add(op);
    }

    static void RunSceneLoads() {
        foreach (AsyncOperation op in sceneOps.ToArray()) {
            if (op._sync) {
                sceneOps.Remove(op);
                DoLoad(op._scene);
                op.Finish();
                continue;
            }
            if (Time.frameCount <= op._createdFrame) continue;
            if (op._progress < 0.9f) op._progress = 0.9f;
            if (op.allowSceneActivation) {
                sceneOps.Remove(op);
                DoLoad(op._scene);
                op.Finish();
            }
        }
    }

    static void DoLoad(string name) {
        if (!scenes.TryGetValue(name, out Action build)) {
            Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered with Engine.RegisterScene.");
            return;
        }
        loadingScene = true;
        try {
            foreach (GameObject go in objects.ToArray()) {
                if (!go._destroyed && (object)go._transform._parent == null && !go._isPrefab
                    && go._sceneHandle != DontDestroyHandle) {
                    DestroyNow(go);
                }
            }
            activeScene = new Scene(name, ++sceneCounter);
            build?.Invoke();
            SceneManager.RaiseSceneLoaded(activeScene, LoadSceneMode.Single);
            RunDestroys();
        } finally {
            loadingScene = false;
        }
    }

    internal static GameObject[] RootsOf(int handle) {
        var roots = new List<GameObject>();
        foreach (GameObject go in objects) if (!go._destroyed && (object)go._transform._parent == null && !go._isPrefab && go._sceneHandle == handle) roots.Add(go);
        return roots.ToArray();
    }
}

internal static class Reflect {
    const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public
        | BindingFlags.NonPublic;

    static readonly Dictionary<(Type, string), MethodInfo> zeroArg = new Dictionary<(Type, string), MethodInfo>();
    static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new Dictionary<(Type, string, Type), MethodInfo>();

    internal static MethodInfo Find0(Type type, string name) {
        if (zeroArg.TryGetValue((type, name), out MethodInfo found)) return found;
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
            MethodInfo m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            if (m != null && !m.IsGenericMethodDefinition) {
                found = m;
                break;
            }
        }
        zeroArg[(type, name)] = found;
        return found;
    }

    internal static MethodInfo FindMessage(Type type, string name, object value) {
        Type argType = value?.GetType();
        if (messages.TryGetValue((type, name, argType), out MethodInfo found)) return found;
        for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType) {
            MethodInfo zero = null;
            MethodInfo one = null;
            foreach (MethodInfo m in t.GetMethods(Declared)) {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) {
                    zero = zero ?? m;
                } else if (ps.Length == 1 && one == null
                    && (argType == null ? true : ps[0].ParameterType.IsAssignableFrom(argType))) {
                    one = m;
                }
            }
            found = argType != null ? one ?? zero : zero ?? one;
        }
        messages[(type, name, argType)] = found;
        return found;
    }
}
