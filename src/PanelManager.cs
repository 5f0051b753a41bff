using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds panels by their object's name, keeps the open modal panels in show order (the last one
/// is in front) and the queue of panels waiting for the queued ones to close.
/// </summary>
public static class PanelManager
{
    static List<UIBasePanel> _panels = new List<UIBasePanel>();
    static List<UIBasePanel> _open = new List<UIBasePanel>();
    static List<UIBasePanel> _queue = new List<UIBasePanel>();

    public static bool focus { get { return front != null; } }

    /// <summary>
    /// A panel shown through ShowQueue is open; panels opened with Show do not hold the queue.
    /// </summary>
    public static bool queueFocus { get { return front != null && _open.Exists(p => p.inQueue); } }

    public static bool haveQueue { get { _queue.RemoveAll(p => p == null); return _queue.Count > 0; } }

    public static UIBasePanel front
    {
        get
        {
            _open.RemoveAll(p => p == null || !p.visible);
            return _open.Count > 0 ? _open[_open.Count - 1] : null;
        }
    }

    public static void Register(UIBasePanel panel)
    {
        _panels.RemoveAll(p => p == null);
        if (!_panels.Contains(panel)) _panels.Add(panel);
    }

    public static UIBasePanel GetPanel(string name)
    {
        _panels.RemoveAll(p => p == null);
        return _panels.Find(p => p.name == name);
    }

    public static void OnShow(UIBasePanel panel)
    {
        _queue.Remove(panel);
        _open.Remove(panel);
        if (panel.modal) _open.Add(panel);
    }

    public static void Enqueue(UIBasePanel panel)
    {
        if (!_queue.Contains(panel)) _queue.Add(panel);
    }

    /// <summary>
    /// Shows the next queued panel once no queued panel is open.
    /// </summary>
    public static void ShowNext()
    {
        if (!queueFocus && haveQueue) _queue[0].ShowQueue();
    }

    public static void Update()
    {
        var panel = front;
        if (panel && Input.GetKeyDown(KeyCode.Escape)) panel.KeyBack();
    }
}
