/*
 * Tests panel and service classes one at a time without a map scene. The constructor gives every
 * test its own temp persistentDataPath, the first language, throwing engine errors, Host.Setup and
 * a reset of the level statistics; xUnit builds a new instance for each test, so no state carries
 * over. Panel reuses a panel PanelManager already holds under that name or adds a new one. Make
 * builds a component on an inactive GameObject so its fields can be filled before activation runs
 * Awake, as a scene load would. Engine.Step and Engine.Run advance animations, timers and delays,
 * and the later tests work on GameSave lives, coins, stars and level completion directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    public ServicesTests()
    {
        // A new folder per test, set before Host.Setup, so no save written by another test is
        // found.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "services-tests", Guid.NewGuid().ToString("N"));
        I2.Loc.LocalizationManager.CurrentLanguage = I2.Loc.LocalizationManager.languages[0];
        Engine.throwExceptions = true;
        Host.Setup();
        GameStatistic.ResetLevel();
    }

    static T Panel<T>(string name) where T : UIBasePanel
    {
        // If the registered panel is missing or not a T, the as cast gives null and a new panel is
        // added under that name.
        return PanelManager.GetPanel(name) as T ?? Host.Add<T>(name, null);
    }

    // An object built inactive, its fields set by init, then activated as a scene would.
    static T Make<T>(Action<T> init = null, params Type[] more) where T : Component
    {
        // The object starts inactive, so Awake and OnEnable of T and of the extra components wait
        // until SetActive(true) runs after init.
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        // Extra components are added before T, so they already exist when T wakes.
        foreach (var t in more) go.AddComponent(t);
        var c = go.AddComponent<T>();
        if (init != null) init(c);
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void ConfirmPanelOkAndCancelWithAndWithoutCallbacks()
    {
        var confirm = Panel<UIConfirmPanel>("ExitConfirmPanel");
        // OnClickExit shows the exit confirm panel; OK requests quit but leaves the panel visible,
        // while Cancel hides it and deactivates its object.
        Make<UIPlayerPanel>().OnClickExit();
        Assert.True(confirm.visible);
        confirm.OnOkClick();
        Assert.True(Application.isQuitRequested);
        Assert.True(confirm.visible);
        confirm.OnCancelClick();
        Assert.False(confirm.visible);
        Assert.False(confirm.gameObject.activeSelf);

        int cancelled = 0;
        // With a cancel callback given, Cancel runs it once and keeps the panel visible; OK with a
        // null callback then hides it.
        confirm.ShowConfirm(null, () => cancelled++);
        confirm.OnCancelClick();
        Assert.Equal(1, cancelled);
        Assert.True(confirm.visible);
        confirm.OnOkClick();
        Assert.False(confirm.visible);
    }

    [Fact]
    public void MsgPanelShowsTermsAndCallsBackAfterItsHideAnimation()
    {
        // Title and message texts and Animator states "show" and "hide" of 0.3 seconds each are
        // set before the panel wakes.
        var msg = Make<UIMsgPanel>(p =>
        {
            p._tileText = Host.AddText("title", p.transform, "");
            p._msgText = Host.AddText("msg", p.transform);
            var anim = p.gameObject.GetComponent<Animator>();
            anim.AddState("show", 0.3f);
            anim.AddState("hide", 0.3f);
        }, typeof(Animator));
        int called = 0;
        msg.ShowMsg("MSG", "no_internet", null);
        // The title term MSG is translated to "Message", while the message term is shown as
        // passed.
        Assert.Equal("Message", msg._tileText.text);
        Assert.Equal("no_internet", msg._msgText.text);
        msg.Set("MSG", "msg_sended", () => called++);
        Assert.Equal("msg_sended", msg._msgText.text);

        // The callback and the deactivation wait for the 0.3-second hide animation: nothing has
        // happened after 0.1 seconds, and after a further 0.5 the callback has run once and the
        // object is off.
        msg.Hide();
        Engine.Step(0.1f);
        Assert.Equal(0, called);
        Assert.True(msg.gameObject.activeSelf);
        Engine.Run(0.5f);
        Assert.Equal(1, called);
        Assert.False(msg.gameObject.activeSelf);
    }

    [Fact]
    public void PanelsQueueBehindTheFrontOneSwapAndTakeTheBackKey()
    {
        var first = Panel<UIConfirmPanel>("ExitConfirmPanel");
        var second = Host.Add<UILoseLifePanel>("second", null);
        // A non-modal panel leaves PanelManager.focus false when shown, so it doesn't block the
        // queue.
        var player = Make<UIPlayerPanel>(p => p.modal = false);
        player.Show();
        Assert.False(PanelManager.focus);
        // The second panel waits behind the first: only the first is visible and haveQueue is set.
        first.ShowQueue();
        second.ShowConfirm(null);
        Assert.True(first.visible);
        Assert.False(second.visible);
        Assert.True(PanelManager.haveQueue);

        // Escape closes the front panel, the queued one then shows, and the non-modal player panel
        // stays visible.
        Input.PressKey(KeyCode.Escape);
        Engine.Step(0.1f);
        Assert.False(first.visible);
        Assert.True(second.visible);
        Assert.True(player.visible);

        // ShowSwap brings the first panel back to the front and hides the second.
        first.ShowSwap();
        Assert.True(first.visible);
        Assert.False(second.visible);
    }

    [Fact]
    public void WaitPanelTimesOutUnlessCancelled()
    {
        var wait = Host.Add<UIWaitPanel>("UIWaitPanel", null);
        int timeouts = 0;
        // A cancelled 15-second wait never fires even after 16 seconds; the 1-second wait fires
        // once after 2, and the panel is still visible afterwards.
        wait.ShowWait(15, () => timeouts++);
        wait.CancelWait();
        Engine.Run(16f);
        wait.ShowWait(1, () => timeouts++);
        Engine.Run(2f);
        Assert.Equal(1, timeouts);
        Assert.True(wait.visible);
    }

    [Fact]
    public void SoundsAndScreenFollowTheSettings()
    {
        var settings = Host.Add<UISettingsPanel>("settings", null);
        // The level-complete sound plays before sound effects are turned off, so it is the only
        // logged sound besides music; the star sound after the toggle is not played.
        EndGameSound.inst.OnLevelComplete();
        settings.ToggleSfx(false);
        settings.ToggleMusic(false);
        settings.ToggleFullscreen(true);
        GameSfx.GetStar();
        Engine.Step(0.1f);
        Assert.Equal(new List<string> { "level_complete" }, AudioSource.log.FindAll(n => n != "music"));
        Assert.True(Sounds.inst.music.mute);
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void OrientationChangeReachesTheEventAndEveryObject()
    {
        var field = Host.Add("GameField", null);
        var repos = Host.Add("repos", null, typeof(UIReposByField));
        var heard = new List<ScreenOrient>();
        Action<ScreenOrient> listener = heard.Add;
        ScreenOrientationsController.OnChangeOrientation += listener;
        // A first step lets the controller record the starting orientation before the screen size
        // changes.
        Engine.Step(0.1f);
        field.transform.position = new Vector3(3, 4, 0);
        // 1280x720 is wider than tall, so one Landscape event is heard and isPortrait turns false.
        Screen.width = 1280;
        Screen.height = 720;
        Engine.Step(0.1f);
        // The listener is removed from the static event before the asserts, so no later test keeps
        // it.
        ScreenOrientationsController.OnChangeOrientation -= listener;
        Assert.Equal(new List<ScreenOrient> { ScreenOrient.Landscape }, heard);
        Assert.False(ScreenOrientationsController.isPortrait);
        // The UIReposByField object ends up at the field's position (3, 4, 0) after the
        // orientation change.
        Assert.Equal(new Vector3(3, 4, 0), repos.transform.position);
    }

    [Fact]
    public void StartElementsPopUpInTurnAndThePivotKeepsChildrenInPlace()
    {
        var panel = Host.Add<UIConfirmPanel>("panel", null);
        var elems = new[] { Host.Add("a", panel.transform), Host.Add("b", panel.transform), Host.Add("off", panel.transform) };
        elems[2].SetActive(false);
        panel.Show();
        // ResetStartElems shrinks the elements to zero scale before they pop up.
        panel.ResetStartElems(elems);
        Assert.Equal(Vector3.zero, elems[1].transform.localScale);
        // With two active elements and a 0.5 delay, the call returns 0.9; after a second both are
        // at full scale.
        Assert.Equal(0.9f, panel.ShowStartElements(elems, 0.5f, "button_draw"), 3);
        Engine.Run(1f);
        Assert.Equal(Vector3.one, elems[0].transform.localScale);
        Assert.Equal(Vector3.one, elems[1].transform.localScale);
        // The sound is logged twice, not three times, so the inactive element gets no sound.
        Assert.Equal(2, AudioSource.log.FindAll(n => n == "button_draw").Count);

        elems[0].transform.position = new Vector3(1, 1, 0);
        // SetPivot moves the panel to the given point but leaves its children where they were in
        // world space; ResetPivot puts the panel back at the origin, still without moving them.
        panel.SetPivot(new Vector3(2, 0, 0));
        Assert.Equal(new Vector3(2, 0, 0), panel.transform.position);
        Assert.Equal(new Vector3(1, 1, 0), elems[0].transform.position);
        panel.ResetPivot();
        Assert.Equal(Vector3.zero, panel.transform.position);
        Assert.Equal(new Vector3(1, 1, 0), elems[0].transform.position);
    }

    /// <summary>
    /// Counts calls to its Reset method; the test expects one for each time the Spawner hands out
    /// the object.
    /// </summary>
    class ResetCounter : MonoBehaviour
    {
        public int resets;
        void Reset() { resets++; }
    }

    [Fact]
    public void SpawnerHandsBackReleasedObjectsReset()
    {
        // The Spawner looks up prefabs by name in the Assets component on the same object, so
        // Jewel0 must be registered there first.
        var spawner = Host.Add("Spawner", null, typeof(Assets), typeof(Spawner));
        spawner.GetComponent<Assets>().items.Add(Engine.CreatePrefab("Jewel0", typeof(ResetCounter)));
        var parent = Host.Add("GameField", null).transform;
        var a = Spawner.Instantiate("Jewel0", parent);
        Assert.Equal(parent, a.transform.parent);
        Assert.Equal(1, a.GetComponent<ResetCounter>().resets);
        // Releasing deactivates the object; the next request for the same name returns that same
        // object, active again, parented to the given transform and reset a second time.
        Spawner.Release(a);
        Assert.False(a.activeSelf);
        var b = Spawner.Instantiate("Jewel0", parent);
        Assert.Same(a, b);
        Assert.True(b.activeInHierarchy);
        Assert.Equal(parent, b.transform.parent);
        Assert.Equal(2, b.GetComponent<ResetCounter>().resets);
        // A name with no registered prefab gives null.
        Assert.Null(Spawner.Instantiate("Jewel9", parent));
    }

    [Fact]
    public void LocalizedTextsFollowALanguageChange()
    {
        // The text "full" on a UILocalize object is read as a term and becomes "Full"; AddText
        // with the term MSG gives "Message".
        var text = Make<Text>(t => t.text = "full", typeof(UILocalize));
        var term = Host.AddText("term", null, "MSG");
        Engine.Step(0.1f);
        Assert.Equal("Full", text.text);
        Assert.Equal("Message", term.text);

        // Each language change retranslates both texts, and a second change restores English.
        GameController.ChangeLanguage();
        Assert.Equal("Полные", text.text);
        Assert.Equal("Сообщение", term.text);
        GameController.ChangeLanguage();
        Assert.Equal("Full", text.text);
    }

    [Fact]
    public void BindingsFollowTheirValues()
    {
        // Each binding gets its data or stat name before it wakes, and the trigger binding needs
        // an Animator on the same object.
        var prem = Make<UIPlayerDataText>(b => b.dataName = "prem", typeof(Text));
        var stat = Make<UITextStat>(b => b.statName = "t_score", typeof(Text));
        var counter = Make<UITextCounter>(b => b.statName = "t_score", typeof(Text));
        var trigger = Make<UIStatAnimTrigger>(b => b.statName = "t_score", typeof(Animator));
        var life = Make<UILifeBinding>(b =>
        {
            b.unlim = Host.Add("unlim", b.transform);
            b.life = Host.Add("life", b.transform);
        });
        Engine.Step(0.1f);
        // Before any change, unlimited lives are off, so the unlimited marker is hidden.
        Assert.False(life.unlim.activeSelf);

        GameSave.inst.AddPrem(30);
        GameStatistic.SendVar(StatID.Score, 120);
        GameSave.inst.ActiveUnlime(5);
        Engine.Run(1f);
        // After 30 coins, a score of 120 and 5 minutes of unlimited lives, the labels show the
        // values, the animator reaches "trigger", and the life binding swaps to its unlimited
        // marker.
        Assert.Equal("30", prem.GetComponent<Text>().text);
        Assert.Equal("120", stat.GetComponent<Text>().text);
        Assert.Equal("120", counter.GetComponent<Text>().text);
        Assert.Equal("trigger", trigger.GetComponent<Animator>().currentState);
        Assert.True(life.unlim.activeSelf);
        Assert.False(life.life.activeSelf);

        // a change made while the label is off shows once it is on again
        stat.enabled = false;
        GameStatistic.SendVar(StatID.Score, 5);
        stat.enabled = true;
        // The label shows the stat's current t_score, whatever the extra 5 made it, and not the
        // 120 it showed before it was disabled.
        Assert.Equal(GameStatistic.inst.GetStatValue("t_score").ToString(), stat.GetComponent<Text>().text);
        Assert.NotEqual("120", stat.GetComponent<Text>().text);
    }

    [Fact]
    public void LifeTimeShowsFullTheNextLifeAndTheUnlimitedTimeLeft()
    {
        var text = Make<Text>(null, typeof(UIGotLifeTime));
        Engine.Step(1f);
        // With full lives the label reads "Full"; one failure starts a 30-minute countdown, shown
        // as 29:59 after one second.
        Assert.Equal("Full", text.text);
        GameSave.inst.FailLevel(0, 0);
        Engine.Step(1f);
        Assert.Equal("29:59", text.text);
        GameSave.inst.ActiveUnlime(10);
        Engine.Step(1f);
        // Unlimited time left takes over the label: 10 minutes less one second is 09:59.
        Assert.Equal("09:59", text.text);
        GameSave.inst.ActiveUnlime(80);
        Engine.Step(1f);
        // The 80 minutes add to the 10 already running: 90 minutes less the 2 seconds stepped
        // since gives 1:29:58, with an hours field once an hour or more is left.
        Assert.Equal("1:29:58", text.text);
    }

    [Fact]
    public void LoadingPanelTakesTheGameToAnotherScene()
    {
        bool delayed = false;
        // A call scheduled 1 second out never runs, even after the scene change and a further
        // second, so the scene change drops pending delays.
        ProcessDelay.Cell(() => delayed = true, 1f);
        GameController.GotoEndComics();
        Assert.True(Engine.RunUntil(() => GameController.currentSceneName == "ComicsEnd", 5f));
        Engine.Run(1f);
        Assert.False(delayed);
        // GameController.inst outlives the scene change, and the loading panel's inner panel is
        // off once loading is done.
        Assert.True(GameController.inst);
        Assert.False(UILoadingPanel.inst.transform.Find("panel").gameObject.activeSelf);
    }

    [Fact]
    public void StartBonusAndRewardEffectsReachTheirEnd()
    {
        var bonus = Make<UIStartBonus>(b => Host.Add("icon", b.transform, typeof(RectTransform)));
        // After 2 seconds the icon has shrunk to (0, 0, 1) and the bonus object is deactivated.
        bonus.Apply(0.2f);
        Engine.Run(2f);
        Assert.Equal(new Vector3(0, 0, 1), bonus.transform.GetChild(0).localScale);
        Assert.False(bonus.gameObject.activeSelf);

        var reward = UIMigrateRewardPanel.inst;
        var moving = reward.rewardText.transform.parent;
        var from = Host.Add("from", null);
        from.transform.position = new Vector3(2, 3, 0);
        // The reward label starts away from the origin, near the source object, and within a
        // second reaches the origin within 1e-3 showing "25"; loading another scene hides it.
        reward.MoveFrom(from.transform, "25");
        Assert.True(moving.gameObject.activeSelf);
        Assert.NotEqual(Vector3.zero, moving.position);
        Engine.Run(1f);
        Assert.True(Vector3.Distance(Vector3.zero, moving.position) < 1e-3f);
        Assert.Equal("25", reward.rewardText.text);
        UnityEngine.SceneManagement.SceneManager.LoadScene("ComicsEnd");
        Engine.Step(0.1f);
        Assert.False(moving.gameObject.activeSelf);

        // read by a script woken before it, the panel still sets itself up
        UnityEngine.Object.Destroy(reward.gameObject);
        Engine.Step(0.1f);
        // ReadsRewardPanel is added before the panel and reads inst in its Awake; MoveFrom must
        // still show the label.
        reward = Make<UIMigrateRewardPanel>(r => r.rewardText = Host.AddText("count", Host.Add("reward", r.transform).transform), typeof(ReadsRewardPanel));
        reward.MoveFrom(Host.Add("from", null).transform, "5");
        Assert.True(reward.rewardText.transform.parent.gameObject.activeSelf);
    }

    class ReadsRewardPanel : MonoBehaviour
    {
        /// <summary>
        /// Reading inst here is the whole job of this component.
        /// </summary>
        void Awake() { _ = UIMigrateRewardPanel.inst; }
    }

    [Fact]
    public void SaveSurvivesAReload()
    {
        var save = GameSave.inst;
        save.AddPrem(70);
        save.FailLevel(2, 0);
        save.CompleteLevel(0, 500, 10, 2, 0);
        save.musicMute = true;
        save.ActiveUnlime(60);
        GameSave.SetData("chest_lock", true);
        GameSave.SetData("rl_cs", 7);
        GameSave.SetData("rl_time", "later");
        GameStatistic.SendVar(StatID.SpinRoulette, 3);
        GameController.ChangeLanguage();
        Engine.Step(0.1f);
        // Coins are compared as they stand after all these calls rather than as the 70 added.
        int prem = save.numPrem;

        // Setup again reads back from the same folder: 5 lives less one failure is 4, level 2 has
        // one try, and completing level 0 with 2 stars makes level 1 current.
        Host.Setup();
        Assert.Equal(prem, save.numPrem);
        Assert.Equal(4, save.numLife);
        Assert.Equal(1, save.GetLevelTryCount(2));
        Assert.Equal(2, save.GetResultLevelData(0).st);
        Assert.Equal(1, save.currentLevel);
        Assert.True(save.musicMute);
        Assert.True(save.IsUnlimitLife());
        Assert.True(GameSave.GetData("chest_lock", false));
        Assert.Equal(7, GameSave.GetData("rl_cs", 0));
        Assert.Equal("later", GameSave.GetData("rl_time", ""));
        Assert.Equal(3, GameStatistic.inst.GetStatValue("spins"));
        // The language chosen before the reload is still in use, so MSG translates to the second
        // language.
        Assert.Equal("Сообщение", I2.Loc.ScriptLocalization.Get("MSG"));
        // ResetSave zeroes coins and the spin statistic.
        save.ResetSave();
        Assert.Equal(0, save.numPrem);
        Assert.Equal(0, GameStatistic.inst.GetStatValue("spins"));
    }

    [Fact]
    public void LivesComeBackOneAnIntervalUpToFive()
    {
        var save = GameSave.inst;
        // Six failures from full lives leave 0, so the count stops at zero and play is blocked.
        for (int i = 0; i < 6; i++) save.FailLevel(0, 0);
        Assert.Equal(0, save.numLife);
        Assert.False(save.canPlay);
        // One hour at one life every 30 minutes gives 2 lives; five more hours cap at 5, with no
        // timer left.
        Engine.Run(60 * 60 + 1, 60);
        Assert.Equal(2, save.numLife);
        Engine.Run(5 * 60 * 60, 60);
        Assert.Equal(5, save.numLife);
        Assert.True(save.isFullLife);
        Assert.Equal(0, save.timeNextLife);
        // Adding lives when full keeps the count at 5.
        save.AddLife(3);
        Assert.Equal(5, save.numLife);
    }

    [Fact]
    public void CoinsAreSpentOnlyWhenThereAreEnoughAndCountInTheLevel()
    {
        var save = GameSave.inst;
        save.AddPrem(10);
        // Asking for 11 of 10 coins is refused and spends nothing; spending 4 leaves 6 and adds 4
        // to t_money_used.
        Assert.False(save.TrySpendPrem(11));
        Assert.Equal(10, save.numPrem);
        Assert.True(save.TrySpendPrem(4));
        Assert.Equal(6, save.numPrem);
        Assert.Equal(4, GameStatistic.inst.GetStatValue("t_money_used"));
    }

    [Fact]
    public void StarsFollowTheScoreAndResetWithTheLevel()
    {
        // The shared level list and selection are saved here and put back in finally, since they
        // outlive this test.
        var levels = LevelManager.inst.levels;
        var select = LevelManager.inst.selectLevel;
        try
        {
            // With star thresholds 100, 200 and 300, a score of 250 passes two of them, so t_stars
            // is 2.
            var data = new LevelManager.LevelData { starsScore = "100;200;300" };
            LevelManager.inst.levels = new List<LevelManager.LevelData> { data };
            LevelManager.inst.selectLevel = 0;
            GameStatistic.SendVar(StatID.Score, 250);
            Assert.Equal(2, GameStatistic.inst.GetStatValue("t_stars"));
            // ResetLevel zeroes both score and stars.
            GameStatistic.ResetLevel();
            Assert.Equal(0, GameStatistic.inst.GetStatValue("t_score"));
            Assert.Equal(0, GameStatistic.inst.GetStatValue("t_stars"));
        }
        finally
        {
            LevelManager.inst.levels = levels;
            LevelManager.inst.selectLevel = select;
        }
    }

    [Fact]
    public void CompletingKeepsBestStarsAndOpensTheNextLevelOnlyOnce()
    {
        var save = GameSave.inst;
        // Completing level 0 with 2 stars makes level 1 current and marks it as the new level.
        save.CompleteLevel(0, 0, 0, 2, 0);
        Assert.Equal(1, save.currentLevel);
        Assert.Equal(1, save.newLevelIndex);
        // Replaying with 1 star keeps the best 2 stars, counts 2 completions and leaves the
        // current level at 1.
        save.CompleteLevel(0, 0, 0, 1, 0);
        Assert.Equal(2, save.GetResultLevelData(0).st);
        Assert.Equal(2, save.GetResultLevelData(0).cc);
        Assert.Equal(1, save.currentLevel);
        // Completing level 3, ahead of the current one, opens nothing; completing the current
        // level 1 moves on to 2.
        save.CompleteLevel(3, 0, 0, 3, 0);
        Assert.Equal(1, save.currentLevel);
        save.CompleteLevel(1, 0, 0, 3, 0);
        Assert.Equal(2, save.currentLevel);
    }
}
