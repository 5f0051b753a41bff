/*
 * Builds the task list by cloning a hidden template item from Container for each task
 * GameTaskManager returns for a level. On show it refreshes notifications and the tutorial, and it
 * re-inits existing rows in place when their count matches the task list. On hide, unless a
 * booster reward row cleared canNexLevelFx, it consumes taskComplete and asks the map to check for
 * a new level. The editor controls rebuild the list for any level that is entered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGameTaskPanel : UIBasePanel
{
    public static UIGameTaskPanel inst { get; private set; }

    /// <summary>
    /// Reset to true on every show; only UIGameTaskItem clears it, when a booster reward closes the
    /// panel.
    /// </summary>
    public static bool canNexLevelFx = true;

	public Transform Container;

    
    bool _isStarted;

    /// <summary>
    /// The first UIGameTaskItem under Container, inactive ones included; it stays inactive and is
    /// only cloned.
    /// </summary>
    UIGameTaskItem PrefabItem;

	#region Editor
    [Header("Is Editor")]
    [SerializeField] private InputField editorInputLevel;

	#endregion
    protected override void Awake()
    {
        base.Awake();
        inst = this;

        PrefabItem = Container.GetComponentInChildren<UIGameTaskItem>(true);
        PrefabItem.gameObject.SetActive(false);
    }

    void Start()
    {
        GenerateTaskItems(GameSave.inst.currentLevel);
        _isStarted = true;
    }

    public void GenerateTaskItems(int currentLevel)
    {
        _GenerateTaskItems(GameTaskManager.inst.GetTaskList(currentLevel));
    }

    void _GenerateTaskItems(List<GameTaskManager.TaskData> listTask)
    {
        // Удаление старых элементов
        foreach (Transform t in Container)
        {
            // Only active children are destroyed, which keeps the inactive template. Destroy is
            // deferred, so iterating Container stays valid.
            if (t.gameObject.activeSelf)
			{
				var taskUI = t.GetComponent<UIGameTaskItem>();
				if(taskUI)
                {
					Destroy(t.gameObject);
				}
			}
        }

        foreach (var task in listTask)
        {
            var taskUI = Instantiate(PrefabItem);
            taskUI.Init(task);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            taskUI.transform.SetParent(Container, false);

            // The row for the just-finished task plays its delayed checkmark animation.
            if (task == GameTaskManager.inst.taskComplete)
            {
                taskUI.CompleteAnim();
            }
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        canNexLevelFx = true;

        if (GameTaskManager.inst)
        {
            GameTaskManager.inst.RefreshNotify();
        }

        if (TutorialMan.inst)
        {
            TutorialMan.inst.Notify(TutorialMan.Event.ShowTasks);
        }

        // обновляем только записи о выполнении тасков
        if (_isStarted)
        {
            // Without the true argument only active rows are returned, so the hidden template is
            // not counted. Rows are matched to tasks by order, and if the counts differ nothing is
            // refreshed.
            UIGameTaskItem[] comps = GetComponentsInChildren<UIGameTaskItem>();

            if (comps.Length > 0)
            {
                var taskList = GameTaskManager.inst.GetTaskList(GameSave.inst.currentLevel);

                if (taskList.Count == comps.Length)
                {
                    for(int i = 0; i < comps.Length; i++)
                    {
                        comps[i].Init(taskList[i]);
                    }
                }

                
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        if (canNexLevelFx)
        {
            CheckNewLevelByTaskComplete();
        }
    }


    // связяано с странным на приколом с анимацией после заверешния таска
    public static void CheckNewLevelByTaskComplete()
    {
        if (GameTaskManager.inst.taskComplete != null)
        {
            // Cleared before CheckNewLevel, so a second call does nothing until a task completes
            // again.
            GameTaskManager.inst.taskComplete = null;
            MapUI.current.CheckNewLevel();
        }
    }

	#region Editor

    public void OnEndIditInputLevel(string text)
    {
        // The input is a 1-based level number clamped to 1..countLevels, so 0 becomes 1.
        int inputLevelInt = int.Parse(text);
        inputLevelInt = Mathf.Clamp(inputLevelInt, 1, LevelManager.inst.countLevels);
        editorInputLevel.text = inputLevelInt.ToString();

        _GenerateTaskItems(GameTaskManager.inst.EditorGetTaskList(inputLevelInt - 1)); // 0-based
    }

    public void EditorNextLevel()
    {
        OnEndIditInputLevel((int.Parse(editorInputLevel.text) + 1).ToString());
    }

    public void EditorPrevLevel()
    {
        OnEndIditInputLevel((int.Parse(editorInputLevel.text) - 1).ToString());
    }
    #endregion
}
