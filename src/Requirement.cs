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
    }

    public float leftVal { get { return Math.Max(needVal - val, 0); } }

    public bool isComplete { get { return val >= needVal; } }
}
