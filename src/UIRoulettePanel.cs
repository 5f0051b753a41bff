/*
 * Runs a prize wheel. A spin picks a prize through PrizeManager and rotates the wheel so its
 * sector lands under the pointer. OnStopSpin then grants and shows the prize until the get button
 * brings the wheel back. The persisted spin count makes the first spin free and each later one
 * dearer; the first spin also starts a timer, and once it expires the count resets so a free spin
 * is offered again.
 */
using UnityEngine;
using Fx;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIRoulettePanel : UIBasePanel
{
    public Transform roulette;
    public Button freeSpinBtn;
    public Button spinBtn;
    public Button getBtn;
    public Text costSpin;

    public Text itemName;
    public Text itemDescription;

    public Transform prizeContainer;

    public Animator prizeAnimator;

    [Header("Spin")]
    public float timeSpin = 10f;
    public float countTurn = 5f;

    /// <summary>
    /// Spins used since the last reset, kept in the save; 0 means the next spin is free.
    /// </summary>
    public int countSpin
    {
        get
        {
            return GameSave.GetData("rl_cs", 0);
        }
        set
        {
            GameSave.SetData("rl_cs", value);
        }
    }

    public List<string> awards;

    int curSector = -1;

    List<PrizeManager.Prize> listPrize = new List<PrizeManager.Prize>();

    [Header("Pimp")]
    public RectTransform pimp;
    public AnimationCurve pimpMoveCurve;
    public AnimationCurve pimpDethZoneCurve;
    public float offsetMovePimp = 20f;

    [Space(10f)]
    public Button closeBtn;

    Vector2 startPosPimp;

    float _startSpin;

    public const string kTimerKey = "rl_time";
    DateTime _unlockDataTime = DateTime.MinValue;

    public static UIRoulettePanel current { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        current = this;
        startPosPimp = pimp.anchoredPosition;

        string dataStr = GameSave.GetData(UIRoulettePanel.kTimerKey, string.Empty);
        if (string.IsNullOrEmpty(dataStr) == false)
        {
            _unlockDataTime = DateTime.Parse(dataStr);
        }
    }

    int _curPart = 0;

    void Update()
    {
        // The spin button is non-interactable only between StartSpin and OnStopSpin, so the
        // pointer wobbles and clicks just during a spin.
        if (!this.spinBtn.interactable)
        {
            float offset = roulette.localEulerAngles.z;
            float minPos = startPosPimp.x;
            float maxPos = startPosPimp.x + this.offsetMovePimp;

            // Sectors are 45 degrees wide. Example: an angle of 100 gives curOffset 10 within the
            // sector and curPart (100 + 22) / 45 = 2, the nearest boundary.
            int disanceLoop = 45;
            float curOffset = (int)offset % disanceLoop;
            int curPart = (int)(offset + disanceLoop / 2) / disanceLoop;
            float factorMove = pimpMoveCurve.Evaluate(curOffset / disanceLoop);
            // As the spin goes on, the dead-zone curve raises both the pointer's resting point (up
            // to 70% of its travel) and its blend toward maxPos (up to 0.5 extra).
            float factorDeth = Mathf.Clamp(Time.time - _startSpin, 0, timeSpin) / timeSpin;
            float dethZone = pimpDethZoneCurve.Evaluate(factorDeth);
            Vector2 pos = pimp.anchoredPosition;
            pos.x = Mathf.Lerp(minPos + (maxPos - minPos) * Mathf.Clamp(dethZone, 0, 0.7f), maxPos, factorMove + Mathf.Clamp(dethZone, 0, 0.5f));
            pimp.anchoredPosition = pos;

            if(curPart != _curPart)
            {
                Sounds.inst.Play("wofclick");
                _curPart = curPart;
            }
        }
    }

    int GetRandomSector()
    {
        var prize = PrizeManager.inst.GetRandomPrizeByList(listPrize);

        // The prize's index in listPrize is also its wheel sector.
        return listPrize.IndexOf(prize);
    }

    public void TrySpin()
    {
        int cost = GetCostNextSpin();
        // A count of 0 spends nothing; otherwise the cost must be paid in premium currency or the
        // no-coins message is queued.
        if (countSpin == 0 || GameSave.inst.TrySpendPrem(cost))
        {
            GameAnalytics.SendUseRoulette(GameSave.inst.currentLevel + 1, cost);
            StartSpin();
        }
        else
        {
            PanelManager.GetPanel("MsgNoCoins").ShowQueue();
        }
    }

    void StartSpin()
    {
        _startSpin = Time.time;

        pimp.anchoredPosition = this.startPosPimp;

        curSector = GetRandomSector();

        // Sector n stops at 360 - 45n degrees. With countTurn 5 and sector 2 the wheel turns 1800
        // + 270 = 2070 degrees: 20% of timeSpin eases in to 30% of that angle, then the rest eases
        // out to the full angle before OnStopSpin is sent.
        float to = 360f - 45f * curSector;

        var go = roulette.gameObject;
        var effect = FxManager.GetEffectProc(go);
        float startMoveToCenter = 360f * this.countTurn + to;
        effect.AddEffect(new FxRotateTo(go, timeSpin * 0.2f) { to = Vector3.back * startMoveToCenter * 0.3f, transitionFunction = Fx.Transitions.easeIn });
        effect.AddEffect(new FxRotateTo(go, timeSpin * 0.8f) { to = Vector3.back * startMoveToCenter, transitionFunction = Fx.Transitions.easeOut });
        effect.AddEffect(new FxMessage(gameObject, 0, "OnStopSpin"));


        freeSpinBtn.interactable = false;
        spinBtn.interactable = false;

        closeBtn.interactable = false;
    }

    int GetCostNextSpin()
    {
        // Example: countSpin 1 costs priceFirstUnlock, and countSpin 3 costs priceFirstUnlock + 2
        // × priceUnlockNext.
        return Params.inst.priceFirstUnlock + (countSpin - 1) * Params.inst.priceUnlockNext;
    }

    void RefreshCost()
    {
        spinBtn.gameObject.SetActive(countSpin > 0 && !getBtn.gameObject.activeSelf);
        freeSpinBtn.gameObject.SetActive(countSpin == 0 && !getBtn.gameObject.activeSelf);

        costSpin.text = GetCostNextSpin().ToString();
    }

    void OnStopSpin()
    {
        closeBtn.interactable = true;

        pimp.anchoredPosition = this.startPosPimp;

        countSpin++;
        // A count of 1 means the free spin was just used, so the reset timer starts from it.
        if (countSpin == 1)
        {
            StartTimer();
        }

        freeSpinBtn.interactable = true;
        spinBtn.interactable = true;
        spinBtn.gameObject.SetActive(false);
        freeSpinBtn.gameObject.SetActive(false);
        getBtn.gameObject.SetActive(true);

        for (int i = 0; i < prizeContainer.childCount; i++)
        {
            var child = prizeContainer.GetChild(i);
            if(child.name != "shine")
                Destroy(child.gameObject);
        }

        var prize = listPrize[curSector];
        PrizeManager.inst.AcceptPrize(prize);

        if(itemDescription)
        {
            itemDescription.GetComponent<I2.Loc.Localize>().Term = prize.desc;
        }
        if(itemName)
        {
            itemName.GetComponent<I2.Loc.Localize>().Term = prize.name;
        }

        var clone = Instantiate(prize.Prefab);
        clone.transform.SetParent(prizeContainer, false);

        // Plays "open" to reveal the prize; OnClickGetBtn later plays "show" to bring the wheel
        // back.
        ShowRoulette(false);

        GameStatistic.SendVar(StatID.SpinRoulette, 1);
    }

    protected override void OnShow()
    {
        base.OnShow();

        if (this.listPrize == null || this.listPrize.Count == 0)
        {
            listPrize = PrizeManager.inst.GetPrizesByNames(awards);
        }

        roulette.rotation = Quaternion.identity;
        getBtn.gameObject.SetActive(false);
        RefreshTimer();
        RefreshCost();
        prizeAnimator.Play("closed");
    }

    public bool IsLockTimer()
    {
        return GameController.timeNow < GetUnlockDataTime();
    }

    public DateTime GetUnlockDataTime()
    {
        return _unlockDataTime;
    }

    void StartTimer()
    {
        // With no free-spin interval the unlock time is the coming midnight, e.g. 14:37:00 today
        // gives 00:00:00 tomorrow. The time is saved as text and parsed back in Awake.
        if (Params.inst.rouletteTimeSpinFree <= 0)
        {
            _unlockDataTime = GameController.timeNow.AddDays(1);
            _unlockDataTime = _unlockDataTime.AddMinutes(-_unlockDataTime.Minute);
            _unlockDataTime = _unlockDataTime.AddHours(-_unlockDataTime.Hour);
        }
        else
        {
            _unlockDataTime = GameController.timeNow.AddMinutes(Params.inst.rouletteTimeSpinFree);
        }
        GameSave.SetData(kTimerKey, _unlockDataTime.ToString());
    }

    void RefreshTimer()
    {
        // Also true when no timer was ever saved, as _unlockDataTime is then DateTime.MinValue.
        if (countSpin > 0 && !IsLockTimer())
        {
            countSpin = 0;
            RefreshCost();
        }
    }

    void LateUpdate()
    {
        RefreshTimer();
    }

    void ShowRoulette(bool show)
    {
        if (show)
        {
            roulette.rotation = Quaternion.identity;
            prizeAnimator.Play("show");
        }
        else
        {
            Sounds.inst.TakePrize();
            prizeAnimator.Play("open");
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        // A prize still waiting to be collected is collected on hide, so the wheel is reset for
        // the next show.
        if(getBtn.IsActive())
        {
            OnClickGetBtn();
        }
    }

    public void OnClickGetBtn()
    {
        getBtn.gameObject.SetActive(false);
        RefreshCost();

        ShowRoulette(true);
    }
}
