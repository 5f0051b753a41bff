/*
 * Sells lives. Prices come from the on-screen price texts, and a single life or a refill up to
 * five is paid for with premium currency through TrySpendPrem, with failure opening "MsgNoCoins".
 * A rewarded video adds one life. Every purchase is reported to GameAnalytics with a 1-based level
 * number.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILifesShopPanel : UIBasePanel
{
    public Text oneLifePrice;
    public Text refillLifePrice;
    public Button watchVideoBtn;

    public static UILifesShopPanel current { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        current = this;
    }

    void LateUpdate()
    {
        // Checked each frame, so the video button is interactable only while an ad is ready.
        watchVideoBtn.interactable = ADManager.inst.HasRewardedVideo();
    }

    public void OnBuyClick()
    {
        if (!GameSave.inst.isFullLife)
        {
            Hide();
        }

        // The price is parsed from the label, so the label must hold a plain integer.
        var price = int.Parse(oneLifePrice.text);
        if (GameSave.inst.TrySpendPrem(price))
        {
            Hide();
            GameSave.inst.AddLife(1);
            GameAnalytics.SendBuyLifes(GameSave.inst.currentLevel + 1, 1, price, false);
        }
        else
        {
            PanelManager.GetPanel("MsgNoCoins").ShowQueue();
        }
    }

    public void OnRefillClick()
    {
        if (!GameSave.inst.isFullLife)
        {
            var price = int.Parse(refillLifePrice.text);
            if (GameSave.inst.TrySpendPrem(price))
            {
                Hide();
                // Buys enough lives to reach 5, so with 2 lives 3 are added and reported.
                var numBought = 5 - GameSave.inst.numLife;
                GameSave.inst.AddLife(numBought);
                GameAnalytics.SendBuyLifes(GameSave.inst.currentLevel + 1, numBought, price, false);
            }
            else
            {
                PanelManager.GetPanel("MsgNoCoins").ShowQueue();
            }
        }
    }


    public void OnWatchVideoClick()
    {
        if (!GameSave.inst.isFullLife)
        {
            Hide();
        }

        ADManager.inst.ShowRewardedVideo(OnWatchVideoComplete);
    }

    void OnWatchVideoComplete()
    {
        GameSave.inst.AddLife(1);
        Hide();

        // Reported with a price of 0 and the video flag set.
        GameAnalytics.SendBuyLifes(GameSave.inst.currentLevel + 1, 1, 0, true);
    }


}
