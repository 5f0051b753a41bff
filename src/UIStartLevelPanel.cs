/*
 * Pre-level popup. On show, it fills the level number, earned stars and first-time reward for
 * LevelManager's selected level, picks which bonus slots appear, optionally pivots from a target
 * transform and selects every shown bonus. After the show animation, bonus and button entries are
 * staggered in and a tutorial event may fire. Play checks unlock and lives; OnHideComplete then
 * enters the game when playLevel is set, while PlayLevel enters directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStartLevelPanel : UIBasePanel
{
    /// <summary>
    /// Set to the latest instance in Awake.
    /// </summary>
    public static UIStartLevelPanel current { get; set; }
    private Transform _targetShow;

    [SerializeField] private Transform stars;
    [SerializeField] private Text levelText;
    [SerializeField] private UIGameMode gameMode;
    [SerializeField] private Text rewardCountText;

    [SerializeField] private GameObject[] bonusesElems;

    protected override void Awake()
    {
        base.Awake();

        current = this;
    }


    private bool playLevel;

    /// <summary>
    /// False while visible or while a target set by ShowByTarget is held; OnHide clears the target.
    /// </summary>
    public bool canShow { get { return _targetShow == null && !visible; } }
    public RectTransform bonuses;

    public void ShowByTarget(Transform target)
    {
        // Stored before Show so OnShow can pivot from it.
        _targetShow = target;
        Show();
    } 

    protected override void OnHide()
    {
        _targetShow = null;
        base.OnHide();
    }

    protected override void OnShow()
    {
        var result = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel);
        // The localized term is used as a format string with a 1-based number: level index 4
        // displays 5.
        levelText.text = string.Format(I2.Loc.ScriptLocalization.Get(levelText.GetComponent<I2.Loc.Localize>().Term), LevelManager.inst.selectLevel + 1);
        int starCount = result.st;
        for (int i = 0; i < stars.childCount; i++)
        {
            // Star i shows when i + 1 <= st, so st = 2 lights the first two.
            stars.GetChild(i).gameObject.SetActive(i + 1 <= starCount);
        }

        if (rewardCountText)
        {
            // The saved completion count cc, not a star count, picks the first-time reward
            // count. The reward row is hidden when that count is zero.
            int completeCount = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).cc;
            int numJewels = LevelManager.inst.selectLevelData.GetFirstRewardCount(completeCount);
            // The reward row's parent is hidden when the reward is 0.
            rewardCountText.transform.parent.gameObject.SetActive(numJewels > 0);
            rewardCountText.text = numJewels.ToString();
        }

        gameMode.Start(); 
        RefreshBonuses();
        // The pivot is reset on every show and set to the target only when one was given.
        ResetPivot();

        if (_targetShow)
        {
            SetPivot(_targetShow.position);
        }
        base.OnShow();
        ResetStartElems(bonusesElems);
        SelectAllBonuses();
    }

    protected override void OnShowComplete()
    {
        // The total time of the bonus stagger becomes the start delay for the remaining elements.
        float totalTime = ShowStartElements(bonusesElems, 0, "bonus_select_key_popup");
        ShowStartElements(showElements, totalTime, "button_draw");
        if (TutorialMan.inst && TutorialMan.inst.HaveStepByEvent(TutorialMan.Event.ShowLevelPanel))
        {
            // The tutorial is notified only when some shown bonus can be bought.
            if (GetCanBuyBonus() != null)
                TutorialMan.inst.Notify(TutorialMan.Event.ShowLevelPanel);
        }
    }

    private void SelectAllBonuses()
    {
        var allBonuses = GetComponentsInChildren<UIBonus>();
        foreach (UIBonus b in allBonuses)
        {
            // Only slots left active by RefreshBonuses are selected.
            if (!b.gameObject.activeSelf)
                continue;
            b.SelectBonus();
        }
    }

    /// <summary>
    /// Picks exactly three bonus slots. Slots with itemCount &gt;= 0 are candidates and the rest
    /// are spares; randomness seeded by the level index gives the same picks for a level each time.
    /// </summary>
    private void RefreshBonuses()
    {
        List<UIBonus> bonuses = new List<UIBonus>();
        GetComponentsInChildren(true, bonuses);
        List<UIBonus> activeBonuses = new List<UIBonus>();
        for (int i = 0; i < bonuses.Count; i++)
        {
            UIBonus bonus = bonuses[i];
            if (bonus.itemCount >= 0)
            {
                activeBonuses.Add(bonus);
                // i-- keeps the loop from skipping the element that shifts into the removed spot.
                bonuses.RemoveAt(i--);
            }
        }
        Random.InitState(LevelManager.inst.selectLevel);
        if (activeBonuses.Count > 3)
        {
            while (activeBonuses.Count > 3)
            {
                int index = Random.Range(0, activeBonuses.Count);
                bonuses.Add(activeBonuses[index]);
                activeBonuses.RemoveAt(index);
            }
        }
        else if (activeBonuses.Count < 3)
        {
            while (activeBonuses.Count < 3)
            {
                int index = Random.Range(0, bonuses.Count);
                activeBonuses.Add(bonuses[index]);
                bonuses.RemoveAt(index);
            }
        }

        // Reseeded from the clock so later Random use is not tied to the level.
        Random.InitState(GameController.timeNow.Millisecond);

        foreach (UIBonus bonus in activeBonuses)
        {
            bonus.gameObject.SetActive(true);
        }

        foreach (UIBonus bonus in bonuses)
        {
            bonus.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first active slot with zero items whose price GameSave's premium balance covers,
    /// or null.
    /// </summary>
    public UIBonus GetCanBuyBonus()
    {
        List<UIBonus> bonuses = new List<UIBonus>();
        GetComponentsInChildren(false, bonuses);
        for (int i = 0; i < bonuses.Count; i++)
        {
            UIBonus bonus = bonuses[i];
            if (bonus.itemCount == 0
                && GameSave.inst.numPrem >= ItemManager.inst.GetItemData(bonus.itemType).price)
            {
                return bonus;
            }
        }
        return null;
    }

    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        // playLevel is set only by OnPlayClick, so other hides just close the panel.
        if (playLevel)
            GameController.GotoGame(); 
    }

    public void OnPlayClick()
    {
        // A level refused by UnlockMobile leaves the panel open and unchanged.
        if (!UnlockMobile.TryPlayLevel(LevelManager.inst.selectLevel))
        {
            return;
        }

        if (GameSave.inst.canPlay)
        {
            Hide();
            playLevel = true;
            UIMigrateBonuses.inst.Refresh(bonuses);
        }
        else
        {
            // Without lives the lives-out panel is queued instead of playing.
            UILifesOutPanel.current.ShowQueue();
        }
    }

    public void PlayLevel()
    {
        Hide();
        // Clears the flag because GotoGame is called here directly, so OnHideComplete does not
        // call it again.
        playLevel = false;
        UIMigrateBonuses.inst.Refresh(bonuses);
        GameController.GotoGame();
    }

    public void OnCloseClick()
    {
        Hide();
    }

    protected override void OnKeyBack()
    {
        OnCloseClick();
    }
}
