/*
 * Builds the Game scene's objects. BuildGame fills the inactive Spawner's asset list with jewel,
 * effect and tool prefabs, then builds the inactive GameField root and the UI canvas with its
 * panels, and wires each button and toggle to its panel's own handler. Fields a scene file would
 * fill are set directly, or through SetField and GetField by reflection. TaskItemPrefab and
 * ResultPanel build repeated pieces, and Part adds scripts to a new child. Nothing wakes until the
 * end, where the spawner is switched on first, the mode parts are built, and then the field and
 * the canvas are switched on.
 */
using System;
using System.Collections;
using System.Reflection;
using Fx;
using Match3;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "Game" scene: the field, the jewel and effect prefabs, and the game screen.
/// </summary>
public static partial class Host
{
    /// <summary>
    /// Every object is built under an inactive root, so no Awake or OnEnable runs while references
    /// are still unset. The activation order at the end matters: BuildModeParts reads Spawner.inst,
    /// and it also edits prefabs that this method puts in the list.
    /// </summary>
    static partial void BuildGame()
    {
        // The Assets component owns the prefab list that the spawner and BuildModeParts draw from.
        // Jewel, effect and tool prefabs are all added to that same list.
        var spawner = Root("Spawner", typeof(Assets), typeof(Spawner));
        var items = spawner.GetComponent<Assets>().items;
        // The loop bound is inclusive, so it makes eleven prefabs, Jewel0 to Jewel10.
        // BuildModeParts later looks up Jewel9 and Jewel10 by these names to turn them into
        // bricks, so the names must stay as they are.
        for (int t = 0; t <= 10; t++)
        {
            var jewel = Engine.CreatePrefab("Jewel" + t, typeof(Jewel));
            // Each jewel's sprite sits on a child named "gr", not on the prefab root.
            Add("gr", jewel.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = new Sprite("Jewel" + t);
            items.Add(jewel);
        }
        foreach (var name in new[] { "superBonusFx", "FxHand", "FxLaser", "FxFirework", "FxLine", "FxBonus", "FxBomb", "FxDestroy", "FxSpecial" })
            items.Add(Engine.CreatePrefab(name));
        // These tool names match the toolName values that BuildModeParts gives the Boer, Del and
        // Broom boosters. Each tool prefab gets a single "anim" state lasting half a second.
        foreach (var name in new[] { "Boer", "Claw", "Broom" })
        {
            var tool = Engine.CreatePrefab(name, typeof(Animator));
            tool.GetComponent<Animator>().AddState("anim", 0.5f);
            items.Add(tool);
        }

        // Only the components are added here. The field gets its references when it wakes, after
        // everything below exists.
        var field = Root("GameField", typeof(GameField), typeof(Match3Logic), typeof(Level));
        var ui = Root("UI", typeof(RectTransform), typeof(Canvas), typeof(GameUI)).transform;
        var gameUI = ui.GetComponent<GameUI>();

        // The slider and the score text are children of the bar, so they are in place before its
        // scripts wake.
        var scoreBar = Part("ScoreBar", ui, typeof(UIScoreBar), typeof(EffectProc)).transform;
        Add<Slider>("Slider", scoreBar);
        // the score, with a pulse each time it changes
        var score = Part("Score", scoreBar, typeof(Text), typeof(UITextStat), typeof(Animator), typeof(UIStatAnimTrigger));
        // The chained assignment gives both scripts the stat name "t_score": one shows the value
        // and the other fires the pulse.
        score.GetComponent<UITextStat>().statName = score.GetComponent<UIStatAnimTrigger>().statName = "t_score";
        score.GetComponent<Animator>().AddState("trigger", 0.3f);
        // There are two rows of three stars each, and only the stars in the StarsActive row get a
        // "shine" child. Both rows are sized 400 by 40.
        foreach (var row in new[] { "Stars", "StarsActive" })
        {
            var stars = Add(row, scoreBar, typeof(RectTransform)).GetComponent<RectTransform>();
            stars.sizeDelta = new Vector2(400, 40);
            for (int i = 0; i < 3; i++)
            {
                var star = Add("Star" + i, stars, typeof(RectTransform), typeof(Image)).transform;
                if (row == "StarsActive") Add("shine", star, typeof(RectTransform), typeof(Image));
            }
        }

        var steps = Part<UIStepsCounter>("StepsCounter", ui);
        steps.stepText = AddText("Count", steps.transform);
        steps.EndEffect = Add("EndEffect", steps.transform, typeof(RectTransform));

        // The requirement prefab's label and icon are set by reflection because they are not
        // public members. Tick is assigned directly.
        var req = Engine.CreatePrefab("UIRequirement", typeof(RectTransform), typeof(UIRequirement)).GetComponent<UIRequirement>();
        SetField(req, "label", AddText("Label", req.transform));
        SetField(req, "icon", Add<Image>("Icon", req.transform));
        req.tick = Add("Tick", req.transform, typeof(RectTransform), typeof(Image));
        Part<UIRequirementBar>("RequirementBar", ui).ReqItemPrefab = req;

        // SetField sets TaskPrefab by reflection.
        SetField(Part<UITaskBar>("TaskBar", ui), "TaskPrefab", TaskItemPrefab());

        var popup = Part<UIPopupGameText>("PopupGameText", ui);
        popup.textObj = Add("Popup", popup.transform, typeof(RectTransform));
        // The popup's text is given the term "Reshuffle", so its Localize shows that term's
        // translation.
        AddText("Text", popup.textObj.transform, "Reshuffle");
        // GetField looks only at non-public fields. It hands back the popup's own list, so the Add
        // calls below fill the popup's data in place.
        var matchTexts = (IList)GetField(popup, "matchTexts");
        // Each (count, term) pair becomes one entry. For example, the pair (9, "combo_great")
        // yields an entry whose count is 9 and whose text is "combo_great".
        foreach (var (count, term) in new[] { (6, "combo_good"), (9, "combo_great"), (12, "combo_super") })
        {
            // The element type is read from the list's generic argument. The true argument lets
            // Activator use a constructor that is not public.
            var data = Activator.CreateInstance(matchTexts.GetType().GetGenericArguments()[0], true);
            SetField(data, "count", count);
            SetField(data, "text", term);
            matchTexts.Add(data);
        }

        var reqFx = Part<UILevelReqCompleteFx>("LevelReqCompleteFx", ui);
        SetField(reqFx, "endFx", Add("EndFx", reqFx.transform, typeof(RectTransform)));
        var modes = Part<UIGameMode>("GameMode", ui);
        // The array is one longer than the number of Match3LevelMode values below Emptiness. Each
        // slot below Emptiness is named after its Match3LevelMode, and the last slot is named
        // "Emptiness".
        modes.mods = new GameObject[(int)GameMode.Emptiness + 1];
        for (int m = 0; m < modes.mods.Length; m++)
            modes.mods[m] = Add(m < (int)GameMode.Emptiness ? ((Match3LevelMode)m).ToString() : "Emptiness", modes.transform, typeof(RectTransform));
        Part<UIReposByField>("ReposByField", ui);

        // This is skipped when a UIMigrateBonuses already exists, for example one carried over
        // from the map.
        BuildMigrateBonuses();

        var player = Part<UIPlayerPanel>("PlayerPanel", ui);
        player.modal = false;
        // The game's menu button calls OnClickBackBtn, while the map's menuBtn calls OnClickExit.
        player.menuBtn = AddButton("MenuBtn", player.transform, player.OnClickBackBtn).gameObject;
        player.lifePlusBtn = AddButton("LifePlusBtn", player.transform, player.OnClickLifePlus).gameObject;
        var money = Add("Money", player.transform, typeof(RectTransform)).transform;
        Add<Image>("icon", money);
        player.moneyText = AddText("MoneyText", money);
        // With the data name "prem", this text follows the same value that Status prints as coins.
        player.moneyText.gameObject.AddComponent<UIPlayerDataText>().dataName = "prem";
        player.moneyPlusBtn = AddButton("MoneyPlusBtn", money, player.OnClickPremPlus).gameObject;

        var pause = Part<UIPausePanel>("PausePanel", ui);
        // Unlike the other titles, this one has its text set directly to "game_pause" and gets a
        // UILocalize instead of an I2 Localize term.
        PlainText("Title", pause.transform, "game_pause").gameObject.AddComponent<UILocalize>();
        pause.musicToggle = AddToggle("Music", pause.transform, pause.ToggleMusic);
        pause.sfxToggle = AddToggle("Sfx", pause.transform, pause.ToggleSfx);
        pause.fullscreenToggle = AddToggle("Fullscreen", pause.transform, pause.ToggleFullscreen);
        AddButton("ResumeBtn", pause.transform, pause.Resume);
        AddButton("ExitBtn", pause.transform, pause.OnClickExitBtn);
        AddButton("ReplayBtn", pause.transform, pause.OnClickReplayBtn);
        gameUI.PausePanel = pause;
        // The pause button has no handler of its own. It shows the pause panel and pauses the
        // running level in one lambda.
        AddButton("PauseBtn", ui, () => { pause.Show(); Level.current.Pause(true); });

        var loseLife = Part<UILoseLifePanel>("LoseLifePanel", ui);
        AddText("Title", loseLife.transform, "game_lose_life");
        AddButton("OkBtn", loseLife.transform, loseLife.OnOkClick);
        AddButton("CancelBtn", loseLife.transform, loseLife.OnCancelClick);
        gameUI.LosLifePanel = loseLife;

        var outSteps = Part<UIOutStepsPanel>("OutStepsPanel", ui);
        AddText("Title", outSteps.transform, "game_out_steps");
        outSteps.textCount = AddText("Count", outSteps.transform);
        outSteps.textPrice = AddText("Price", outSteps.transform);
        AddButton("BuyBtn", outSteps.transform, outSteps.OnBuyStepsClick);
        AddButton("CloseBtn", outSteps.transform, outSteps.OnClickClose);

        // the friends' strip beside the result, not a panel in front
        gameUI.SocialPanel = Part<UISocialPanel>("SocialPanel", ui);
        gameUI.SocialPanel.modal = false;
        Confirm("ExitConfirmPanel", ui, "exit_confirm");

        var summary = Part<UISammaryPanel>("SummaryPanel", ui);
        // The win flag decides each panel's contents. The win panel gets stars, a reward, a total
        // and Next, and the lose panel gets Replay.
        summary.winPanel = ResultPanel("WinPanel", summary, "game_win", true);
        summary.losePanel = ResultPanel("LosePanel", summary, "game_lose", false);
        summary.finishSplash = Part("FinishSplash", summary.transform, typeof(UIFinishSplash), typeof(Animator));
        // The finish splash gets a 1.5-second "show" state, with "OnAnimComplete" as the third
        // argument.
        summary.finishSplash.GetComponent<Animator>().AddState("show", 1.5f, "OnAnimComplete");
        summary.award = Add("Award", summary.transform, typeof(RectTransform)).transform;
        gameUI.SummaryPanel = summary;

        var tip = Part<UIBonusTipPanel>("TipBonusPanel", ui);
        tip.bonuses = Add("Bonuses", tip.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        // The tip panel lists Steps, Bomb and Firework in that order. Each toggle is named after
        // its type, so "toggle Steps" reaches it.
        foreach (var type in new[] { ItemManager.ItemType.Steps, ItemManager.ItemType.Bomb, ItemManager.ItemType.Firework })
        {
            var bonus = Part<UIBonusTip>(type.ToString(), tip.bonuses);
            bonus.itemType = type;
            bonus.toggle = AddToggle(type.ToString(), bonus.transform, bonus.OnToggle);
        }
        AddButton("PlayBtn", tip.transform, tip.OnPlayClick);

        // The spawner wakes first, so the modes' parts can add their prefabs to Spawner.inst.
        spawner.SetActive(true);
        BuildModeParts(ui);
        // The field and the canvas wake only after BuildModeParts has added its prefabs and bricks
        // to the spawner's list.
        field.SetActive(true);
        ui.gameObject.SetActive(true);
    }

    // A level goal: its icon and number, done or not.
    static UITaskItem TaskItemPrefab()
    {
        // Each call makes a new prefab. Both the game's TaskBar and the start level panel's goals
        // get their own copy.
        var task = Engine.CreatePrefab("UITaskItem", typeof(RectTransform), typeof(UITaskItem)).GetComponent<UITaskItem>();
        task.icon = Add<Image>("Icon", task.transform);
        task.num = AddText("Num", task.transform);
        task.done = Add("Done", task.transform, typeof(RectTransform));
        task.fail = Add("Fail", task.transform, typeof(RectTransform));
        return task;
    }

    /// <summary>
    /// Title and level texts use the term arguments, so "game_win" or "game_lose" is shown
    /// translated. The level, score, stars and reward references are set by reflection under the
    /// field names the panel reads.
    /// </summary>
    static UILevelResultWin ResultPanel(string name, UISammaryPanel summary, string title, bool win)
    {
        var panel = Part<UILevelResultWin>(name, summary.transform);
        var tr = panel.transform;
        AddText("Title", tr, title);
        // The level text carries the term "level_num".
        SetField(panel, "levelText", AddText("Level", tr, "level_num"));
        var score = AddText("Score", Add("ScoreBox", tr, typeof(RectTransform)).transform);
        // An EffectProc is added to the score text's object.
        score.gameObject.AddComponent<EffectProc>();
        SetField(panel, "scoreText", score);
        if (win)
        {
            var stars = Add("Stars", tr, typeof(RectTransform)).transform;
            for (int i = 0; i < 3; i++)
                Add<Image>("Star" + i, stars);
            SetField(panel, "stars", stars);
            SetField(panel, "rewardCountText", AddText("Reward", Add("RewardBox", tr, typeof(RectTransform)).transform));
            panel.showStarsDelay = 0.5f;
            // The total counter follows "t_score", the same stat as the game's score text, and
            // starts counting on start.
            var total = AddText("Total", tr).gameObject.AddComponent<UITextCounter>();
            total.statName = "t_score";
            total.playOnStart = true;
            AddButton("NextBtn", tr, summary.OnNextClick);
        }
        else AddButton("ReplayBtn", tr, summary.OnReplayClick);
        // Both panels get a close button wired to the summary panel.
        AddButton("CloseBtn", tr, summary.OnCloseClick);
        return panel;
    }

    // Scripts added after the object is under its (inactive) parent.
    static GameObject Part(string name, Transform parent, params Type[] components)
    {
        // The RectTransform is given when the object is created, so the components added
        // afterwards all sit on a UI transform.
        var go = Add(name, parent, typeof(RectTransform));
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static object GetField(object target, string name)
    {
        // Only non-public instance fields are searched. For a public or misspelt name, GetField
        // returns null and the GetValue call throws a NullReferenceException.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}
