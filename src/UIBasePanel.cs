using System;
using System.Collections;
using UnityEngine;
using Fx;

/// <summary>
/// A panel that shows and hides, alone or after the panels in front of it. It registers itself
/// and starts hidden; with an Animator, its "show" and "hide" states play before the
/// OnShowComplete and OnHideComplete calls.
/// </summary>
public class UIBasePanel : MonoBehaviour
{
    const float elemShowTime = 0.2f;

    public GameObject[] showElements;

    /// <summary>
    /// A modal panel takes the focus and the back key and waits in the queue; the player panel is
    /// not modal.
    /// </summary>
    public bool modal = true;

    public bool visible { get; protected set; }

    /// <summary>
    /// Shown through ShowQueue: later ShowQueue calls wait until it closes.
    /// </summary>
    public bool inQueue { get; private set; }

    Animator _animator;
    Vector3 _pivotShift;
    int _stateId;
    bool _shown;

    protected virtual void Awake()
    {
        PanelManager.Register(this);
        _animator = GetComponent<Animator>();
        if (!visible) gameObject.SetActive(false);
    }

    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    protected virtual void OnShow() { }
    protected virtual void OnHide() { }
    protected virtual void OnShowComplete() { }
    protected virtual void OnHideComplete() { }

    protected virtual void OnKeyBack()
    {
        Hide();
    }

    public void KeyBack()
    {
        OnKeyBack();
    }

    public void Show()
    {
        if (visible) return;
        visible = _shown = true;
        PanelManager.OnShow(this);
        gameObject.SetActive(true);
        OnShow();
        PlayState("show", OnShowComplete);
    }

    public void Hide()
    {
        // Shown counts here even when a subclass has set visible false since.
        if (!_shown) return;
        visible = _shown = inQueue = false;
        OnHide();
        PlayState("hide", () =>
        {
            gameObject.SetActive(false);
            OnHideComplete();
            PanelManager.ShowNext();
        });
    }

    void PlayState(string state, Action onComplete)
    {
        var id = ++_stateId;
        if (!_animator)
        {
            onComplete();
            return;
        }
        _animator.Play(state);
        StartCoroutine(WaitState(id, _animator.GetCurrentAnimatorStateInfo(0).length, onComplete));
    }

    IEnumerator WaitState(int id, float length, Action onComplete)
    {
        for (float t = 0; t < length; t += Time.unscaledDeltaTime) yield return null;
        if (id == _stateId) onComplete();
    }

    public void ShowQueue()
    {
        if (visible) return;
        if (PanelManager.queueFocus) PanelManager.Enqueue(this);
        else
        {
            inQueue = true;
            Show();
        }
    }

    public void ShowSwap()
    {
        var front = PanelManager.front;
        if (front && front != this) front.Hide();
        Show();
    }

    /// <summary>
    /// Moves the panel's origin to a world point, keeping its children in place, so it scales
    /// from there.
    /// </summary>
    public void SetPivot(Vector3 worldPos)
    {
        ResetPivot();
        _pivotShift = worldPos - transform.position;
        ShiftPivot(_pivotShift);
    }

    public void ResetPivot()
    {
        ShiftPivot(-_pivotShift);
        _pivotShift = Vector3.zero;
    }

    void ShiftPivot(Vector3 shift)
    {
        transform.position += shift;
        foreach (Transform child in transform) child.position -= shift;
    }

    /// <summary>
    /// Shrinks the active elements to nothing, ready for ShowStartElements.
    /// </summary>
    public void ResetStartElems(GameObject[] elems)
    {
        foreach (var e in elems)
        {
            if (!e || !e.activeSelf) continue;
            FxManager.GetEffectProc(e).ClearEffects();
            e.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Pops the active elements up one after another from the delay on, each with the sound;
    /// returns the time when the last one is shown.
    /// </summary>
    public float ShowStartElements(GameObject[] elems, float delay, string sound)
    {
        foreach (var e in elems)
        {
            if (!e || !e.activeSelf) continue;
            var ep = FxManager.GetEffectProc(e);
            ep.AddEffect(new Effect(null, delay));
            ep.AddEffect(new FxPlaySound(0, sound));
            ep.AddEffect(new FxScaleTo(e, elemShowTime) { to = Vector3.one, transitionFunction = Transitions.easeOut });
            delay += elemShowTime;
        }
        return delay;
    }
}
