using UnityEngine;

/// <summary>
/// A panel that shows and hides, alone or after the panels in front of it.
/// </summary>
public class UIBasePanel : MonoBehaviour
{
    public GameObject[] showElements;

    public bool visible { get; protected set; }

    protected virtual void Awake()
    {
        PanelManager.Register(this);
    }

    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    protected virtual void OnShow() { }
    protected virtual void OnHide() { }
    protected virtual void OnShowComplete() { }
    protected virtual void OnHideComplete() { }
    protected virtual void OnKeyBack() { }

    public void Show()
    {
        visible = true;
        gameObject.SetActive(true);
        OnShow();
        OnShowComplete();
    }

    public void Hide()
    {
        if (!visible) return;
        visible = false;
        OnHide();
        gameObject.SetActive(false);
        OnHideComplete();
    }

    public void ShowQueue()
    {
        Show();
    }

    public void ShowSwap()
    {
        Show();
    }

    public void SetPivot(Vector3 worldPos)
    {
    }

    public void ResetPivot()
    {
    }

    public void ResetStartElems(GameObject[] elems)
    {
    }

    public float ShowStartElements(GameObject[] elems, float delay, string sound)
    {
        return delay;
    }
}
