using UnityEngine;

/// <summary>
/// The "TipBonusPanel" offered after losses: start bonuses for the replay, then the game.
/// </summary>
public class UIBonusTipPanel : UIBasePanel
{
    public RectTransform bonuses;

    protected override void OnShow()
    {
        base.OnShow();
        foreach (var bonus in bonuses.GetComponentsInChildren<UIBonusTip>()) bonus.SelectBonus();
    }

    public void OnPlayClick()
    {
        UIMigrateBonuses.inst.RefreshBonusTip(bonuses);
        Hide();
        GameController.GotoGame();
    }
}
