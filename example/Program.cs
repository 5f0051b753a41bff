using System;
using System.IO;
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Index = Match3.Index;

/// <summary>
/// `dotnet run --project example -- LEVEL` plays that level; with no level the game starts at its
/// preloader and goes to the map. In a level each input line is a swap "c1 r1 c2 r2" (0-based
/// columns and rows) or a booster dropped on a cell ("Boer c r"; Del, Broom, Bailer, Mix); an empty
/// line, or the end of input, makes the first possible move. On every screen the lines of
/// Host.Command act on the controls; the run ends at the end of input or when the exit is confirmed.
/// </summary>
public static class Program
{
    const float kDt = 1f / 30f;

    public static int Main(string[] args)
    {
        bool terminal = !Console.IsInputRedirected;
        Func<string> read = () =>
        {
            if (terminal) Console.Write("> ");
            return Console.In.ReadLine();
        };
        return Play(args.Length > 0 ? int.Parse(args[0]) : 0, read, Console.Out) ? 0 : 1;
    }

    /// <summary>
    /// Runs the game from the level's start (1-based; 0: from the preloader) while read gives lines
    /// (null: no more). False when no result panel came.
    /// </summary>
    public static bool Play(int level, Func<string> read, TextWriter o)
    {
        if (level > 0 ? StartLevel(level) == null : !Host.StartFromPreloader(o))
        {
            o.WriteLine("the level did not start{0}", level > 0 ? " (past the free levels the full version is needed, or no lives are left)" : "");
            return false;
        }
        bool played = false, more = true;
        while (more && !Application.isQuitRequested)
            more = Host.InScene("Game") ? PlayLevel(read, o, ref played) : Host.InScene("Map") && Host.OnMap(read, o, played);
        if (!played) o.WriteLine("no result");
        return played;
    }

    /// <summary>
    /// The player's lines in a level, until the Game scene is left or loaded again (true) or the
    /// input ends (false). Out of steps, an empty line or the end of input declines to buy.
    /// </summary>
    static bool PlayLevel(Func<string> read, TextWriter o, ref bool played)
    {
        var logic = Loaded();
        var summary = GameUI.current.SummaryPanel;
        var outSteps = PanelManager.GetPanel("OutStepsPanel");
        var f = logic.gf.field;
        o.WriteLine("level {0}, {1} steps", LevelManager.inst.selectLevel + 1, Level.current.stepsReq.leftVal);
        Print(logic.gf, o);
        bool result = false;
        // a destroyed logic: the scene was loaded again
        while (logic && Host.InScene("Game"))
        {
            Engine.RunUntil(() => Ready(logic) || PanelManager.front, 120, kDt);
            var front = PanelManager.front;
            if (!result && (front == summary.winPanel || front == summary.losePanel))
            {
                result = played = true;
                PrintResult((UILevelResultWin)front, o);
            }
            var line = read();
            if (line != null && Host.Command(line, o)) continue;
            if (front == outSteps && string.IsNullOrEmpty(line))
            {
                o.WriteLine("out of steps: not buying");
                Engine.Run(1, kDt);
                ((UIOutStepsPanel)outSteps).OnClickClose();
                continue;
            }
            if (line == null && (front || !Ready(logic))) return false;
            var words = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var booster = ItemManager.ItemType.Steps;
            bool isBooster = words.Length == 3 && char.IsLetter(words[0][0]) && Enum.TryParse(words[0], true, out booster);
            Index[] cells = null;
            if (isBooster ? !Cells(f, words.Skip(1), out cells) : words.Length > 0 && (words.Length != 4 || !Cells(f, words, out cells)))
            {
                o.WriteLine("not a swap: {0}", line);
                continue;
            }
            // the screen takes no move while a panel is in front or the field is busy
            if (front || !Ready(logic))
            {
                o.WriteLine("{0}: refused", line.Length > 0 ? line : "move");
                continue;
            }
            if (isBooster)
            {
                bool used = Host.DropBooster(booster, cells[0]);
                o.WriteLine("{0} {1} {2}{3}", booster, words[1], words[2], used ? "" : ": none left or refused");
                Engine.RunUntil(() => Ready(logic) || logic.isEnd, 60, kDt);
                Print(logic.gf, o);
                continue;
            }
            var swap = cells ?? FirstMove(logic);
            bool done = Move(logic, swap);
            o.WriteLine("swap {0} {1} {2} {3}{4}", swap[0].i, swap[0].j, swap[1].i, swap[1].j, done ? "" : ": refused");
            if (!done) continue;
            Print(logic.gf, o);
            o.WriteLine("steps left {0}, score {1}", Level.current.stepsReq.leftVal, GameStatistic.inst.GetStatValue("t_score"));
        }
        return true;
    }

    // The words as cells (column row) on the field.
    static bool Cells(Field f, System.Collections.Generic.IEnumerable<string> words, out Index[] cells)
    {
        var n = words.Select(w => int.TryParse(w, out int v) ? v : -1).ToArray();
        cells = Enumerable.Range(0, n.Length / 2).Select(k => new Index(n[2 * k], n[2 * k + 1])).ToArray();
        return cells.All(c => f.IndexToItr(c) >= 0);
    }

    static void PrintResult(UILevelResultWin panel, TextWriter o)
    {
        Engine.Run(3, kDt);
        var tr = panel.transform;
        var stars = tr.Find("Stars");
        o.WriteLine("result: {0} ({1}, {2})", stars ? "win" : "lose", Value(tr, "Title"), Value(tr, "Level"));
        o.WriteLine("score {0}, stars {1}, reward {2}", Value(tr, "ScoreBox/Score") ?? GameStatistic.inst.GetStatValue("t_score").ToString(),
            stars ? stars.Cast<Transform>().Count(s => s.gameObject.activeSelf) : 0, Value(tr, "RewardBox/Reward") ?? "0");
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
