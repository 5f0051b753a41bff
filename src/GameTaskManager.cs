using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's tasks (Resources/Tasks.json): levels to complete and statistics to reach, each
/// with a reward. A task's state is saved under "task" + its index: 1 seen complete, 2 rewarded.
/// </summary>
public class GameTaskManager : MonoBehaviour
{
    public static GameTaskManager inst { get; private set; }

    [Serializable]
    public class TaskData
    {
        public string descr;
        public Sprite icon;
        public int level;
        public int levelEnd = -1;
        public string stat;
        public bool unique;
        public bool isStatTask;
        public int curValue;
        public int needValue;
        public bool isComplete;
        public bool isReward;
        public bool canReceive;
        public RewardType rewardType;
        public int rewardNum;
        public string redirect;
    }

    [Serializable]
    class TaskList
    {
        public List<TaskData> tasks;
    }

    public TaskData taskComplete;
    public bool isNotify;
    public event Action RefreshTaskEvent;

    List<TaskData> _tasks;

    void Awake()
    {
        inst = this;
        _tasks = JsonUtility.FromJson<TaskList>(Resources.Load<TextAsset>("Tasks").text).tasks;
        _tasks.ForEach(t => GameStatistic.inst.RegisterCallback(t.stat ?? "", OnStat));
    }

    void OnDestroy()
    {
        _tasks.ForEach(t => GameStatistic.inst.UnregisterCallback(t.stat ?? "", OnStat));
    }

    // A statistic a task counts changed: the warn marker follows.
    void OnStat(float value)
    {
        RefreshNotify();
    }

    // The map opens: the first task completed since the last visit gets the complete animation.
    void Start()
    {
        foreach (var task in GetTaskList(GameSave.inst.currentLevel))
        {
            if (task.isComplete && State(task) == 0)
            {
                GameSave.SetData(Key(task), 1);
                if (taskComplete == null) taskComplete = task;
            }
        }
        RefreshNotify();
    }

    string Key(TaskData task)
    {
        return "task" + _tasks.IndexOf(task);
    }

    int State(TaskData task)
    {
        return GameSave.GetData(Key(task), 0);
    }

    // The tasks as they stand at that level; all: the rewarded ones too.
    List<TaskData> Evaluate(int level, bool all)
    {
        var list = new List<TaskData>();
        foreach (var t in _tasks)
        {
            t.isStatTask = !string.IsNullOrEmpty(t.stat);
            t.unique = !t.isStatTask && t.levelEnd < 0;
            if (t.isStatTask) t.curValue = (int)GameStatistic.inst.GetStatValue(t.stat);
            t.isComplete = t.isStatTask ? t.curValue >= t.needValue : level > Math.Max(t.level, t.levelEnd);
            t.isReward = t.rewardType != RewardType.None;
            t.canReceive = t.isReward && t.isComplete && State(t) < 2;
            if (all || State(t) < 2) list.Add(t);
        }
        return list;
    }

    public List<TaskData> GetTaskList(int level)
    {
        return Evaluate(level, false);
    }

    public List<TaskData> EditorGetTaskList(int level)
    {
        return Evaluate(level, true);
    }

    public void ReciveReward(TaskData task)
    {
        if (!task.canReceive) return;
        task.canReceive = false;
        GameSave.SetData(Key(task), 2);
        RewardData.AcceptReward(task.rewardType, task.rewardNum);
        RefreshNotify();
    }

    public void RefreshNotify()
    {
        isNotify = GetTaskList(GameSave.inst.currentLevel).Exists(t => t.canReceive);
        if (RefreshTaskEvent != null) RefreshTaskEvent();
    }
}
