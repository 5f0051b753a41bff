using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level being played: its mode, goals and steps.
/// </summary>
public class Level : MonoBehaviour
{
    public static Level current { get; private set; }

    public int index;
    public Match3LevelMode levelMode;
    public List<Requirement> requirements = new List<Requirement>();
    public Requirement stepsReq;
    public int buyStepsCount;

    public event Action OnCompleteAllReq;

    void Awake()
    {
        current = this;
    }

    public bool isCompleteAllReq
    {
        get { return false; }
    }

    public void Pause(bool pause)
    {
    }

    public bool TryAddSteps()
    {
        return false;
    }
}
