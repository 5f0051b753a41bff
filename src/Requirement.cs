/*
 * Follows one named statistic through a GameStatistic callback set up on construction and removed
 * by Release; listeners hear every change, and OnComplete whenever the value rises to needVal from
 * below.
 */
using System;

/// <summary>
/// A level goal that follows one statistic.
/// </summary>
public class Requirement
{
    public string statName;
    public float val;
    public float needVal;

    public event Action<Requirement> OnChange;
    public event Action<Requirement> OnComplete;

    public Requirement(string statName, float needVal)
    {
        this.statName = statName;
        this.needVal = needVal;
        val = GameStatistic.inst.GetStatValue(statName);
        GameStatistic.inst.RegisterCallback(statName, OnStat);
    }

    public float leftVal { get { return Math.Max(needVal - val, 0); } }

    public bool isComplete { get { return val >= needVal; } }

    /// <summary>
    /// Stops following the statistic.
    /// </summary>
    public void Release()
    {
        GameStatistic.inst.UnregisterCallback(statName, OnStat);
    }

    public void Refresh()
    {
        // Re-sends OnChange with the same val, e.g. after needVal changes; it cannot fire
        // OnComplete, as val stays put.
        OnStat(val);
    }

    void OnStat(float value)
    {
        bool wasComplete = isComplete;
        val = value;
        if (OnChange != null) OnChange(this);
        // With needVal 10, val going 8 to 12 fires OnComplete, and 12 to 15 does not.
        if (!wasComplete && isComplete && OnComplete != null) OnComplete(this);
    }
}
