/*
 * Handles the out-of-lives prompt. Waiting or the back key hides it, and buying swaps to the lives
 * shop. On show it displays the player panel if that was hidden and remembers doing so, so on hide
 * it hides the player panel again only in that case.
 */
using UnityEngine;

public class UILifesOutPanel : UIBasePanel 
{
    public static UILifesOutPanel current { get; private set; }

    bool canPlayerHide;

    protected override void Awake()
    {
        base.Awake();
        current = this;
    }

    protected override void OnKeyBack()
    {
        OnWaitClick();
    }

    public void OnWaitClick()
    {
        Hide();
    }

    public void OnBuyClick()
    {
        UILifesShopPanel.current.ShowSwap();
    }

    protected override void OnShow()
    {
        base.OnShow();

        if (UIPlayerPanel.current)
        {
            canPlayerHide = !UIPlayerPanel.current.visible;
            if (canPlayerHide)
            {
                UIPlayerPanel.current.Show();
            }
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (UIPlayerPanel.current && canPlayerHide)
        {
            UIPlayerPanel.current.Hide();
        }
    }

}
