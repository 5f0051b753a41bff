public class UIUnlockBonusPanel : UIBasePanel
{
    public static UIUnlockBonusPanel inst { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public void ShowUnlock(RewardType rewardType)
    {
        ShowQueue();
    }
}
