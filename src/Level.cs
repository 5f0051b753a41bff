using System;
using System.Collections.Generic;
using UnityEngine;
using Match3;

/// <summary>
/// The level being played: its mode, goals and steps. It builds the field of the selected level
/// and adds the mode's logic to the GameField object.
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

    float _time;
    Match3Logic _logic;

    void Awake()
    {
        current = this;
        _logic = GetComponent<Match3Logic>();
        var data = LevelManager.inst.selectLevelData;
        index = data.index;
        levelMode = (Match3LevelMode)data.mode;
        GameStatistic.ResetLevel();
        foreach (var r in data.requirements)
        {
            var req = new Requirement(r.stat, r.need);
            req.OnComplete += OnCompleteReq;
            requirements.Add(req);
        }
        stepsReq = new Requirement("t_steps", data.steps);
    }

    void Start()
    {
        var data = LevelManager.inst.selectLevelData;
        var gf = GetComponent<GameField>();
        gf.Init(data);
        // The mode's logic swaps the "Jewel7" prefab in its Awake, so it comes before the jewels.
        switch (levelMode)
        {
            case Match3LevelMode.Pyramid:
            case Match3LevelMode.Pyramid2: gameObject.AddComponent<PyramidLogic>(); break;
            case Match3LevelMode.Well: gameObject.AddComponent<WellLogic>(); break;
            case Match3LevelMode.Sfinks: gameObject.AddComponent<SfinksLogic>(); break;
            case Match3LevelMode.Totem: gameObject.AddComponent<TotemLogic>(); break;
            case Match3LevelMode.Rock: gameObject.AddComponent<RockLogic>(); break;
            case Match3LevelMode.IndiaMan: gameObject.AddComponent<IndiaManLogic>(); break;
        }
        gf.CreateJewels();
        gameObject.AddComponent<SnakeController>();
        gameObject.AddComponent<StartBonusLogic>();
        if (data.field.specials != string.Empty || data.GetRequirementNeed("t_special") > 0)
            gameObject.AddComponent<SpecialController>().Init(gf, data);
    }

    void Update()
    {
        if (_logic.isEnd) return;
        _time += Time.deltaTime;
        for (; _time >= 1; _time--)
            GameStatistic.SendVar(StatID.LevelTime, 1);
    }

    void OnDestroy()
    {
        // Leaving after the first move without a result counts as a failed try.
        if (!_logic.isEnd && stepsReq.val > 0)
            GameSave.inst.FailLevel(index, (int)GameStatistic.inst.GetStatValue("t_money_used"));
        foreach (var req in requirements) req.Release();
        stepsReq.Release();
    }

    void OnCompleteReq(Requirement req)
    {
        if (isCompleteAllReq && OnCompleteAllReq != null) OnCompleteAllReq();
    }

    public bool isCompleteAllReq
    {
        get { return requirements.TrueForAll(r => r.isComplete); }
    }

    public void Pause(bool pause)
    {
        // The "Pause" message reaches this method too.
        if (Time.timeScale == (pause ? 0 : 1)) return;
        Time.timeScale = pause ? 0 : 1;
        SendMessage("Pause", pause, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Buys more steps with coins and resumes the game.
    /// </summary>
    public bool TryAddSteps()
    {
        if (!GameSave.inst.TrySpendPrem(Params.inst.priceSteps)) return false;
        stepsReq.needVal += Params.inst.stepsAddOfBuy;
        stepsReq.Refresh();
        buyStepsCount++;
        _logic.ResumeGame();
        return true;
    }
}
