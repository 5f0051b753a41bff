/*
 * Tests that play levels in the Game scene and check what a win, a loss, bought steps and the
 * pause menu leave in the save, the panels and the level's events. Each test points the save at a
 * new temporary folder before anything else runs. Levels are started through Program.Play or
 * Program.StartLevel, which take the level number from 1, so level 1's results are stored at index
 * 0. Buttons are pressed by their path under GameUI.current. After a replay or exit, Reloaded
 * waits for a new Level object before the test goes on.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level played through the example's Game scene: win, loss, bought steps, pause.
/// </summary>
public class GameFlowTests : IDisposable
{
    // Forgets what the result asked of the map.
    public void Dispose()
    {
        // xUnit disposes each test's instance after the test, so every test ends with MapUI's
        // static requests cleared.
        MapUI.ResetStatic();
    }

    /// <summary>
    /// A new Guid folder means no save from an earlier test is found, so every counter starts from
    /// a new player's values.
    /// </summary>
    static void NewSave()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-flow-" + Guid.NewGuid());
    }

    static Match3Logic Start(int level)
    {
        // The save path has to be set before the level starts, because starting it already reads
        // and writes the save.
        NewSave();
        return Program.StartLevel(level);
    }

    static void Click(string path)
    {
        // Find takes a slash-separated path relative to the game screen, and Click reports whether
        // the button took the press, so a hidden or locked button fails the test here.
        Assert.True(GameUI.current.transform.Find(path).GetComponent<Button>().Click());
    }

    // Waits for the next level start after a replay or exit.
    static Match3Logic Reloaded()
    {
        // The Level from before the replay is kept so that the wait below passes only once a
        // different Level exists in the Game scene, not at once on the old one.
        var old = Level.current;
        Assert.True(Engine.RunUntil(() => GameController.currentSceneName == "Game" && Level.current != old, 10));
        // A short step lets the new scene's objects start before its Match3Logic is looked up.
        Engine.Step(0.05f);
        return UnityEngine.Object.FindObjectOfType<Match3Logic>();
    }

    // The level's first input line cuts its steps to 5, too few for its goal.
    static string FiveSteps()
    {
        // The change is made to the running level itself. Used as an input source, the method
        // gives null as its line.
        Level.current.stepsReq.needVal = 5;
        return null;
    }

    [Fact]
    public void FirstPossibleMovesWinLevelOneSavingStarsAndOpeningTheNext()
    {
        NewSave();
        var output = new StringWriter();

        // Given null for every line, Play still reaches a result on level 1 and returns true.
        Assert.True(Program.Play(1, () => null, output));

        var win = GameUI.current.SummaryPanel.winPanel;
        Assert.True(win.visible);
        Assert.Contains("result: win", output.ToString());
        // The number of stars shown is the count of Stars children that are active.
        int stars = win.transform.Find("Stars").Cast<Transform>().Count(s => s.gameObject.activeSelf);
        var result = GameSave.inst.GetResultLevelData(0);
        Assert.True(stars > 0);
        // One completion and the same star count as the panel are stored at index 0, which is
        // level 1.
        Assert.Equal((1, stars), (result.cc, result.st));
        // The current level moves on to index 1, the win costs no life (still 5), and the coins
        // equal the reward for a first win.
        Assert.Equal(1, GameSave.inst.currentLevel);
        Assert.Equal(5, GameSave.inst.numLife);
        Assert.Equal(LevelManager.inst.levels[0].GetFirstRewardCount(0), GameSave.inst.numPrem);
        // shown again, it lights the same stars
        string Lit() => string.Concat(win.transform.Find("Stars").Cast<Transform>().Select(s => s.gameObject.activeSelf ? '*' : '.'));
        // Lit gives one character per star slot ('*' lit, '.' dark), so the order of the stars is
        // compared as well as their number.
        string lit = Lit();
        win.Hide();
        win.Show();
        // Three seconds let the panel's show animation finish before the stars are read again.
        Engine.Run(3f);
        Assert.Equal(lit, Lit());
        // a goal item given no goal still sets itself up
        var goal = UnityEngine.Object.Instantiate(GameUI.current.GetComponentInChildren<UIRequirementBar>().ReqItemPrefab);
        goal.Init(null, false);
        Assert.False(goal.tick.activeSelf);
        Click("SummaryPanel/WinPanel/NextBtn");
        // Next asks the map to select index 1, which is level 2, before the Map scene loads.
        Assert.Equal(1, MapUI.startSelectLevel);
        Assert.True(Engine.RunUntil(() => GameController.currentSceneName == "Map", 10));
    }

    [Fact]
    public void DecliningStepsWhenOutLosesTheLevel()
    {
        NewSave();
        var output = new StringWriter();

        Assert.True(Program.Play(2, FiveSteps, output));

        Assert.Contains("out of steps", output.ToString());
        Assert.True(GameUI.current.SummaryPanel.losePanel.visible);
        // Declining the offer closes the out-of-steps panel and leaves only the lose panel open.
        Assert.False(PanelManager.GetPanel("OutStepsPanel").visible);
        // One try is counted for level 2 (index 1) and no completion, and the loss costs one life,
        // from 5 to 4.
        Assert.Equal((1, 0), (GameSave.inst.GetLevelTryCount(1), GameSave.inst.GetResultLevelData(1).cc));
        Assert.Equal(4, GameSave.inst.numLife);
    }

    [Fact]
    public void EveryThirdLossOffersStartBonusesForTheReplay()
    {
        NewSave();
        // Host.Setup comes first so that the save exists for the two failed tries recorded next.
        // The loss played below is the third.
        Host.Setup();
        GameSave.inst.FailLevel(1, 0);
        GameSave.inst.FailLevel(1, 0);
        // The coins are added so that the start bonuses offered on the replay can be paid for.
        GameSave.inst.AddPrem(100);
        Engine.Step(0.1f);
        Assert.True(Program.Play(2, FiveSteps, new StringWriter()));

        Click("SummaryPanel/LosePanel/ReplayBtn");
        var tip = (UIBonusTipPanel)PanelManager.GetPanel("TipBonusPanel");
        Assert.True(tip.visible);
        tip.bonuses.Find("Steps").GetComponent<UIBonusTip>().toggle.isOn = false;
        Click("TipBonusPanel/PlayBtn");
        Reloaded();
        Engine.Run(0.5f);
        // With the Steps toggle turned off, the replayed level has five steps more than level 2's
        // data, the steps value plus 5.
        Assert.Equal(LevelManager.inst.levels[1].steps + 5, (int)Level.current.stepsReq.needVal);
    }

    [Fact]
    public void BuyingStepsResumesTheGame()
    {
        var logic = Start(2);
        // The step count is cut after the level has started, so the loop below runs out of steps
        // after a few moves.
        FiveSteps();
        var outSteps = PanelManager.GetPanel("OutStepsPanel");
        var events = new List<string>();
        // The handlers are added before any move so that the end of the game is recorded when it
        // fires.
        logic.EndGameEvent += () => events.Add("end");
        logic.ResumeGameEvent += () => events.Add("resume");
        while (!outSteps.visible) Assert.True(Program.Move(logic));
        Assert.Equal(new[] { "end" }, events);
        Assert.Equal("+" + Params.inst.stepsAddOfBuy, ((UIOutStepsPanel)outSteps).textCount.text);
        Click("OutStepsPanel/BuyBtn");
        // With no coins, the first press opens the no-coins message and keeps the out-of-steps
        // panel open.
        Assert.True(PanelManager.GetPanel("MsgNoCoins").visible && outSteps.visible);
        // Exactly the price is added, so the coin count checked after buying is 0.
        GameSave.inst.AddPrem(Params.inst.priceSteps);

        Click("OutStepsPanel/BuyBtn");

        Assert.False(outSteps.visible);
        Assert.Equal(new[] { "end", "resume" }, events);
        Assert.Equal((0, 1), (GameSave.inst.numPrem, Level.current.buyStepsCount));
        // The bought steps become the number of steps left, and the next move takes one of them.
        Assert.Equal(Params.inst.stepsAddOfBuy, Level.current.stepsReq.leftVal);
        Assert.True(Program.Move(logic));
        Assert.Equal(Params.inst.stepsAddOfBuy - 1, Level.current.stepsReq.leftVal);
    }

    [Fact]
    public void PauseReplayAndExitCountAFailedTryOnlyAfterAMove()
    {
        var logic = Start(1);
        Click("PauseBtn");
        // Pausing stops game time by setting the time scale to 0.
        Assert.Equal(0, Time.timeScale);
        Click("PausePanel/ReplayBtn");
        logic = Reloaded();
        // A replay before any move costs neither a try nor a life.
        Assert.Equal((0, 5), (GameSave.inst.GetLevelTryCount(0), GameSave.inst.numLife));

        Assert.True(Program.Move(logic));
        Click("PauseBtn");
        Click("PausePanel/ReplayBtn");
        // After a move, a replay first asks to confirm the lost life.
        Assert.True(GameUI.current.LosLifePanel.visible);
        Click("LoseLifePanel/OkBtn");
        logic = Reloaded();
        // The confirmed replay counts one try and takes one life (5 to 4), and the new level
        // starts its step statistic at 0.
        Assert.Equal((1, 4), (GameSave.inst.GetLevelTryCount(0), GameSave.inst.numLife));
        Assert.Equal(0, GameStatistic.inst.GetStatValue("t_steps"));

        Assert.True(Program.Move(logic));
        Click("PauseBtn");
        Click("PausePanel/ExitBtn");
        ((UIConfirmPanel)PanelManager.GetPanel("ExitConfirmPanel")).OnOkClick();
        Assert.True(Engine.RunUntil(() => GameController.currentSceneName == "Map", 10));
        // Leaving the level after a move also counts a failed try and takes a life, which gives 2
        // tries and 3 lives.
        Assert.Equal((2, 3), (GameSave.inst.GetLevelTryCount(0), GameSave.inst.numLife));
    }

    [Fact]
    public void PauseTogglesSettingsResumesAndWithOneLifeReplayGoesToTheMap()
    {
        var logic = Start(1);
        var pause = GameUI.current.PausePanel;
        Click("PauseBtn");
        pause.musicToggle.isOn = false;
        pause.sfxToggle.isOn = false;
        // The pause panel's toggles write straight into the save's mute flags.
        Assert.True(GameSave.inst.musicMute && GameSave.inst.sfxMute);
        Click("PausePanel/ResumeBtn");
        Assert.Equal((1f, false), (Time.timeScale, pause.visible));
        Click("PauseBtn");
        // Opened again, the panel shows the muted state it saved.
        Assert.False(pause.musicToggle.isOn);

        // The save's life count is set directly to 1, so the next lost life leaves none.
        Exp.PlayerData.SetFloat("life", 1);
        Input.PressKey(KeyCode.Escape);
        Engine.Step(0.1f);
        // Escape closes the open pause panel and restores time just as Resume does.
        Assert.Equal((1f, false), (Time.timeScale, pause.visible));
        Assert.True(Program.Move(logic));
        Click("PauseBtn");
        Click("PausePanel/ReplayBtn");
        Click("LoseLifePanel/OkBtn");
        // With no lives left after the replay, the level asks the map for the lives-out panel
        // instead of starting again, and lives end at 0.
        Assert.True(MapUI.isLifesOut);
        Assert.True(Engine.RunUntil(() => GameController.currentSceneName == "Map", 10));
        Assert.Equal(0, GameSave.inst.numLife);
    }
}
