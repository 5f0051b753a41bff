// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent): not Unity's code; written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events;

public delegate void UnityAction();

public delegate void UnityAction<T0>(T0 arg0);

public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public class PersistentCall {
    public Object target;
    public string methodName;

    internal void Invoke(object[] args) {
        if (!target) return;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly)) {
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
    [SerializeField] List<PersistentCall> _persistentCalls = new List<PersistentCall>();
    readonly List<UnityAction> _listeners = new List<UnityAction>();

    public void AddListener(UnityAction call) => _listeners.Add(call);

    public void RemoveListener(UnityAction call) => _listeners.Remove(call);

    public void RemoveAllListeners() => _listeners.Clear();

    public void AddPersistentListener(Object target, string methodName) => _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

    public void Invoke() {
        foreach (PersistentCall call in _persistentCalls.ToArray()) call.Invoke(null);
        foreach (UnityAction call in _listeners.ToArray()) call();
    }
}

[Serializable]
public class UnityEvent<T0> {
    [SerializeField] List<PersistentCall> _persistentCalls = new List<PersistentCall>();
    readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

    public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

    public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);

    public void RemoveAllListeners() => _listeners.Clear();

    public void AddPersistentListener(Object target, string methodName) => _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

    public void Invoke(T0 arg0) {
        object[] args = { arg0 };
        foreach (PersistentCall call in _persistentCalls.ToArray()) call.Invoke(args);
        foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0);
    }
}
