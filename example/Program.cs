using System;
using System.IO;
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Index = Match3.Index;

/// <summary>
/// `dotnet run --project example -- LEVEL` plays that level. Each input line is a swap
/// "c1 r1 c2 r2" (0-based columns and rows) or a booster dropped on a cell ("Boer c r"; Del, Broom,
/// Bailer, Mix); an empty line, or the end of input, makes the first possible move.
/// </summary>
public static class Program
{
    const float kDt = 1f / 30f;

    public static int Main(string[] args)
    {
        bool terminal = !Console.IsInputRedirected;
        Func<string> read = () =>
        {
            if (terminal) Console.Write("swap (c1 r1 c2 r2, empty: first possible)> ");
            return Console.In.ReadLine();
        };
        return Play(args.Length > 0 ? int.Parse(args[0]) : 0, read, Console.Out) ? 0 : 1;
    }

    /// <summary>
    /// Plays the level (1-based; 0: from the preloader through the map) from its start; read gives
    /// input lines (null: no more). Declines to buy steps. False when no result panel came.
    /// </summary>
    public static bool Play(int level, Func<string> read, TextWriter o)
    {
        var logic = level > 0 ? StartLevel(level) : Host.StartFromPreloader(o, read) ? Loaded() : null;
        if (logic == null)
        {
            o.WriteLine("the level did not start{0}", level > 0 ? " (past the free levels the full version is needed, or no lives are left)" : "");
            return false;
        }
        level = LevelManager.inst.selectLevel + 1;
        var summary = GameUI.current.SummaryPanel;
        var outSteps = (UIOutStepsPanel)PanelManager.GetPanel("OutStepsPanel");
        o.WriteLine("level {0}, {1} steps", level, Level.current.stepsReq.leftVal);
        Print(logic.gf, o);
        string line = "";
        while (Engine.RunUntil(() => Ready(logic) || outSteps.visible || summary.winPanel.visible || summary.losePanel.visible, 120, kDt))
        {
            if (outSteps.visible)
            {
                o.WriteLine("out of steps: not buying");
                Engine.Run(1, kDt);
                outSteps.OnClickClose();
                continue;
            }
            if (!Ready(logic)) break;
            if (line != null) line = read();
            var words = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && Enum.TryParse(words[0], true, out ItemManager.ItemType booster))
            {
                bool used = Host.DropBooster(booster, new Index(int.Parse(words[1]), int.Parse(words[2])));
                o.WriteLine("{0} {1} {2}{3}", booster, words[1], words[2], used ? "" : ": none left or refused");
                Engine.RunUntil(() => Ready(logic) || logic.isEnd, 60, kDt);
                Print(logic.gf, o);
                continue;
            }
            var cells = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out int v) ? v : -1).ToArray();
            if (cells.Length > 0 && (cells.Length != 4 || cells.Min() < 0))
            {
                o.WriteLine("not a swap: {0}", line);
                continue;
            }
            var swap = cells.Length == 4 ? new[] { new Index(cells[0], cells[1]), new Index(cells[2], cells[3]) } : FirstMove(logic);
            bool done = Move(logic, swap);
            o.WriteLine("swap {0} {1} {2} {3}{4}", swap[0].i, swap[0].j, swap[1].i, swap[1].j, done ? "" : ": refused");
            if (!done) continue;
            Print(logic.gf, o);
            o.WriteLine("steps left {0}, score {1}", Level.current.stepsReq.leftVal, GameStatistic.inst.GetStatValue("t_score"));
        }
        var panel = summary.winPanel.visible ? summary.winPanel : summary.losePanel.visible ? summary.losePanel : null;
        if (panel == null)
        {
            o.WriteLine("no result");
            return false;
        }
        Engine.Run(3, kDt);
        var tr = panel.transform;
        var stars = tr.Find("Stars");
        o.WriteLine("result: {0} ({1}, {2})", panel == summary.winPanel ? "win" : "lose", Value(tr, "Title"), Value(tr, "Level"));
        o.WriteLine("score {0}, stars {1}, reward {2}", Value(tr, "ScoreBox/Score") ?? GameStatistic.inst.GetStatValue("t_score").ToString(),
            stars ? stars.Cast<Transform>().Count(s => s.gameObject.activeSelf) : 0, Value(tr, "RewardBox/Reward") ?? "0");
        return true;
    }

    /// <summary>
    /// Loads the level (1-based) from its start, as selected on the map.
    /// </summary>
    public static Match3Logic StartLevel(int level)
    {
        Host.Setup();
        LevelManager.inst.LoadFromCash();
        if (!UnlockMobile.TryPlayLevel(level - 1) || !GameSave.inst.canPlay) return null;
        LevelManager.inst.selectLevel = level - 1;
        SceneManager.LoadScene("Game");
        return Loaded();
    }

    static Match3Logic Loaded()
    {
        Engine.Step(kDt);
        return UnityEngine.Object.FindObjectOfType<Match3Logic>();
    }

    /// <summary>
    /// The field awaits the player's swap.
    /// </summary>
    public static bool Ready(Match3Logic logic)
    {
        return !logic.haveActions && !logic.isEnd && Level.current.stepsReq.leftVal > 0;
    }

    public static Index[] FirstMove(Match3Logic logic)
    {
        var combo = logic.gf.analize.combos[0];
        return new[] { logic.gf.field.ItrToIndex(combo.checkItr), logic.gf.field.ItrToIndex(combo.pairItr) };
    }

    /// <summary>
    /// The player's swap (by default the first possible one), played out until the next swap or
    /// the end; false when refused.
    /// </summary>
    public static bool Move(Match3Logic logic, Index[] swap = null)
    {
        swap = swap ?? FirstMove(logic);
        if (!logic.Swap(swap[0], swap[1])) return false;
        Engine.RunUntil(() => Ready(logic) || logic.isEnd || PanelManager.GetPanel("OutStepsPanel").visible, 60, kDt);
        return true;
    }

    static string Value(Transform panel, string path)
    {
        var text = panel.Find(path);
        return text && text.gameObject.activeInHierarchy ? text.GetComponent<Text>().text : null;
    }

    /// <summary>
    /// One line a row: '#' a hole, '.' empty, F/X/L/Z a freeze/box/lock/snake cell, H/V/B/S a
    /// row/column/bomb/super bonus, else the jewel type as in the levels file ("0123456789ab").
    /// </summary>
    public static void Print(GameField gf, TextWriter o)
    {
        var f = gf.field;
        for (int j = 0; j < f.rows; j++)
        {
            var row = new char[f.cols];
            for (int i = 0; i < f.cols; i++)
            {
                int itr = j * f.cols + i, flag = Array.FindIndex(new[] { CellFlag.Freeze, CellFlag.Box, CellFlag.Lock, CellFlag.Snake }, c => f.IsState(itr, c));
                var jewel = gf.GetJewel(itr);
                row[i] = f.IsHole(itr) ? '#' : flag >= 0 ? "FXLZ"[flag] : !jewel ? '.' : jewel.isBonus ? " HVBS"[(int)jewel.bonusType] : "0123456789ab"[jewel.type];
            }
            o.WriteLine(new string(row));
        }
    }
}
