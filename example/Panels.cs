/*
 * Builds the game's UI and service objects in code. BuildCommonPanels makes the service objects
 * kept across scenes and a shared canvas with the no-coins confirm box. BuildMapPanels lays out
 * the map's message, wait, roulette, tasks, unlock-bonus, settings, social, feedback, support and
 * notification panels under the given map transform. Small helpers make a panel with an optional
 * title, a labelled button or toggle, a confirm box and a login/logout pair. Each builder wires a
 * panel's fields and button callbacks straight to that panel's methods. Several panels also get an
 * opening button on the map, or for feedback and support, inside settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// The panels every scene uses, and the map's roulette, tasks, settings, social, feedback and
/// support panels with the objects behind them.
/// </summary>
public static partial class Host
{
    // A panel (it hides itself in Awake, which runs when the scene's root is switched on).
    static T Panel<T>(string name, Transform parent, string title = null) where T : UIBasePanel
    {
        var go = Add(name, parent, typeof(RectTransform));
        // A null title adds no text; the message and confirm panels add their own title texts and
        // keep them in a field.
        if (title != null) AddText("title", go.transform, title);
        return go.AddComponent<T>();
    }

    // A button labelled with the term of its name.
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var button = AddButton(name, parent, onClick);
        AddText("label", button.transform, name);
        return button;
    }

    /// <summary>
    /// Like Btn, a toggle whose label is its own name; onChange receives the toggle's new on/off
    /// value.
    /// </summary>
    static Toggle Tog(string name, Transform parent, UnityAction<bool> onChange)
    {
        var toggle = AddToggle(name, parent, onChange);
        AddText("label", toggle.transform, name);
        return toggle;
    }

    /// <summary>
    /// A message box whose body shows the given term, with ok and cancel wired to the panel's own
    /// handlers; both texts are stored in its textTile and textBody fields.
    /// </summary>
    static UIConfirmPanel Confirm(string name, Transform parent, string body)
    {
        var panel = Panel<UIConfirmPanel>(name, parent);
        panel.textTile = AddText("title", panel.transform, "MSG");
        panel.textBody = AddText("body", panel.transform, body);
        Btn("ok", panel.transform, panel.OnOkClick);
        Btn("cancel", panel.transform, panel.OnCancelClick);
        return panel;
    }

    /// <summary>
    /// The login button becomes the component's SignState object and the logout button its
    /// LoggedState object; settings and the social panel each build one with their own actions.
    /// </summary>
    static void SocialState(Transform parent, UnityAction login, UnityAction logout)
    {
        var state = Add<UISocialChangeState>("social", parent);
        state.SignState = Btn("login", state.transform, login).gameObject;
        state.LoggedState = Btn("logout", state.transform, logout).gameObject;
    }

    static partial void BuildCommonPanels()
    {
        // The analytics, server and social components share one root object, which
        // DontDestroyOnLoad keeps through scene loads.
        UnityEngine.Object.DontDestroyOnLoad(Add("Online", null, typeof(GameAnalytics), typeof(SweetHouseServer), typeof(SocialManager)));
        var canvas = Add("CommonCanvas", null, typeof(RectTransform), typeof(Canvas));
        // The canvas stays inactive while the confirm box is filled in and is switched on
        // afterwards, so the panel's Awake, which hides it, runs only once its texts and buttons
        // are set.
        canvas.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(canvas);
        Confirm("MsgNoCoins", canvas.transform, "no_coins");
        canvas.SetActive(true);
    }

    static partial void BuildMapPanels(Transform map)
    {
        var msg = Panel<UIMsgPanel>("UIMsgPanel", map);
        msg._tileText = AddText("title", msg.transform, "MSG");
        msg._msgText = AddText("msg", msg.transform, "MSG");
        Btn("ok", msg.transform, msg.Hide);
        AddText("text", Panel<UIWaitPanel>("UIWaitPanel", map).transform, "wait");
        // The task manager and tutorial objects get no parent, so they sit at the scene root
        // rather than under the map.
        Add("GameTaskManager", null, typeof(GameTaskManager));
        Add("TutorialMan", null, typeof(TutorialMan));

        // the roulette: eight sectors, the prizes in their order on the wheel
        var pm = Add("PrizeManager", null, typeof(PrizeManager)).GetComponent<PrizeManager>();
        pm.listPrize = new List<PrizeManager.Prize>();
        // Each row is "key type count chance". For example, "coins50 Coins 50 100" gives a prize
        // named rp_coins50 with description rp_Coins, a prefab named coins50, one reward of 50
        // Coins and a chance of 100. A type that is no RewardType name, or a count or chance that
        // is not a number, throws.
        foreach (var row in "coins50 Coins 50 100,life Life 1 80,steps Steps 1 80,bailer Bailer 1 50,mix Mix 1 80,unlim LifeUnlim 30 20,bomb Bomb 1 60,firework Firework 1 60".Split(','))
        {
            var c = row.Split(' ');
            var reward = new RewardData { type = Enum.Parse<RewardType>(c[1]), count = int.Parse(c[2]) };
            pm.listPrize.Add(new PrizeManager.Prize { name = "rp_" + c[0], desc = "rp_" + c[1], Prefab = Engine.CreatePrefab(c[0], typeof(RectTransform), typeof(Image)), rewards = new[] { reward }, chance = int.Parse(c[3]) });
        }
        var rp = Panel<UIRoulettePanel>("UIRoulettePanel", map, "roulette");
        var r = rp.transform;
        // The award names are copied from the prize list in the same order, so index k in awards
        // and in listPrize refer to the same prize.
        rp.awards = pm.listPrize.ConvertAll(p => p.name);
        rp.roulette = Add("wheel", r, typeof(RectTransform)).transform;
        // The free and the paid spin buttons both call TrySpin; the cost text sits inside the paid
        // one.
        rp.freeSpinBtn = Btn("free_spin", r, rp.TrySpin);
        rp.spinBtn = Btn("spin", r, rp.TrySpin);
        rp.costSpin = AddText("cost", rp.spinBtn.transform);
        rp.getBtn = Btn("take", r, rp.OnClickGetBtn);
        rp.itemName = AddText("name", r, "");
        rp.itemDescription = AddText("desc", r, "");
        rp.prizeContainer = Add("prize", r, typeof(RectTransform)).transform;
        Add("shine", rp.prizeContainer, typeof(RectTransform));
        rp.prizeAnimator = Add<Animator>("prizeAnim", r);
        rp.pimp = (RectTransform)Add<Image>("pimp", r).transform;
        // Both curve fields get one shared empty AnimationCurve.
        rp.pimpMoveCurve = rp.pimpDethZoneCurve = new AnimationCurve();
        rp.closeBtn = Btn("close", r, rp.Hide);
        // locked until the level or the task that unlocks it
        Part<UILockBtn>("lock", Btn("roulette", map, rp.Show).transform).isRoulette = true;

        // the tasks, a row template under the list, the map's tasks button with its notice
        var tp = Panel<UIGameTaskPanel>("UIGameTaskPanel", map, "tasks");
        // Every task row's toggle joins this ToggleGroup, so at most one row can be on at a time.
        tp.Container = Add("list", tp.transform, typeof(RectTransform), typeof(ToggleGroup)).transform;
        // This row is built once under the list as the task template, with a normal state and a
        // complete state tied to Anim_TaskComplete.
        var row0 = Add("task", tp.Container, typeof(RectTransform), typeof(Animator), typeof(Toggle), typeof(LayoutElement), typeof(UIGameTaskItem));
        var item = row0.GetComponent<UIGameTaskItem>();
        var anim = row0.GetComponent<Animator>();
        anim.AddState("normal", 0);
        anim.AddState("complete", 0.5f, "Anim_TaskComplete");
        var toggle = row0.GetComponent<Toggle>();
        toggle.group = tp.Container.GetComponent<ToggleGroup>();
        // Persistent listeners name their method as a string, so OnValueChanged and
        // OnClickReciveBtn must stay spelled as they are on UIGameTaskItem.
        toggle.onValueChanged.AddPersistentListener(item, "OnValueChanged");
        item.icon = Add<Image>("icon", row0.transform);
        item.description = AddText("descr", row0.transform, "");
        var done = Add<Animator>("done", row0.transform);
        done.AddState("anim", 0.3f);
        item.completeState = done.gameObject;
        item.progress = AddText("progress", row0.transform);
        item.levelNumText = AddText("level", row0.transform);
        item.layoutElement = row0.GetComponent<LayoutElement>();
        item.rewardObj = Add("reward", row0.transform, typeof(RectTransform));
        item.rewardIcon = Add<Image>("icon", item.rewardObj.transform);
        item.rewardGetBtn = Add<Button>("get", item.rewardObj.transform);
        item.rewardGetBtn.onClick.AddPersistentListener(item, "OnClickReciveBtn");
        item.rewardTileText = AddText("title", item.rewardObj.transform, "reward");
        item.rewardCountText = AddText("count", item.rewardObj.transform);
        // The input is set by the name editorInputLevel, which must match the panel's field;
        // ending an edit calls OnEndIditInputLevel.
        var editorLevel = Add<InputField>("level", tp.transform);
        editorLevel.onEndEdit.AddListener(tp.OnEndIditInputLevel);
        SetField(tp, "editorInputLevel", editorLevel);
        Btn("close", tp.transform, tp.Hide);
        var warn = Btn("tasks", map, tp.Show).gameObject.AddComponent<UIGameTaskWarn>();
        warn.warn = Add<Image>("warn", warn.transform).gameObject;

        var ub = Panel<UIUnlockBonusPanel>("UIUnlockBonusPanel", map, "bonus_unlocked");
        ub.icon = Add<Image>("icon", ub.transform);
        Btn("ok", ub.transform, ub.Hide);

        // settings, with the social sign-in and the ways to write to us; the map's buttons open them
        var sp = Panel<UISettingsPanel>("UISettingsPanel", map, "settings");
        var s = sp.transform;
        sp.musicToggle = Tog("music", s, sp.ToggleMusic);
        sp.sfxToggle = Tog("sfx", s, sp.ToggleSfx);
        sp.fullscreenToggle = Tog("fullscreen", s, sp.ToggleFullscreen);
        Btn("reset_save", s, sp.ResetSave);
        Btn("language", s, sp.ChangeLanguage);
        Add<InputField>("level", s).onEndEdit.AddListener(sp.Editor_OnEndEditCurrLevel);
        // The settings pair calls the panel's handlers, while the social panel's pair below calls
        // SocialManager directly.
        SocialState(s, sp.OnClickLogin, sp.OnClickLogout);
        Add("userName", s, typeof(RectTransform), typeof(Text), typeof(UITextUserName));
        Btn("close", s, sp.Hide);
        Btn("settings", map, sp.Show);

        var so = Panel<UISocialPanel>("UISocialPanel", map, "social");
        // The lambdas read SocialManager.inst when clicked, not when the panel is built.
        SocialState(so.transform, () => SocialManager.inst.Login(), () => SocialManager.inst.Logout());
        Btn("close", so.transform, so.Hide);
        Btn("social", map, so.Show);

        var fp = Panel<UIFeedbackPanel>("UIFeedbackPanel", map, "feedback");
        fp.input = Add<InputField>("input", fp.transform);
        fp.stars = Add("stars", fp.transform, typeof(RectTransform)).transform;
        // Each of the five stars gets a hidden image under stars and a button on the panel itself.
        for (int i = 0; i < 5; i++)
        {
            // n copies i because a for loop has one shared variable, and without the copy every
            // lambda would pass 5; with it, starBtn2 calls OnClickStars(2).
            int n = i;
            Add<Image>("star" + i, fp.stars).gameObject.SetActive(false);
            AddButton("starBtn" + i, fp.transform, () => fp.OnClickStars(n));
        }
        Btn("send", fp.transform, fp.Send);
        Btn("close", fp.transform, fp.Hide);
        // Feedback and support open from buttons inside settings, through ShowSwap rather than
        // Show.
        Btn("feedback", s, fp.ShowSwap);

        var su = Panel<UISupportPanel>("UISupportPanel", map, "support");
        su.txtTile = Add<InputField>("title", su.transform);
        su.txtBody = Add<InputField>("body", su.transform);
        Btn("send", su.transform, su.Send);
        Btn("close", su.transform, su.Hide);
        Btn("support", s, su.ShowSwap);

        var np = Panel<UIMsgIOSConfirmNotifPanel>("UIMsgIOSConfirmNotifPanel", map, "notif");
        Btn("ok", np.transform, np.Hide);
    }
}
