using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map scene: level buttons, scrolling to a level, and the unlock of a new level.
/// </summary>
public class MapUI : MonoBehaviour
{
    public static MapUI current { get; private set; }

    public static bool isLifesOut;
    public static int startSelectLevel = -1;
    public static int lastCurrentLevel = -1;

    public UIGameTaskPanel taskPanel;

    public event Action<int> OnNewLevelTriger;

    Dictionary<int, Vector2> _levelPos = new Dictionary<int, Vector2>();

    void Awake()
    {
        current = this;
    }

    public static void ResetStatic()
    {
        isLifesOut = false;
        startSelectLevel = -1;
        lastCurrentLevel = -1;
    }

    public void AddPosLevel(int level, Vector2 pos)
    {
        _levelPos[level] = pos;
    }

    public void RePosByCurLevel(int level, bool smooth, bool force)
    {
    }

    public void SelectLevel(int level, Transform button)
    {
    }

    public void TaskSelectLevel(int level)
    {
    }

    public void CheckNewLevel()
    {
        if (OnNewLevelTriger != null) OnNewLevelTriger(GameSave.inst.newLevelIndex);
    }
}
