// Stand-in for the Unity engine (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform): not Unity's code; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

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

    public override bool Equals(object other) {
        if (other is Object o) return this == o;
        return other == null && _destroyed;
    }

    public override int GetHashCode() => base.GetHashCode();

    public static bool operator ==(Object a, Object b) {
        bool hasA = (object)a != null;
        bool hasB = (object)b != null;
        if (hasA && hasB) return ReferenceEquals(a, b);
        if (!hasA && !hasB) return true;
        return hasA ? a._destroyed : b._destroyed;
    }

    public static bool operator !=(Object a, Object b) {
        return !(a == b);
    }

    public static implicit operator bool(Object obj) => (object)obj != null && !obj._destroyed;

    public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);

    public static void DontDestroyOnLoad(Object target) {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if ((object)go == null) return;
        Transform root = go.transform;
        while ((object)root._parent != null) root = root._parent;
        root.gameObject._sceneHandle = Engine.DontDestroyHandle;
    }

    public static Object Instantiate(Object original) => Cloner.Clone(original, null, false);

    public static T Instantiate<T>(T original) where T : Object {
        return (T)Cloner.Clone(original, null, false);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object {
        return (T)Cloner.Clone(original, parent, false);
    }

    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
        return (T)Cloner.Clone(original, parent, worldPositionStays);
    }

    public static T FindObjectOfType<T>() where T : Object {
        return (T)FindObjectOfType(typeof(T));
    }

    public static Object FindObjectOfType(Type type) {
        if (type == typeof(GameObject)) {
            foreach (GameObject go in Engine.objects) if (go.activeInHierarchy) return go;
            return null;
        }
        foreach (Component c in Engine.components) if (!c._destroyed && type.IsInstanceOfType(c) && c._go.activeInHierarchy) return c;
        return null;
    }

    public static T[] FindObjectsOfType<T>() where T : Object {
        var result = new List<T>();
        if (typeof(T) == typeof(GameObject)) {
            foreach (GameObject go in Engine.objects) if (go.activeInHierarchy) result.Add((T)(Object)go);
        } else foreach (Component c in Engine.components) if (!c._destroyed && c is T t && c._go.activeInHierarchy) result.Add(t);
        return result.ToArray();
    }
}

public enum SendMessageOptions {
    RequireReceiver = 0,
    DontRequireReceiver = 1
}

public sealed class GameObject : Object {
    string _goName;
    internal Transform _transform;
    internal readonly List<Component> _components = new List<Component>();
    internal bool _activeSelf = true;
    internal bool _destroying;
    internal bool _isPrefab;
    internal int _sceneHandle;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) : this(name, false, true) { }

    public GameObject(string name, params Type[] components)
        : this(name, Array.IndexOf(components ?? Type.EmptyTypes, typeof(RectTransform)) >= 0, true) {
        foreach (Type t in components ?? Type.EmptyTypes) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
    }

    internal GameObject(string name, bool rect, bool active) {
        _goName = name ?? string.Empty;
        _activeSelf = active;
        _sceneHandle = Engine.activeScene._handle;
        Transform tr = rect ? new RectTransform() : new Transform();
        tr._go = this;
        _transform = tr;
        _components.Add(tr);
        Engine.objects.Add(this);
        Engine.components.Add(tr);
    }

    public override string name { get => _goName; set => _goName = value ?? string.Empty; }

    public GameObject gameObject => this;

    public Transform transform => _transform;

    public bool activeSelf => _activeSelf;

    public bool activeInHierarchy {
        get {
            if (_destroyed || _destroying || !_activeSelf) return false;
            Transform p = _transform._parent;
            return (object)p == null ? !_isPrefab : p._go.activeInHierarchy;
        }
    }

    public void SetActive(bool value) {
        if (_activeSelf == value || _destroyed) return;
        _activeSelf = value;
        Engine.RefreshTree(this);
    }

    public T AddComponent<T>() where T : Component {
        return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type componentType) {
        if (componentType == typeof(Transform)) return _transform;
        if (componentType == typeof(RectTransform)) return _transform as RectTransform ?? Engine.ReplaceWithRectTransform(this);
        Component c = Engine.CreateComponent(componentType, this);
        Engine.Refresh(c);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

    public Component GetComponent(Type type) {
        foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
        return null;
    }

    public T GetComponentInChildren<T>(bool includeInactive = false) {
        var found = new List<Component>();
        Collect(typeof(T), includeInactive, found, true);
        return found.Count > 0 ? (T)(object)found[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
        var found = new List<Component>();
        Collect(typeof(T), includeInactive, found, false);
        var result = new T[found.Count];
        for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
        return result;
    }

    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) {
        result.Clear();
        result.AddRange(GetComponentsInChildren<T>(includeInactive));
    }

    public T GetComponentInParent<T>() {
        for (Transform t = _transform; (object)t != null; t = t._parent) {
            if (t._go.activeInHierarchy) {
                Component c = t._go.GetComponent(typeof(T));
                if ((object)c != null) return (T)(object)c;
            }
        }
        return default(T);
    }

    public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options, false);

    public void SendMessage(string methodName, object value = null,
        SendMessageOptions options = SendMessageOptions.RequireReceiver) {
        Engine.SendMessage(this, methodName, value, options, false);
    }

    public void BroadcastMessage(string methodName, object parameter = null,
        SendMessageOptions options = SendMessageOptions.RequireReceiver) {
        Engine.SendMessage(this, methodName, parameter, options, true);
    }

    public static GameObject Find(string name) {
        if (name == null) return null;
        if (name.Contains("/")) {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.objects) {
                if (go.activeInHierarchy && (object)go._transform._parent == null && go.name == parts[0]) {
                    Transform t = go._transform.Find(parts[1]);
                    if ((object)t != null && t._go.activeInHierarchy) return t._go;
                }
            }
            return null;
        }
        foreach (GameObject go in Engine.objects) if (go.name == name && go.activeInHierarchy) return go;
        return null;
    }

    internal void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly) {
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
}

public class Component : Object {
    internal GameObject _go;
    internal bool _awoken;
    internal bool _live;
    internal bool _started;

    public GameObject gameObject => _go;

    public Transform transform => _go?._transform;

    public override string name {
        get => (object)_go != null ? _go.name : base.name;
        set {
            if ((object)_go != null) {
                _go.name = value;
            } else base.name = value;
        }
    }

    public T GetComponent<T>() => _go.GetComponent<T>();

    public Component GetComponent(Type type) => _go.GetComponent(type);

    public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);

    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => _go.GetComponentsInChildren(includeInactive, result);

    public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();

    public T AddComponent<T>() where T : Component => _go.AddComponent<T>();

    public Component AddComponent(Type componentType) => _go.AddComponent(componentType);

    public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, options);

    public void SendMessage(string methodName, object value = null,
        SendMessageOptions options = SendMessageOptions.RequireReceiver) {
        _go.SendMessage(methodName, value, options);
    }

    public void BroadcastMessage(string methodName, object parameter = null,
        SendMessageOptions options = SendMessageOptions.RequireReceiver) {
        _go.BroadcastMessage(methodName, parameter, options);
    }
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

    public bool isActiveAndEnabled => _enabled && !_destroyed && (object)_go != null && _go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopCoroutine(Coroutine routine) {
        if (routine != null && ReferenceEquals(routine._owner, this)) routine._done = true;
    }

    public void StopAllCoroutines() => Engine.StopCoroutines(this);

    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

    public void CancelInvoke() => Engine.CancelInvokes(this);
}

public class Transform : Component, IEnumerable {
    internal Transform _parent;
    internal readonly List<Transform> _children = new List<Transform>();
    internal Vector3 _localPosition;
    internal Vector3 _localEuler;
    internal Vector3 _localScale = Vector3.one;

    internal Transform() { }

    public Transform parent { get => _parent; set => SetParent(value, true); }

    public int childCount => _children.Count;

    public Transform GetChild(int index) => _children[index];

    public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

    public Transform Find(string n) {
        if (n == null) return null;
        Transform current = this;
        foreach (string part in n.Split('/')) {
            Transform next = null;
            foreach (Transform child in current._children) {
                if (child._go.name == part) {
                    next = child;
                    break;
                }
            }
            if ((object)next == null) return null;
            current = next;
        }
        return current;
    }

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays) {
        if (ReferenceEquals(p, _parent)) return;
        for (Transform t = p; (object)t != null; t = t._parent) {
            if (ReferenceEquals(t, this)) {
                Debug.LogError("SetParent: " + name + " cannot become a child of itself or of its own child.");
                return;
            }
        }
        Vector3 worldPos = position;
        float worldAngle = WorldAngle;
        Vector3 worldScale = lossyScale;
        AttachRaw(p);
        if (worldPositionStays) {
            position = worldPos;
            _localEuler.z = worldAngle - ((object)p == null ? 0f : p.WorldAngle);
            Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
            _localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
        }
        Engine.RefreshTree(_go);
    }

    internal void AttachRaw(Transform p) {
        int scene = Root._go._sceneHandle;
        if ((object)_parent != null) _parent._children.Remove(this);
        _parent = p;
        if ((object)p != null) {
            p._children.Add(this);
        } else _go._sceneHandle = scene;
    }

    internal Transform Root {
        get {
            Transform t = this;
            while ((object)t._parent != null) t = t._parent;
            return t;
        }
    }

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

    public Vector3 localEulerAngles {
        get {
            return new Vector3(Mathf.Repeat360(_localEuler.x), Mathf.Repeat360(_localEuler.y),
                Mathf.Repeat360(_localEuler.z));
        }
        set => _localEuler = value;
    }

    public Vector3 localScale { get => _localScale; set => _localScale = value; }

    internal float WorldAngle => ((object)_parent == null ? 0f : _parent.WorldAngle) + _localEuler.z;

    public Quaternion rotation {
        get => Quaternion.Euler(0f, 0f, WorldAngle);
        set {
            Vector3 e = value.eulerAngles;
            _localEuler = new Vector3(e.x, e.y, e.z - ((object)_parent == null ? 0f : _parent.WorldAngle));
        }
    }

    public Vector3 lossyScale {
        get {
            if ((object)_parent == null) return _localScale;
            Vector3 ps = _parent.lossyScale;
            return new Vector3(ps.x * _localScale.x, ps.y * _localScale.y, ps.z * _localScale.z);
        }
    }

    public Vector3 position {
        get => (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
        set => _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Vector3 TransformPoint(Vector3 p) {
        Vector3 s = lossyScale;
        Vector3 r = Rotate(new Vector3(p.x * s.x, p.y * s.y, p.z * s.z), WorldAngle);
        return position + r;
    }

    public Vector3 InverseTransformPoint(Vector3 p) {
        Vector3 s = lossyScale;
        Vector3 d = Rotate(p - position, -WorldAngle);
        return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
    }

    static Vector3 Rotate(Vector3 v, float degrees) {
        if (degrees == 0f) return v;
        double rad = degrees * Math.PI / 180.0;
        double c = Math.Cos(rad);
        double s = Math.Sin(rad);
        return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
    }

    static float Div(float a, float b) => b == 0f ? 0f : a / b;
}

public class RectTransform : Transform {
    internal Vector2 _sizeDelta = new Vector2(100f, 100f);

    internal RectTransform() { }

    public Vector2 anchoredPosition {
        get => new Vector2(_localPosition.x, _localPosition.y);
        set {
            _localPosition.x = value.x;
            _localPosition.y = value.y;
        }
    }

    public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

    public Rect rect => new Rect(-_sizeDelta.x / 2f, -_sizeDelta.y / 2f, _sizeDelta.x, _sizeDelta.y);
}
