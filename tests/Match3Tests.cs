/*
 * Tests of the match-3 rules on a field built in code, without a scene file. Play resets the
 * engine, makes a Spawner with plain jewel prefabs and a single level made from strings (one row
 * per string, one type per character), then builds the GameField object and lets it settle. The
 * level's events add to the matched, steps and mixes counters, which the tests check together with
 * the jewels found at cells. Cells are given as column i and row j, and the flat index is j * cols
 * + i. The last test reads the real levels file instead.
 */
using System.Collections.Generic;
using System.Linq;
using Match3;
using UnityEngine;
using Xunit;

/// <summary>
/// The match-3 rules on a field built in code: a GameField object (GameField, Match3Logic,
/// Level) playing a level made here, and a Spawner with blank jewel prefabs.
/// </summary>
public class Match3Tests
{
    // Type (i + 2j) % 5 on five colours: no match and no move anywhere.
    static readonly string[] NoMoves = { "01234", "23401", "40123", "12340", "34012" };

    /// <summary>
    /// xUnit makes a new instance for each test, so these counters start empty. Within one test
    /// they build up across Play calls unless cleared.
    /// </summary>
    Match3Logic m3;
    GameField gf;
    List<int> matched = new List<int>();
    int steps, mixes;

    void Play(string[] cells, string[] flags = null)
    {
        // Resetting the engine removes the objects of an earlier Play, so one test can build
        // several fields.
        Engine.Reset();
        Engine.throwExceptions = true;
        var spawner = new GameObject("Spawner", typeof(Assets), typeof(Spawner));
        var assets = spawner.GetComponent<Assets>();
        // One prefab for each jewel type from 0 to 11, in type order, then the super-bonus effect.
        for (int t = 0; t <= 11; t++) assets.items.Add(Engine.CreatePrefab("Jewel" + t, typeof(Jewel)));
        assets.items.Add(Engine.CreatePrefab("superBonusFx"));
        var data = new LevelManager.LevelData { colors = 5, steps = 50 };
        data.field.cells = cells.ToList();
        if (flags != null) data.field.flags = flags.ToList();
        // A score goal out of reach keeps the level from ending during a test.
        data.requirements.Add(new LevelManager.LevelData.RequirementData { stat = "t_score", need = 100000 });
        LevelManager.inst.levels = new List<LevelManager.LevelData> { data };
        LevelManager.inst.selectLevel = 0;
        var go = new GameObject("GameField", typeof(GameField), typeof(Match3Logic), typeof(Level));
        gf = go.GetComponent<GameField>();
        m3 = go.GetComponent<Match3Logic>();
        // The handlers are added before the first step, so matches and reshuffles made while the
        // field starts are counted too.
        m3.MatchJewelEvent += matched.Add;
        m3.OnStepEvent += () => steps++;
        m3.PreMixFieldEvent += () => mixes++;
        Engine.Step(0.02f);
        Settle();
    }

    void Settle()
    {
        // The field is settled once no action is running, within 10. The extra 0.3 lets the jewels
        // finish moving into place.
        Assert.True(Engine.RunUntil(() => !m3.haveActions, 10));
        Engine.Run(0.3f);
    }

    bool Swap(int i1, int j1, int i2, int j2)
    {
        // The result is whether the swap was accepted. The board is then settled either way.
        bool res = m3.Swap(new Index(i1, j1), new Index(i2, j2));
        Settle();
        return res;
    }

    /// <summary>
    /// For example, on a 5-column field, cell (2, 2) is index 2 * 5 + 2 = 12.
    /// </summary>
    int Itr(int i, int j) => j * gf.field.cols + i;

    Jewel At(int i, int j) => gf.GetJewel(Itr(i, j));

    List<Jewel> Jewels() => Enumerable.Range(0, gf.field.count).Select(gf.GetJewel).ToList();

    void AssertSettled()
    {
        // A settled field has a jewel of the field's type in every cell that is not a hole, no
        // match left, and each jewel at its cell's position.
        for (int itr = 0; itr < gf.field.count; itr++)
        {
            if (gf.field.IsHole(itr)) continue;
            Assert.Equal(gf.field.GetType(itr), gf.GetJewel(itr).type);
            Assert.False(gf.algorithm.IsMatch(itr));
            Assert.True(gf.IndexToWorldPoint(gf.field.ItrToIndex(itr)) == gf.GetJewel(itr).transform.localPosition);
        }
    }

    [Fact]
    public void SwapThatMatchesDestroysTheLineAndUsesAStep()
    {
        // Row 2 is 4 4 1 4 3. Swapping its 1 at (2, 2) with the 4 at (3, 2) makes three 4s at
        // cells 0 to 2 of that row.
        Play(new[] { "01234", "23401", "44143", "12340", "34012" });
        var moved = At(2, 2);

        Assert.True(Swap(2, 2, 3, 2));

        Assert.Equal(1, steps);
        Assert.Equal(new[] { Itr(0, 2), Itr(1, 2), Itr(2, 2) }, matched.Take(3).OrderBy(x => x));
        Assert.Same(moved, At(3, 2));
        AssertSettled();
    }

    [Fact]
    public void SwapWithoutMatchSwapsBack()
    {
        Play(new[] { "01234", "23401", "44143", "12340", "34012" });
        var before = Jewels();

        // An adjacent swap with no match is accepted and then swapped back. A swap with a cell two
        // away is refused. Neither costs a step or changes the board.
        Assert.True(Swap(0, 0, 1, 0));
        Assert.False(Swap(0, 0, 2, 0));

        Assert.Equal(0, steps);
        Assert.Empty(matched);
        Assert.Equal(before, Jewels());
        AssertSettled();
    }

    [Fact]
    public void LineBonusClearsItsRow()
    {
        // On this 6-column field, swapping (2, 2) with the 4 above it makes three 4s in row 2. The
        // line bonus at (1, 2) is part of the match, so all six cells of the row are matched.
        Play(new[] { "012340", "234012", "440134", "123401", "340123" });
        At(1, 2).bonusType = BonusType.HLine;

        Assert.True(Swap(2, 2, 2, 1));

        Assert.Equal(Enumerable.Range(Itr(0, 2), 6), matched.Take(6).OrderBy(x => x));
        AssertSettled();
    }

    [Fact]
    public void BombClearsTheCellsAroundIt()
    {
        Play(new[] { "012340", "234012", "440134", "123401", "340123" });
        At(1, 2).bonusType = BonusType.Bomb;

        Assert.True(Swap(2, 2, 2, 1));

        var around = from j in new[] { 1, 2, 3 } from i in new[] { 0, 1, 2 } select Itr(i, j);
        // Every cell of the 3x3 square around the bomb, apart from the bomb's own cell, is among
        // the matched cells, and no bomb is left.
        Assert.Subset(matched.ToHashSet(), around.Where(itr => itr != Itr(1, 2)).ToHashSet());
        Assert.DoesNotContain(Jewels(), j => j.bonusType == BonusType.Bomb);
        AssertSettled();
    }

    [Fact]
    public void SuperBonusDestroysTheColourItWasSwappedWith()
    {
        Play(new[] { "01234", "23401", "48123", "12340", "34012" });
        // The cells of colour 2 are collected before the swap, while the field still holds them.
        var twos = Enumerable.Range(0, 25).Where(itr => gf.field.GetType(itr) == 2).ToList();

        // The super bonus at (1, 2) is swapped with the 2 below it at (1, 3).
        Assert.True(Swap(1, 2, 1, 3));

        Assert.Equal(1, steps);
        Assert.Subset(matched.ToHashSet(), twos.Append(Itr(1, 3)).ToHashSet());
        AssertSettled();
    }

    [Fact]
    public void FallingJewelsFillTheEmptyCellsAndRefillMakesNoMatch()
    {
        Play(new[] { "01234", "23401", "40133", "12340", "34012" });
        var column = Enumerable.Range(0, 3).Select(j => At(0, j)).ToList();

        // Column 0 holds 0, 2, 4, 1, 3. Destroying its two bottom jewels lets the three above fall
        // two cells, to rows 2 to 4.
        m3.DestroyJewel(Itr(0, 3), 0.1f);
        m3.DestroyJewel(Itr(0, 4), 0.1f);
        Settle();

        Assert.Equal(column, Enumerable.Range(2, 3).Select(j => At(0, j)));
        Assert.Empty(matched);
        AssertSettled();
    }

    [Fact]
    public void NoMoveLeftReshufflesTheField()
    {
        // The field starts with no move, so it is mixed once. Afterwards moves exist, and each of
        // the five types still has 5 jewels.
        Play(NoMoves);

        Assert.Equal(1, mixes);
        Assert.True(gf.analize.comboCount > 0);
        Assert.Equal(new[] { 5, 5, 5, 5, 5 }, Jewels().GroupBy(j => j.type).Select(g => g.Count()));
        AssertSettled();
    }

    [Fact]
    public void MatchOfFourOrMoreLeavesTheBonusOfItsShapeOnTheSwappedCell()
    {
        var kinds = new Dictionary<string, BonusType>
        {
            ["440434"] = BonusType.VLine,
            ["441443"] = BonusType.Super,
            ["441434"] = BonusType.Bomb,
        };
        foreach (var kind in kinds)
        {
            // Each row 2 becomes a match with the 4 swapped in at (2, 2). "440434" becomes a row
            // of four, and "441443" a row of five. "441434" becomes three in the row plus two 4s
            // below (2, 2) in the edited rows 3 and 4, which makes a corner shape.
            Play(new[] { "012340", "234012", kind.Key, kind.Value == BonusType.Bomb ? "124401" : "123401", kind.Value == BonusType.Bomb ? "344123" : "340123", "012340" });

            Assert.True(m3.Swap(new Index(2, 2), new Index(kind.Value == BonusType.Bomb ? 3 : 2, kind.Value == BonusType.Bomb ? 2 : 1)));
            // The check is made as soon as the first match is reported, before the field settles.
            Assert.True(Engine.RunUntil(() => matched.Count > 0, 2));

            Assert.Equal(kind.Value, At(2, 2).bonusType);
            // A row of four leaves a VLine and a corner shape a Bomb, both keeping colour 4. A row
            // of five leaves a Super, which has type 8. The swapped cell itself is never among the
            // matched.
            Assert.Equal(kind.Value == BonusType.Super ? 8 : 4, At(2, 2).type);
            Assert.DoesNotContain(Itr(2, 2), matched);
            matched.Clear();
        }
    }

    [Fact]
    public void AnalysisKnowsTheMovesAndAMatchOnlyBreaksTheIce()
    {
        Play(new[] { "00108" });
        // The single row has two possible moves, given as pairs of cells sorted so that their
        // order does not matter.
        Assert.Equal(2, gf.analize.comboCount);
        Assert.Equal(new[] { (2, 3), (3, 4) }, gf.analize.combos.Select(c => (Mathf.Min(c.checkItr, c.pairItr), Mathf.Max(c.checkItr, c.pairItr))));

        // The flag row puts ice on (0, 2).
        Play(new[] { "01234", "23401", "44143", "12340", "34012" }, new[] { ".....", ".....", "f...." });
        var frozen = At(0, 2);
        // The iced jewel cannot be swapped.
        Assert.False(Swap(0, 2, 0, 1));
        Assert.True(m3.Swap(new Index(2, 2), new Index(3, 2)));
        Assert.True(Engine.RunUntil(() => matched.Count > 0, 2));

        // A match through the iced cell keeps its jewel in place and only removes the ice, so only
        // the two other cells of the match are reported.
        Assert.Same(frozen, At(0, 2));
        Assert.False(gf.field.IsFreeze(Itr(0, 2)));
        Assert.Equal(new[] { Itr(1, 2), Itr(2, 2) }, matched.Take(2).OrderBy(x => x));
    }

    [Fact]
    public void LevelsLoadFromTheDataFileWithTheirStarsAndRewards()
    {
        LevelManager.inst.LoadFromCash();
        var levels = LevelManager.inst.levels;

        Assert.Equal(new[] { 0, 0, 0, 2, 3, 4, 5, 7, 9, 0, 0 }, levels.Select(l => l.mode));
        Assert.Equal(Enumerable.Range(0, levels.Count), levels.Select(l => l.index));
        Assert.Equal(new[] { 2 }, levels.Select((l, i) => l.garbage != null ? i : -1).Where(i => i >= 0));
        // Star thresholds of level 1: under 600 gives 0 stars, 600 to 999 give 1, 1000 gives 2 and
        // 5000 gives 3.
        Assert.Equal(new[] { 0, 1, 1, 2, 3 }, new[] { 0, 600, 999, 1000, 5000 }.Select(levels[0].GetStarsByScore));
        Assert.Equal(1000, levels[0].GetScoreByStars(2));
        // The first-win reward falls from 30 to 10 to 0, by the number given.
        Assert.Equal(new[] { 30, 10, 0 }, new[] { 0, 1, 2 }.Select(levels[0].GetFirstRewardCount));
    }
}
