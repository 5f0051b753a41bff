// Stand-in for the Unity engine (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform): not Unity's code; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object {
    internal bool _destroyed;
    string _name = string.Empty;

    public virtual string name { get => _name; set => _name = value ?? string.Empty; }
    public override string ToString() => name + " (" + GetType().FullName + ")";

    internal Object CloneShallow() {
        var copy = (Object)MemberwiseClone();
        copy._destroyed = false;
        return copy;
    }

    public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;
    public override int GetHashCode() => base.GetHashCode();

    // Two live references compare by identity; a destroyed object equals null.
    public static bool operator ==(Object a, Object b) => a is null ? b is null || b._destroyed : b is null ? a._destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object obj) => obj is not null && !obj._destroyed;

    public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);

    public static void DontDestroyOnLoad(Object target) {
        Transform t = (target as GameObject ?? (target as Component)?.gameObject)?._transform;
        if (t is not null) t.Root._go._sceneHandle = Engine.DontDestroyHandle;
    }

    public static Object Instantiate(Object original) => Cloner.Clone(original, null, false);
    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays);

    // Active GameObjects, or components of the type on active GameObjects.
    static IEnumerable<Object> Live(Type type) => type == typeof(GameObject) ? Engine.objects.Where(g => g.activeInHierarchy)
        : Engine.components.Where(c => !c._destroyed && type.IsInstanceOfType(c) && c._go.activeInHierarchy);

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type) => Live(type).FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => Live(typeof(T)).Cast<T>().ToArray();
}

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public sealed class GameObject : Object {
    string _goName;
    internal Transform _transform;
    internal readonly List<Component> _components = new();
    internal bool _activeSelf, _destroying, _isPrefab;
    internal int _sceneHandle;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, false, true) { }
    // typeof(RectTransform) makes its transform a RectTransform.
    public GameObject(string name, params Type[] components) : this(name, components, false) { }

    internal GameObject(string name, Type[] components, bool prefab) : this(name, components?.Contains(typeof(RectTransform)) == true, true) {
        _isPrefab = prefab;
        foreach (Type t in components ?? Type.EmptyTypes) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
    }

    internal GameObject(string name, bool rect, bool active) {
        _goName = name ?? string.Empty;
        _activeSelf = active;
        _sceneHandle = Engine.activeScene._handle;
        _transform = rect ? new RectTransform() : new Transform();
        _transform._go = this;
        _components.Add(_transform);
        Engine.objects.Add(this);
        Engine.components.Add(_transform);
    }

    public override string name { get => _goName; set => _goName = value ?? string.Empty; }
    public GameObject gameObject => this;
    public Transform transform => _transform;
    public bool activeSelf => _activeSelf;

    public bool activeInHierarchy => !_destroyed && !_destroying && _activeSelf
        && (_transform._parent is null ? !_isPrefab : _transform._parent._go.activeInHierarchy);

    public void SetActive(bool value) {
        if (_activeSelf == value || _destroyed) return;
        _activeSelf = value;
        Engine.RefreshTree(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType) {
        if (componentType == typeof(Transform)) return _transform;
        if (componentType == typeof(RectTransform)) return _transform as RectTransform ?? Engine.ReplaceWithRectTransform(this);
        Component c = Engine.CreateComponent(componentType, this);
        Engine.Refresh(c);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => _components.Find(c => !c._destroyed && type.IsInstanceOfType(c));

    public T GetComponentInChildren<T>(bool includeInactive = false) {
        var found = new List<Component>();
        Collect(typeof(T), includeInactive, found, true);
        return found.Count > 0 ? (T)(object)found[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
        var found = new List<Component>();
        Collect(typeof(T), includeInactive, found, false);
        return found.Select(c => (T)(object)c).ToArray();
    }

    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) {
        result.Clear();
        result.AddRange(GetComponentsInChildren<T>(includeInactive));
    }

    public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.SendMessage(this, methodName, value, options);

    // An active GameObject by name, at any depth (or by a "a/b" path from a root).
    public static GameObject Find(string name) {
        if (name == null) return null;
        if (!name.Contains('/')) return Engine.objects.Find(go => go.name == name && go.activeInHierarchy);
        string[] parts = name.TrimStart('/').Split('/', 2);
        foreach (GameObject go in Engine.objects) {
            if (go.activeInHierarchy && go._transform._parent is null && go.name == parts[0]) {
                Transform t = go._transform.Find(parts[1]);
                if (t is not null && t._go.activeInHierarchy) return t._go;
            }
        }
        return null;
    }

    void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly) {
        if (_destroyed || (!includeInactive && !activeInHierarchy)) return;
        foreach (Component c in _components) {
            if (!c._destroyed && type.IsInstanceOfType(c)) {
                found.Add(c);
                if (firstOnly) return;
            }
        }
        foreach (Transform child in _transform._children) {
            child._go.Collect(type, includeInactive, found, firstOnly);
            if (firstOnly && found.Count > 0) return;
        }
    }

    internal void CollectTree(List<GameObject> list) {
        list.Add(this);
        foreach (Transform child in _transform._children) child._go.CollectTree(list);
    }

    internal List<GameObject> Tree() {
        var list = new List<GameObject>();
        CollectTree(list);
        return list;
    }
}

public class Component : Object {
    internal GameObject _go;
    internal bool _awoken, _live, _started;

    public GameObject gameObject => _go;
    public Transform transform => _go?._transform;

    public override string name {
        get => _go is not null ? _go.name : base.name;
        set { if (_go is not null) _go.name = value; else base.name = value; }
    }

    public T GetComponent<T>() => _go.GetComponent<T>();
    public Component GetComponent(Type type) => _go.GetComponent(type);
    public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => _go.GetComponentsInChildren(includeInactive, result);
    public T AddComponent<T>() where T : Component => _go.AddComponent<T>();
    public Component AddComponent(Type componentType) => _go.AddComponent(componentType);
    public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, options);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessage(methodName, value, options);
}

public class Behaviour : Component {
    [SerializeField] bool _enabled = true;

    public bool enabled {
        get => _enabled;
        set {
            if (_enabled == value) return;
            _enabled = value;
            Engine.Refresh(this);
        }
    }

    public bool isActiveAndEnabled => _enabled && !_destroyed && _go is not null && _go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
    // Runs routine up to its first yield at once, then resumes it from the frame loop.
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    // Calls the method of that name (any visibility, no parameters) after time scaled seconds.
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
    public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
}

// 2D: world = parentWorld + Rz(parentAngle) * (parentLossyScale * local).
public class Transform : Component, IEnumerable {
    internal Transform _parent;
    internal readonly List<Transform> _children = new();
    internal Vector3 _localPosition, _localEuler, _localScale = Vector3.one;

    internal Transform() { }

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];
    public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

    // A direct child by name (inactive ones too), or a "a/b" path of children.
    public Transform Find(string n) {
        if (n == null) return null;
        Transform current = this;
        foreach (string part in n.Split('/'))
            if ((current = current._children.Find(c => c._go.name == part)) is null) return null;
        return current;
    }

    public void SetParent(Transform p, bool worldPositionStays) {
        if (ReferenceEquals(p, _parent)) return;
        for (Transform t = p; t is not null; t = t._parent) {
            if (ReferenceEquals(t, this)) {
                Debug.LogError("SetParent: " + name + " cannot become a child of itself or of its own child.");
                return;
            }
        }
        Vector3 worldPos = position, worldScale = lossyScale;
        float worldAngle = WorldAngle;
        AttachRaw(p);
        if (worldPositionStays) Keep(worldPos, worldAngle, worldScale);
        Engine.RefreshTree(_go);
    }

    // Sets the local values that give these world ones under the current parent.
    internal void Keep(Vector3 worldPos, float worldAngle, Vector3 worldScale) {
        position = worldPos;
        _localEuler.z = worldAngle - (_parent is null ? 0f : _parent.WorldAngle);
        Vector3 ps = _parent is null ? Vector3.one : _parent.lossyScale;
        _localScale = new(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
    }

    internal void AttachRaw(Transform p) {
        int scene = Root._go._sceneHandle;
        _parent?._children.Remove(this);
        _parent = p;
        if (p is not null) p._children.Add(this);
        else _go._sceneHandle = scene;
    }

    internal Transform Root => _parent is null ? this : _parent.Root;

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

    public Vector3 localEulerAngles {
        get => new(Mathf.Repeat360(_localEuler.x), Mathf.Repeat360(_localEuler.y), Mathf.Repeat360(_localEuler.z));
        set => _localEuler = value;
    }

    public Vector3 localScale { get => _localScale; set => _localScale = value; }

    internal float WorldAngle => (_parent is null ? 0f : _parent.WorldAngle) + _localEuler.z;

    /// <summary>
    /// Built only from the z angles up the parent chain, unlike Unity, which composes full 3D
    /// rotations. Local x and y angles are stored but never reach rotation, position or
    /// TransformPoint.
    /// </summary>
    public Quaternion rotation {
        get => Quaternion.Euler(0f, 0f, WorldAngle);
        set {
            Vector3 e = value.eulerAngles;
            _localEuler = new(e.x, e.y, e.z - (_parent is null ? 0f : _parent.WorldAngle));
        }
    }

    /// <summary>
    /// Always the componentwise product of scales up the chain, while Unity's lossyScale can differ
    /// from that product under rotated, non-uniformly scaled parents.
    /// </summary>
    public Vector3 lossyScale => _parent is null ? _localScale : Mul(_parent.lossyScale, _localScale);

    public Vector3 position {
        get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
        set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
    }

    public Vector3 TransformPoint(Vector3 p) => position + Rotate(Mul(p, lossyScale), WorldAngle);

    public Vector3 InverseTransformPoint(Vector3 p) {
        Vector3 s = lossyScale, d = Rotate(p - position, -WorldAngle);
        return new(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
    }

    static Vector3 Mul(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);

    static Vector3 Rotate(Vector3 v, float degrees) {
        if (degrees == 0f) return v;
        double rad = degrees * Math.PI / 180.0, c = Math.Cos(rad), s = Math.Sin(rad);
        return new((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
    }

    static float Div(float a, float b) => b == 0f ? 0f : a / b;
}

// anchoredPosition is localPosition's x and y (anchors are ignored).
public class RectTransform : Transform {
    internal Vector2 _sizeDelta = new(100f, 100f);

    internal RectTransform() { }

    public Vector2 anchoredPosition {
        get => _localPosition;
        set { _localPosition.x = value.x; _localPosition.y = value.y; }
    }

    public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
    // Centred on the pivot.
    public Rect rect => new(-_sizeDelta.x / 2f, -_sizeDelta.y / 2f, _sizeDelta.x, _sizeDelta.y);
}
