// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent): not Unity's code; written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

// Host side: a listener stored by target and method name; Instantiate remaps its target to the clone.
[Serializable]
public class PersistentCall {
    public Object target;
    public string methodName;

    internal static void Add(List<PersistentCall> calls, Object target, string methodName) => calls.Add(new PersistentCall { target = target, methodName = methodName });

    internal static void InvokeAll(List<PersistentCall> calls, object[] args) {
        foreach (PersistentCall call in calls.ToArray()) call.Invoke(args);
    }

    void Invoke(object[] args) {
        if (!target) return;
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (m.Name != methodName) continue;
                int n = m.GetParameters().Length;
                if (n == 0 || (args != null && n == args.Length)) {
                    m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, n == 0 ? null : args, null);
                    return;
                }
            }
        }
        Debug.LogError("UnityEvent: no method " + methodName + " on " + target.name + ".");
    }
}

[Serializable]
public class UnityEvent {
    [SerializeField] List<PersistentCall> _persistentCalls = new();
    readonly List<UnityAction> _listeners = new();

    public void AddListener(UnityAction call) => _listeners.Add(call);
    /// <summary>
    /// Removes only the first matching listener; Unity's RemoveListener removes every entry with
    /// the same target and method.
    /// </summary>
    public void RemoveListener(UnityAction call) => _listeners.Remove(call);
    // Host side: what the inspector would wire: target.methodName() on each Invoke.
    public void AddPersistentListener(Object target, string methodName) => PersistentCall.Add(_persistentCalls, target, methodName);

    public void Invoke() {
        PersistentCall.InvokeAll(_persistentCalls, null);
        foreach (UnityAction call in _listeners.ToArray()) call();
    }
}

[Serializable]
public class UnityEvent<T0> {
    [SerializeField] List<PersistentCall> _persistentCalls = new();
    readonly List<UnityAction<T0>> _listeners = new();

    public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
    public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
    // Host side: target.methodName(arg) (or methodName()) on each Invoke.
    public void AddPersistentListener(Object target, string methodName) => PersistentCall.Add(_persistentCalls, target, methodName);

    public void Invoke(T0 arg0) {
        PersistentCall.InvokeAll(_persistentCalls, new object[] { arg0 });
        foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
    }
}
