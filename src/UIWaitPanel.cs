using System;

/// <summary>
/// Shown while waiting for an answer; calls back when the wait runs out.
/// </summary>
public class UIWaitPanel : UIBasePanel
{
    public static UIWaitPanel inst { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public void ShowWait(int seconds, Action onTimeout)
    {
        Show();
    }

    public void CancelWait()
    {
    }
}
