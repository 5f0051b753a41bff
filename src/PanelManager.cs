using System.Collections.Generic;

/// <summary>
/// Finds panels by their object's name and keeps the queue of panels waiting to show.
/// </summary>
public static class PanelManager
{
    static List<UIBasePanel> _panels = new List<UIBasePanel>();
    static List<UIBasePanel> _queue = new List<UIBasePanel>();

    public static bool focus { get { return _panels.Exists(p => p && p.visible); } }

    public static bool haveQueue { get { return _queue.Count > 0; } }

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
}
