/*
 * Tests that drive the program only through text lines, the way a player would, and check the
 * transcript written to output. Program.Play asks for one line at a time and writes an echo of
 * each line with the player's coins, lives and the panel in front. Run starts each test with a new
 * save folder and gives its lines one by one; null after the last line ends the input. Lines
 * replaces each "win" with empty lines until a "result:" appears in the transcript. Because it
 * reads the same writer that Play writes to, it sees each result as soon as Play has printed it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The example's input lines, as a player uses the screens through them.
/// </summary>
public class InputTests : IDisposable
{
    /// <summary>
    /// Lines reads this writer while Play is still writing to it, so both must use the same
    /// instance. xUnit gives each test a new one.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public void Dispose()
    {
        MapUI.ResetStatic();
    }

    // Plays from the level (0: the preloader) with a new save; "win" stands for empty lines until a result.
    string Run(int level, params string[] lines)
    {
        // The "N" format writes the Guid without hyphens, giving a new folder name for every run.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "input-tests", Guid.NewGuid().ToString("N"));
        // The lines are pulled lazily, so each "win" expansion looks at the output written so far.
        var next = Lines(lines).GetEnumerator();
        Program.Play(level, () => next.MoveNext() ? next.Current : null, output);
        return output.ToString();
    }

    IEnumerable<string> Lines(string[] lines)
    {
        foreach (var line in lines)
        {
            // Only a result written after this point counts. An earlier win's "result:" already in
            // the output does not stop the next expansion.
            int from = output.GetStringBuilder().Length;
            // At most 100 empty lines are given, and the output is checked before each one. For
            // example, if the level ends after 12 empty moves, exactly 12 are yielded.
            for (int i = 0; line == "win" && i < 100 && output.ToString().IndexOf("result:", from) < 0; i++) yield return "";
            // The word "win" itself is never sent to the program.
            if (line != "win") yield return line;
        }
    }

    [Fact]
    public void PauseTogglesResumeAndExitToTheMapWhileMovesWaitAndWrongLinesAreRefused()
    {
        var text = Run(1, "click PauseBtn", "toggle Sfx", "", "click ResumeBtn", "3 4 3", "Boer a 3", "Steps 3 3", "99 0 99 1",
            "click PauseBtn", "click ExitBtn", "click ok", "click roulette");

        // the title's term translated by UILocalize
        Assert.Contains("toggle Sfx: coins 0, lives 5, PausePanel [Pause] Music on Sfx off", text);
        Assert.True(GameSave.inst.sfxMute);
        Assert.Contains("move: refused", text);
        // Lines that do not parse as a swap are echoed back and ignored. "Steps 3 3" parses but
        // does not become a move.
        foreach (var line in new[] { "3 4 3", "Boer a 3", "99 0 99 1" }) Assert.Contains("not a swap: " + line + "\n", text);
        Assert.Contains("Steps 3 3: none left or refused", text);
        Assert.Contains("click ExitBtn: coins 0, lives 5, ExitConfirmPanel", text);
        // on the map, nothing in front; the roulette is under its lock
        Assert.Contains("click ok: coins 0, lives 5 (Full)\n", text);
        Assert.Contains("click roulette (no such button in reach)", text);
    }

    [Fact]
    public void AWinLeadsThroughNextToTheNextLevelsStartPanelWithItsGoalsAndABonusTakenIn()
    {
        var text = Run(0, "rotate", "click level 1", "toggle Bomb", "click play", "win", "click NextBtn", "toggle Steps");

        // "rotate" reports the screen size and which main panel layout is in use.
        Assert.Contains("rotate (1280x720, main panel MobileLandscape)", text);
        Assert.Contains("click level 1: coins 0, lives 5 (Full), StartLevelPanel [Level 1] [30] [goal t_score", text);
        // the bomb is locked on level 1: its toggle takes no tap
        Assert.Matches("toggle Bomb \\(no such toggle in reach\\): .* Bomb on\n", text);
        // The win on level 1 gave 30 coins before Next opened level 2's start panel.
        Assert.Contains("click NextBtn: coins 30, lives 5 (Full), StartLevelPanel [Level 2]", text);
        // Turning the Steps bonus on spends all 30 coins and adds one Steps item, the count
        // checked at the end.
        Assert.Contains("toggle Steps: coins 0, lives 5 (Full), StartLevelPanel [Level 2]", text);
        Assert.Contains("Steps off", text.Split('\n').Last(l => l.StartsWith("toggle Steps")));
        // the end of input after a level ends the run on the map
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.Equal(1, ItemManager.inst.GetCount(ItemManager.ItemType.Steps));
    }

    [Fact]
    public void TheMapsDefaultPlayWaitsForTheNewLevelsUnlock()
    {
        var text = Run(1, "win", "click CloseBtn", "click ok", "click close", "play");

        Assert.DoesNotContain("the level did not start", text);
        // The map's "play" waits until level 2 is unlocked and then opens its start panel, so no
        // "did not start" line is written.
        Assert.Contains("start panel: StartLevelPanel [Level 2]", text);
        Assert.Contains("level 2, 20 steps", text);
    }

    [Fact]
    public void TheGameScreensBindingsShowTheScoreCoinsAndCountUpOnTheWinPanel()
    {
        Run(1, "win");

        var ui = GameUI.current.transform;
        string score = GameStatistic.inst.GetStatValue("t_score").ToString();
        Assert.Equal(score, ui.Find("ScoreBar/Score").GetComponent<Text>().text);
        // After the score changed, the score label's animator is in its "trigger" state.
        Assert.Equal("trigger", ui.Find("ScoreBar/Score").GetComponent<Animator>().currentState);
        // the coins bar, as it shows over the out-of-steps panel
        UIPlayerPanel.current.Show();
        Engine.Step(0.1f);
        // The coins bar shows the 30 coins of the first win, and the win panel's total ends at the
        // full score.
        Assert.Equal("30", ui.Find("PlayerPanel/Money/MoneyText").GetComponent<Text>().text);
        Assert.Equal(score, ui.Find("SummaryPanel/WinPanel/Total").GetComponent<Text>().text);
    }

    [Fact]
    public void ALifeLostOnReplayCountsDownOnTheMapAndAVideoGivesItBack()
    {
        var text = Run(1, "", "click PauseBtn", "click ReplayBtn", "click OkBtn", "click PauseBtn", "click ExitBtn", "click ok",
            "click lifePlusBtn", "click video", "wait 31");

        // The confirmed replay takes a life, and the level starts again straight after.
        Assert.Contains("click OkBtn: coins 0, lives 4\nlevel 1", text);
        // On the map, the missing life shows a countdown in minutes and seconds, starting with 29.
        Assert.Matches("map: 11 levels, current level 1: coins 0, lives 4 \\(29:[0-5][0-9]\\)", text);
        // After the video and the wait, lives are full again.
        Assert.Contains("wait 31: coins 0, lives 5 (Full)", text);
    }

    [Fact]
    public void FormsAreTypedAndSentAndOfflineTheyWaitForNoInternet()
    {
        // as the program runs: a handler's exception is logged and the game goes on
        Engine.throwExceptions = false;
        var text = Run(0, "click settings", "type level abc", "click feedback", "type input Hello there", "click send", "click ok",
            "click settings", "click feedback", "offline", "click send", "wait 16");

        Assert.IsType<FormatException>(Engine.exceptions.Single());
        Assert.Contains("type level abc: coins 0, lives 5 (Full), UISettingsPanel", text);
        // Sending while online writes one file to the outbox folder under the save path.
        var mail = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "outbox")).Single();
        Assert.Equal("[]\nHello there", File.ReadAllText(mail));
        Assert.Contains("click send: coins 0, lives 5 (Full), UIMsgPanel [Message] [Your message has been sent]", text);
        // With the connection off, the send waits and then reports no internet.
        Assert.Contains("wait 16: coins 0, lives 5 (Full), UIMsgPanel [Message] [No internet connection]", text);
    }
}
