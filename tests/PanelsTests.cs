/*
 * Drives the map scene through the Kit helpers and checks the roulette, task, settings and
 * feedback panels by clicking named child paths, then reading texts, visibility and the counters
 * kept by GameSave, GameStatistic and ItemManager. Every test starts with Kit.OpenMap, so each one
 * gets a new player in its own temp save folder. The settings persistence test reopens with
 * restart set, so the same folder is read back. Time moves only through Engine.Run and
 * Engine.Step, so waits such as the 11 seconds a spin needs to settle are written out.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RouletteTests
{
    [Fact]
    public void FreeSpinThenPaidSpinWithAndWithoutCoins()
    {
        Kit.OpenMap();
        // All prizes but rp_coins50 get chance 0, so the weighted draw can only land on the
        // 50-coin prize and every amount below is predictable.
        PrizeManager.inst.listPrize.ForEach(p => p.chance = p.name == "rp_coins50" ? 1 : 0);
        var rp = Kit.Open<UIRoulettePanel>("roulette");
        // While the free spin is still unused, the paid spin button stays hidden.
        Assert.False(Kit.Shown(rp, "spin"));
        Kit.Click(rp, "free_spin");
        Engine.Run(11);
        Assert.Equal(50, GameSave.inst.numPrem);
        Assert.Equal("50 coins", rp.itemName.text);
        Assert.Equal(2, rp.prizeContainer.childCount);
        Assert.Equal(1, GameStatistic.inst.GetStatValue("spins"));

        Kit.Click(rp, "take");
        // After the free prize is taken, the paid spin costs 20, and 50 - 20 = 30 is already true
        // right after the click, so the cost is paid when the spin starts.
        Assert.Equal("20", Kit.Text(rp, "spin/cost"));
        Kit.Click(rp, "spin");
        Assert.Equal(30, GameSave.inst.numPrem);
        Engine.Run(11);
        Kit.Click(rp, "take");
        // 30 + 50 = 80 once the second prize is taken, and the price of the next paid spin rises
        // from 20 to 30.
        Assert.Equal(80, GameSave.inst.numPrem);
        Assert.Equal("30", Kit.Text(rp, "spin/cost"));

        // Spending 60 of the 80 leaves 20, below the cost of 30, so the spin click charges nothing
        // and leaves the button interactable; once the panel is closed, MsgNoCoins is visible.
        GameSave.inst.TrySpendPrem(60);
        Kit.Click(rp, "spin");
        Assert.True(rp.spinBtn.interactable);
        Assert.Equal(20, GameSave.inst.numPrem);
        Kit.Click(rp, "close");
        Engine.Run(1);
        Assert.True(PanelManager.GetPanel("MsgNoCoins").visible);
    }

    [Fact]
    public void TimerGivesTheFreeSpinBack()
    {
        Kit.OpenMap();
        var rp = Kit.Open<UIRoulettePanel>("roulette");
        Kit.Click(rp, "free_spin");
        Engine.Run(11);
        Kit.Click(rp, "take");
        Assert.False(Kit.Shown(rp, "free_spin"));
        // The timer value is scaled by 60 to the seconds Engine.Step takes: 30 seconds before it
        // runs out the free spin is still hidden, and 30 seconds after, it is back while the paid
        // spin stays hidden.
        Engine.Step(Params.inst.rouletteTimeSpinFree * 60 - 30);
        Assert.False(Kit.Shown(rp, "free_spin"));
        Engine.Step(60);
        Assert.True(Kit.Shown(rp, "free_spin"));
        Assert.False(Kit.Shown(rp, "spin"));
    }

    [Fact]
    public void WeightedDrawNeverGivesAChanceZeroPrize()
    {
        Kit.OpenMap();
        var zero = new PrizeManager.Prize { chance = 0 };
        var one = new PrizeManager.Prize { chance = 1 };
        var three = new PrizeManager.Prize { chance = 3 };
        var list = new List<PrizeManager.Prize> { zero, one, three };
        var drawn = new Dictionary<PrizeManager.Prize, int> { { zero, 0 }, { one, 0 }, { three, 0 } };
        // With weights 0, 1 and 3 over 4000 draws, the chance-1 prize should come up 1/4 of the
        // time, about 1000 draws, and 850 to 1150 is accepted.
        for (int i = 0; i < 4000; i++) drawn[PrizeManager.inst.GetRandomPrizeByList(list)]++;
        Assert.Equal(0, drawn[zero]);
        Assert.InRange(drawn[one], 850, 1150);
        // A list whose only weight is zero yields null rather than a prize.
        Assert.Null(PrizeManager.inst.GetRandomPrizeByList(new List<PrizeManager.Prize> { zero }));
    }

    [Fact]
    public void EveryRewardKindIsAccepted()
    {
        Kit.OpenMap();
        var main = Object.FindObjectOfType<UIMapMainPanel>();
        // A new player has both the roulette lock and the chest lock shown; the unlock rewards
        // only show once the map scene is loaded again.
        Assert.True(Kit.Shown(MapUI.current, "roulette/lock") && Kit.Shown(main, "Portrait/chestLock"));
        RewardData.AcceptReward(RewardType.UnlockRoulette, 1);
        RewardData.AcceptReward(RewardType.UnlockChest, 1);
        SceneManager.LoadScene("Map");
        Engine.Run(0.5f);
        main = Object.FindObjectOfType<UIMapMainPanel>();
        Assert.False(Kit.Shown(MapUI.current, "roulette/lock") || Kit.Shown(main, "Portrait/chestLock"));

        // Failing a level first takes a life, so the Life reward has one to refill, which brings
        // numLife back to maxLife.
        GameSave.inst.FailLevel(0, 0);
        RewardData.AcceptReward(RewardType.Coins, 40);
        RewardData.AcceptReward(RewardType.Life, 1);
        RewardData.AcceptReward(RewardType.LifeUnlim, 30);
        Assert.Equal(40, GameSave.inst.numPrem);
        Assert.Equal(Params.inst.maxLife, GameSave.inst.numLife);
        Assert.True(GameSave.inst.IsUnlimitLife());
        GameSave.inst.Debug_SetCurrLevel(999);
        // Each ItemManager.ItemType needs a RewardType of the same name, since Enum.Parse throws
        // otherwise, and each reward of 2 must add exactly 2 to that item's count.
        foreach (var item in System.Enum.GetValues<ItemManager.ItemType>())
        {
            int had = ItemManager.inst.GetCount(item);
            RewardData.AcceptReward(System.Enum.Parse<RewardType>(item.ToString()), 2);
            Assert.Equal(had + 2, ItemManager.inst.GetCount(item));
        }
    }
}

public class TaskTests
{
    [Fact]
    public void TaskProgressAndClaimingItsReward()
    {
        Kit.OpenMap();
        var tp = Kit.Open<UIGameTaskPanel>("tasks");
        var rows = tp.Container.GetComponentsInChildren<UIGameTaskItem>();
        // A new player sees nine task rows: the first reads "Complete level 1", the second shows
        // 0/3 and the first has no reward button yet.
        Assert.Equal(9, rows.Length);
        Assert.Equal("Complete level 1", Kit.Text(rows[0], "descr"));
        Assert.Equal("0/3", Kit.Text(rows[1], "progress"));
        Assert.False(Kit.Shown(rows[0], "reward/get"));
        Assert.Equal(I2.Loc.ScriptLocalization.Get("tut_ShowTasks"), UIMsgPanel.inst._msgText.text);
        // The tut_ShowTasks message is up over the task panel and is dismissed before the panel is
        // closed.
        Kit.Click(UIMsgPanel.inst, "ok");
        Kit.Click(tp, "close");

        // One recorded spin and a completed level 0 move the second row to 1/3 and make the first
        // claimable; after the map reloads, the task panel is visible again on its own with
        // isNotify set.
        GameStatistic.SendVar(StatID.SpinRoulette, 1);
        GameSave.inst.CompleteLevel(0, 100, 10, 1, 0);
        SceneManager.LoadScene("Map");
        Engine.Run(1);
        // Assigns the current instance and checks it through UnityEngine.Object's bool conversion,
        // which is false for a missing or destroyed object.
        Assert.True(tp = UIGameTaskPanel.inst);
        Assert.True(tp.visible);
        Assert.True(GameTaskManager.inst.isNotify);
        rows = tp.Container.GetComponentsInChildren<UIGameTaskItem>();
        Assert.Equal("1/3", Kit.Text(rows[1], "progress"));
        // Claiming the first reward hides the panel, leaves the roulettet_lock value false, clears
        // isNotify and shortens the task list from 9 to 8.
        Kit.Click(rows[0], "reward/get");
        Engine.Run(1);
        Assert.False(tp.visible);
        Assert.False(GameSave.GetData("roulettet_lock", true));
        Assert.False(GameTaskManager.inst.isNotify);
        Assert.Equal(8, GameTaskManager.inst.GetTaskList(GameSave.inst.currentLevel).Count);
    }

    [Fact]
    public void TheSpinThatCompletesATaskShowsTheWarn()
    {
        Kit.OpenMap();
        var warn = MapUI.current.transform.Find("tasks/warn").gameObject;
        // Two spins recorded directly leave the warn mark off; the third, made by the free spin,
        // turns it on.
        GameStatistic.SendVar(StatID.SpinRoulette, 2);
        Assert.False(warn.activeSelf);
        Kit.Click(Kit.Open<UIRoulettePanel>("roulette"), "free_spin");
        Engine.Run(11);
        Assert.True(warn.activeSelf);
    }
}

public class SettingsTests
{
    [Fact]
    public void TogglesPersist()
    {
        Kit.OpenMap();
        var sp = Kit.Open<UISettingsPanel>("settings");
        // Defaults for a new player: music and sound effects on, fullscreen off.
        Assert.True(sp.musicToggle.isOn && sp.sfxToggle.isOn && !sp.fullscreenToggle.isOn);
        sp.musicToggle.isOn = false;
        sp.fullscreenToggle.isOn = true;
        Kit.Click(sp, "close");
        // Fullscreen is applied to the screen as soon as the panel closes.
        Assert.True(Screen.fullScreen);

        // Restart keeps the same save folder, so the reopened panel shows the toggles as they were
        // saved.
        Kit.OpenMap(true);
        sp = Kit.Open<UISettingsPanel>("settings");
        Assert.True(!sp.musicToggle.isOn && sp.sfxToggle.isOn && sp.fullscreenToggle.isOn);
    }

    [Fact]
    public void LevelFieldAndResetSave()
    {
        Kit.OpenMap();
        // The typed level is 1-based: "4" gives currentLevel 3, and the map marks child 3 of its
        // level list as current.
        Kit.Open<UISettingsPanel>("settings").Editor_OnEndEditCurrLevel("4");
        Engine.Run(3);
        Assert.Equal(3, GameSave.inst.currentLevel);
        Assert.True(Kit.Shown(MapUI.current.levels.GetChild(3), "current"));
        var sp = Kit.Open<UISettingsPanel>("settings");
        // Resetting the save puts level and coins back to 0, and the panel registered afterwards
        // is a different object from the one clicked.
        Kit.Click(sp, "reset_save");
        Engine.Run(3);
        Assert.Equal(0, GameSave.inst.currentLevel);
        Assert.Equal(0, GameSave.inst.numPrem);
        Assert.NotEqual(sp, PanelManager.GetPanel("UISettingsPanel"));
    }

    [Fact]
    public void LanguageChange()
    {
        Kit.OpenMap();
        var sp = Kit.Open<UISettingsPanel>("settings");
        Assert.Equal("Settings", Kit.Text(sp, "title"));
        // The language button flips between the first two languages and back, as the title text
        // shows.
        Kit.Click(sp, "language");
        Assert.Equal("Настройки", Kit.Text(sp, "title"));
        Kit.Click(sp, "language");
        Assert.Equal("Settings", Kit.Text(sp, "title"));
    }

    [Fact]
    public void LoginAndLogout()
    {
        Kit.OpenMap();
        var sp = Kit.Open<UISettingsPanel>("settings");
        Assert.False(Kit.Shown(sp, "social/logout"));
        Kit.Click(sp, "social/login");
        // Logging in shows System.Environment.UserName and hides the login button; logging out
        // empties the name and shows it again.
        Assert.Equal(System.Environment.UserName, Kit.Text(sp, "userName"));
        Assert.False(Kit.Shown(sp, "social/login"));
        Kit.Click(sp, "social/logout");
        Assert.Equal("", Kit.Text(sp, "userName"));
        Assert.True(Kit.Shown(sp, "social/login"));

        // signed in here, out in the social panel while the settings are hidden
        Kit.Click(sp, "social/login");
        // A logout made in the social panel must reach the settings panel even though it was
        // hidden at the time.
        Kit.Click(sp, "close");
        var so = Kit.Open<UISocialPanel>("social");
        Kit.Click(so, "social/logout");
        Kit.Click(so, "close");
        sp = Kit.Open<UISettingsPanel>("settings");
        Assert.Equal("", Kit.Text(sp, "userName"));
        Assert.True(Kit.Shown(sp, "social/login"));
    }
}

public class FeedbackTests
{
    [Fact]
    public void NotificationPanelHidesToTheMapMainPanel()
    {
        Kit.OpenMap();
        var main = UIMapMainPanel.inst;
        // After HideAll, showing and hiding the notification confirm panel must bring back either
        // the portrait or the landscape view of the main map panel.
        main.HideAll();
        var panel = PanelManager.GetPanel("UIMsgIOSConfirmNotifPanel");
        panel.Show();
        panel.Hide();
        Engine.Run(0.5f);
        Assert.True(main.Portrait.activeSelf || main.LandscapeGO.activeSelf);
    }

    [Fact]
    public void FeedbackSentAndFailingOffline()
    {
        Kit.OpenMap();
        // The feedback panel is opened through a button on the settings panel, passed as the from
        // argument.
        var fp = Kit.Open<UIFeedbackPanel>("feedback", Kit.Open<UISettingsPanel>("settings"));
        Kit.Click(fp, "starBtn2");
        fp.input.text = "Nice";
        Kit.Click(fp, "send");
        Engine.Run(1);
        var outbox = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "outbox"));
        // Sending writes exactly one file in the outbox under persistentDataPath, holding a
        // three-star line for starBtn2 and then the message text.
        Assert.Equal("[***]\nNice", File.ReadAllText(Assert.Single(outbox)));
        Assert.Equal("Your message has been sent", UIMsgPanel.inst._msgText.text);
        Kit.Click(UIMsgPanel.inst, "ok");

        // Offline, the wait panel is still up at 14 seconds and gone by 16, the "No internet
        // connection" message shows after close, and no second outbox file is written.
        SweetHouseServer.inst.offline = true;
        fp = Kit.Open<UIFeedbackPanel>("feedback", Kit.Open<UISettingsPanel>("settings"));
        Kit.Click(fp, "send");
        Engine.Run(14);
        Assert.True(UIWaitPanel.inst.visible);
        Engine.Run(2);
        Assert.False(UIWaitPanel.inst.visible);
        Kit.Click(fp, "close");
        Engine.Run(1);
        Assert.True(UIMsgPanel.inst.visible);
        Assert.Equal("No internet connection", UIMsgPanel.inst._msgText.text);
        Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "outbox")));
    }
}
