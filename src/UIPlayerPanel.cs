/*
 * Top player bar singleton that routes its buttons to the shops, social login, scene loading and
 * quit confirmation, and keeps a life listener on PlayerData while enabled. AddRewardFx clones a
 * reward object into this panel, flies it to the money button and destroys it. Meanwhile the money
 * text moves from the pre-reward total to the saved total, and the coin icon pulses five times
 * with a click sound.
 */
using UnityEngine;
using Fx;

public class UIPlayerPanel : UIBasePanel
{
    public static UIPlayerPanel current { get; private set; }

    public GameObject menuBtn;

    public GameObject lifePlusBtn;
    public GameObject moneyPlusBtn;
    public UnityEngine.UI.Text moneyText;

    protected override void Awake()
    {
        base.Awake();
        current = this;
    }

    void Start()
    {
        if (GameController.IsGameScene)
            visible = false;

        RefreshLifeBtn(GameSave.inst.numLife);
    }

    void RefreshLifeBtn(float numLife)
    {
    }

    public void AddRewardFx(Transform from, int money, bool isScreen)
    {
        // For screen-space sources, the position is treated as a screen point and converted to
        // world space with the main camera.
        Vector3 startPos = isScreen ? Camera.main.ScreenToWorldPoint(from.position) : from.position;
        Vector3 endPos = moneyPlusBtn.transform.parent.position;
        Transform trEf = Instantiate(from, gameObject.transform, true);
        trEf.position = startPos;
        var trCanvas = trEf.GetComponent<Canvas>();
        if (trCanvas == null)
            trCanvas = trEf.gameObject.AddComponent<Canvas>();

        // The clone gets its own sorting, layer UI_over at order 2, set independently of the
        // panel.
        trCanvas.overrideSorting = true;
        trCanvas.sortingLayerName = "UI_over";
        trCanvas.sortingOrder = 2;

        EffectProc ef = FxManager.GetEffectProc(trEf.gameObject);

        // Screen clones get z 0 and scale 0.78; world clones first pulse to 1.3 times their scale
        // and pause 0.2 s before the one-second flight.
        if (isScreen)
        {
            trEf.localPosition = new Vector3(trEf.localPosition.x, trEf.localPosition.y, 0f);
            trEf.localScale = Vector3.one * 0.78f;
        }
        else
        {
			ef.AddEffect(new FxScale(trEf.gameObject, 0.5f)
			             {
				isNext = true,
				from = trEf.localScale,
				to = trEf.localScale * 1.3f,
				transitionFunction = Transitions.sin00
			});
			ef.AddEffect(new Effect(null, 0.2f));
        }
        ef.AddEffect(new FxMoveTo(trEf.gameObject, 1f)
                     {
            to = endPos,
            transitionFunction = Transitions.easeInOut
        });
        ef.AddEffect(new FxDestroy(trEf.gameObject, 0));
        ef.UpdateEffects(0);

		// numPrem already includes the reward: a saved 150 with money 50 makes the counter start
		// at 100.
		int oldMoney = GameSave.inst.numPrem - money;

        ef = FxManager.GetEffectProc(moneyText.gameObject);
        ef.AddEffect(new UICounterFx(moneyText, 0, oldMoney));
        ef.AddEffect(new Effect(null, 1));
        ef.AddEffect(new UICounterFx(moneyText, 1, GameSave.inst.numPrem) { isNext = true });

        var tr = Effect.FindChild("icon", moneyPlusBtn.transform.parent);
        // Each of the five pulses scales the icon to 1.5 and plays the click sound.
        for (int i = 0; i < 5;i++)
        {
			ef.AddEffect(new FxScaleTo(tr.gameObject, 0.2f) 
                         { 
				to = Vector2.one * 1.5f, 
				transitionFunction = Transitions.sin00
			});
            ef.AddEffect(new FxPlaySound(0, "common_click"));
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Exp.PlayerData.Unregister("life", RefreshLifeBtn);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Exp.PlayerData.Register("life", RefreshLifeBtn);
    }

    public void OnClickBackBtn()
    {
        UILoadingPanel.inst.Load("MainMenu");
    }

    public void OnClickLifePlus()
    {
        // With full lives, the click does nothing.
        if (GameSave.inst.isFullLife)
        {
        }
        else
        {
            UILifesShopPanel.current.ShowQueue();
        }
    }

    public void OnClickPremPlus()
    {
        UICoinsShopPanel.current.ShowQueue();
    }

    public void OnClickLogin()
    {
        SocialManager.inst.Login();
    }

    public void OnClickLogout()
    {
        SocialManager.inst.Logout();
    }

    public void OnClickExit()
    {
        UIConfirmPanel exitQuestion = PanelManager.GetPanel("ExitConfirmPanel") as UIConfirmPanel;
        if (exitQuestion)
        {
            exitQuestion.ShowConfirm(GameController.Quit, null);
        }
    }
}
