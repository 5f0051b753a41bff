/*
 * Shows the asset sprite named after the reward type plus "_icon" through ShowQueue; Awake
 * publishes the instance as inst.
 */
using UnityEngine.UI;

public class UIUnlockBonusPanel : UIBasePanel
{
    public static UIUnlockBonusPanel inst { get; private set; }

    public Image icon;

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public void ShowUnlock(RewardType rewardType)
    {
        icon.sprite = GameController.assets.GetSprite(rewardType + "_icon");
        ShowQueue();
    }
}
