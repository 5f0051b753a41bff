using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fx;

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
    // the scrolled map, inside a viewport; levels holds the UIMapLevel buttons in level order
    public RectTransform content;
    public Transform levels;
    public float scrollTime = 0.5f;

    public event Action<int> OnNewLevelTriger;

    Dictionary<int, Vector2> _levelPos = new Dictionary<int, Vector2>();
    UIMapLevel[] _buttons;

    void Awake()
    {
        current = this;
        if (lastCurrentLevel < 0) lastCurrentLevel = GameSave.inst.currentLevel;
        _buttons = levels.GetComponentsInChildren<UIMapLevel>(true);
        for (int i = 0; i < _buttons.Length; i++)
            _buttons[i].SetLevelIndex(i);
    }

    // one frame late, so the map's other scripts have subscribed in their Start
    IEnumerator Start()
    {
        yield return null;
        UIMapMainPanel.inst.StartShow();
        if (GameTaskManager.inst && GameTaskManager.inst.taskComplete != null)
            taskPanel.ShowQueue();
        else
            CheckNewLevel();

        if (isLifesOut)
            UILifesOutPanel.current.ShowQueue();
        else if (startSelectLevel >= 0)
            SelectLevel(startSelectLevel, _buttons[startSelectLevel].transform);
        isLifesOut = false;
        startSelectLevel = -1;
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

    /// <summary>
    /// Scrolls the map so the level is in the middle; without force, only when it is out of view.
    /// </summary>
    public void RePosByCurLevel(int level, bool smooth, bool force)
    {
        Vector2 pos;
        if (!_levelPos.TryGetValue(level, out pos)) return;
        float halfView = ((RectTransform)content.parent).rect.height / 2;
        if (!force && Mathf.Abs(content.anchoredPosition.y + pos.y) < halfView) return;

        var to = new Vector3(content.anchoredPosition.x, -pos.y);
        var ep = FxManager.GetEffectProc(content.gameObject);
        ep.ClearEffects();
        if (!smooth)
        {
            content.anchoredPosition = to;
            return;
        }
        ep.AddEffect(new FxMove(content.gameObject, scrollTime) { from = content.localPosition, to = to, isLocal = true, transitionFunction = Transitions.easeInOut });
    }

    public void SelectLevel(int level, Transform button)
    {
        if (!UIStartLevelPanel.current.canShow) return;
        LevelManager.inst.selectLevel = level;
        UIStartLevelPanel.current.ShowByTarget(button);
    }

    /// <summary>
    /// Brings a task's level into view; -1 goes back to the current level.
    /// </summary>
    public void TaskSelectLevel(int level)
    {
        RePosByCurLevel(level < 0 ? GameSave.inst.currentLevel : level, true, true);
    }

    public void CheckNewLevel()
    {
        int level = GameSave.inst.newLevelIndex;
        if (level < 0) return;
        if (OnNewLevelTriger != null) OnNewLevelTriger(level);
        GameSave.inst.newLevelIndex = -1;
    }
}
