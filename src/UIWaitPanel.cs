using System;
using UnityEngine;

/// <summary>
/// Shown while waiting for an answer; calls back when the wait runs out.
/// </summary>
public class UIWaitPanel : UIBasePanel
{
    public static UIWaitPanel inst { get; private set; }

    Action _onTimeout;
    float _timeLeft;

    protected override void Awake()
    {
        base.Awake();
        inst = this;
    }

    public void ShowWait(int seconds, Action onTimeout)
    {
        _onTimeout = onTimeout;
        _timeLeft = seconds;
        Show();
    }

    public void CancelWait()
    {
        _onTimeout = null;
    }

    void Update()
    {
        if (_onTimeout == null) return;
        _timeLeft -= Time.unscaledDeltaTime;
        if (_timeLeft > 0) return;
        var callback = _onTimeout;
        _onTimeout = null;
        callback();
    }
}
