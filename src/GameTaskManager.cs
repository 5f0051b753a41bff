using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's tasks: levels to complete and statistics to reach, each with a reward.
/// </summary>
public class GameTaskManager : MonoBehaviour
{
    public static GameTaskManager inst { get; private set; }

    public class TaskData
    {
        public string descr;
        public Sprite icon;
        public int level;
        public int levelEnd = -1;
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

    public TaskData taskComplete;
    public bool isNotify;
    public event Action RefreshTaskEvent;

    void Awake()
    {
        inst = this;
    }

    public List<TaskData> GetTaskList(int level)
    {
        return new List<TaskData>();
    }

    public List<TaskData> EditorGetTaskList(int level)
    {
        return GetTaskList(level);
    }

    public void ReciveReward(TaskData task)
    {
    }

    public void RefreshNotify()
    {
        if (RefreshTaskEvent != null) RefreshTaskEvent();
    }
}
