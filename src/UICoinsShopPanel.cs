/// <summary>
/// A panel whose Awake makes the latest awakened instance reachable through current.
/// </summary>
public class UICoinsShopPanel : UIBasePanel
{
    public static UICoinsShopPanel current { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        current = this;
    }
}
