/*
 * Keeps a list of actions, each paired with the game time it falls due, on one lazily made object
 * that survives scene loads; each frame Update runs and drops the due ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls an action after a delay on game time.
/// </summary>
public class ProcessDelay : MonoBehaviour
{
    static ProcessDelay _inst;
    List<KeyValuePair<float, Action>> _calls = new List<KeyValuePair<float, Action>>();

    static ProcessDelay inst
    {
        get
        {
            if (_inst == null)
            {
                var go = new GameObject("ProcessDelay");
                DontDestroyOnLoad(go);
                _inst = go.AddComponent<ProcessDelay>();
            }
            return _inst;
        }
    }

    public static void Cell(Action action, float delay)
    {
        inst._calls.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
    }

    public static void Cell<T>(Action<T> action, float delay, T arg)
    {
        Cell(() => action(arg), delay);
    }

    public static void Clear()
    {
        if (_inst != null) _inst._calls.Clear();
    }

    void Update()
    {
        // Due calls are copied out and removed before any runs, so an action that schedules a call
        // or clears the list leaves this frame's loop intact; a call added here runs next frame at
        // the earliest.
        var due = _calls.FindAll(c => c.Key <= Time.time);
        _calls.RemoveAll(c => c.Key <= Time.time);
        foreach (var call in due) call.Value();
    }
}
