/*
 * Tests of level modes, field features, boosters and start bonuses, each played in the real Game
 * scene. The levels come from the levels file, and a test can change one before it is loaded.
 * Start makes a new player, applies the change, selects the level and loads the scene. Settle
 * waits until the level can take a move or has ended. Moves go through Program, either on given
 * cells or as the first possible move until the level ends. The tests read the mode's panel, the
 * field's flags and types, and the statistics.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Match3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Index = Match3.Index;
using Data = LevelManager.LevelData;

/// <summary>
/// The level modes, field features, boosters and start bonuses, played in the example's Game scene.
/// </summary>
public class ModesTests
{
    Match3Logic m3;
    /// <summary>
    /// Both are read through m3, so they follow the Match3Logic found by the latest Start.
    /// </summary>
    GameField gf => m3.gf;
    Field field => m3.gf.field;

    static void NewPlayer()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "modes-tests", Path.GetRandomFileName());
        Host.Setup();
        Engine.throwExceptions = true;
        // The levels are loaded again for every player, so a change made in one test is not
        // carried into the next.
        LevelManager.inst.LoadFromCash();
    }

    // The level (1-based) of the levels file, or data edited from it, loaded as selected on the map.
    void Start(int level, System.Action<Data> edit = null)
    {
        NewPlayer();
        // The change is made to the loaded data before the level is selected and the scene loads,
        // so the level is built from it.
        edit?.Invoke(LevelManager.inst.levels[level - 1]);
        LevelManager.inst.selectLevel = level - 1;
        SceneManager.LoadScene("Game");
        // The short run lets the scene create its Match3Logic before it is looked up.
        Engine.Run(0.1f);
        m3 = Object.FindObjectOfType<Match3Logic>();
        Settle();
    }

    /// <summary>
    /// The wait ends when a move can be made or the level is over, within 30.
    /// </summary>
    void Settle() => Assert.True(Engine.RunUntil(() => Program.Ready(m3) || m3.isEnd, 30));

    bool Move(int i1, int j1, int i2, int j2) => Program.Move(m3, new[] { new Index(i1, j1), new Index(i2, j2) });

    // First-possible-move play until the level ends; true when its goals were reached.
    bool PlayToGoal()
    {
        while (Program.Ready(m3)) Program.Move(m3);
        // The result tells whether the goals were reached, not only that the moves ran out.
        return Level.current.isCompleteAllReq;
    }

    static float Stat(string name) => GameStatistic.inst.GetStatValue(name);

    /// <summary>
    /// Only direct children are counted, and each one by its own active flag.
    /// </summary>
    static int Active(Transform t) => t.Cast<Transform>().Count(c => c.gameObject.activeSelf);

    int Count(CellFlag flag) => Enumerable.Range(0, field.count).Count(itr => field.IsState(itr, flag));

    [Theory]
    [InlineData(2)]
    [InlineData(8)]
    public void PyramidPartsFlyToThePyramidAndTheLastGetsTheTop(int mode)
    {
        Start(4, l => l.mode = mode);
        var pyramid = Object.FindObjectOfType<UIPyramid>().transform;
        int need = m3.jdLogic.maxNumSpawn;
        // The pyramid shows 6 parts, minus those still to fall. For example, with 4 to fall, 2 are
        // shown at the start.
        Assert.Equal(6 - need, Active(pyramid));
        var parts = new List<(bool, bool)>();
        // Each part that comes down records whether it is the last one and whether its fourth
        // graphic child, the top, is shown.
        m3.jdLogic.OnDownEvent += j => parts.Add((j.GetComponent<PyramidPart>().isLast, j.GetGraphics().transform.GetChild(3).gameObject.activeSelf));

        Assert.True(PlayToGoal());
        // Every part but the last comes down without the top, and only the last has it.
        Assert.Equal(Enumerable.Repeat((false, false), need - 1).Append((true, true)), parts);
        Assert.Equal(6, Active(pyramid));
        Assert.True(m3.jdLogic.isMaxSpawn);
    }

    [Fact]
    public void SfinksPartsFlyInOrder()
    {
        Start(6);
        var parts = new List<int>();
        m3.jdLogic.OnDownEvent += j => parts.Add(j.GetComponent<SfinksPart>().activeIndex);

        Assert.True(PlayToGoal());
        // The parts come down in order of their index, 0 up to the number spawned minus one, and
        // each one shows a part in the panel.
        Assert.Equal(Enumerable.Range(0, m3.jdLogic.maxNumSpawn), parts);
        Assert.Equal(parts.Count, Active(Object.FindObjectOfType<UISfinksLogic>().container));
    }

    [Theory]
    [InlineData(5)]
    [InlineData(8)]
    public void RockFallsWithTheJewelsUnderItAndTheBucketFollows(int level)
    {
        Start(level);
        var bucket = Object.FindObjectOfType<UIRockLogic>().bucket;
        float top = bucket.anchoredPosition.y;
        // The rock is the jewel in the first cell of the Custom type.
        var rock = gf.GetJewel(field.GetIndexesByType((int)JewelType.Custom)[0]);

        Assert.True(PlayToGoal());
        // Exactly one element was brought down. The rock ends in a bottom cell, and the bucket has
        // moved down from where it started.
        Assert.Equal(1f, Stat("t_downElem"));
        Assert.True(gf.algorithm.IsBottomCell(gf.WorldPointToIndex(rock.transform.localPosition)));
        Assert.True(bucket.anchoredPosition.y < top);
    }

    [Fact]
    public void TotemsFireAfterMovesAndCloseForEachKey()
    {
        Start(7);
        var ui = Object.FindObjectOfType<UITotemLogic>();
        // A shot is seen as a new frozen cell or a new Object cell on the field.
        int Shots() => Count(CellFlag.Freeze) + field.GetIndexesByType((int)JewelType.Object).Count;
        bool fired = false;
        while (Program.Ready(m3))
        {
            int shots = Shots();
            Program.Move(m3);
            fired |= Shots() > shots;
        }
        Assert.True(fired && Level.current.isCompleteAllReq);
        // The totems with their eyes hidden match the count of elements brought down.
        Assert.Equal((int)Stat("t_downElem"), ui.totems.Count(t => !t.Find("eyes").gameObject.activeSelf));

        // with no totem open a move still ends
        Start(7);
        ui = Object.FindObjectOfType<UITotemLogic>();
        // Hiding the next totem three times closes every totem in this level.
        for (int i = 0; i < 3; i++) ui.HideNext(Vector3.zero);
        Assert.True(Program.Move(m3) && Program.Ready(m3));
    }

    [Fact]
    public void IndiaManFreezesAJewelAfterAMove()
    {
        Start(9);
        int frozen = Count(CellFlag.Freeze);
        // At most five moves are made, stopping at the first one after which a frozen cell
        // appears.
        for (int i = 0; i < 5 && Count(CellFlag.Freeze) == frozen; i++) Program.Move(m3);
        Assert.True(Count(CellFlag.Freeze) > frozen);
    }

    // Level 1 made into the given field, with a goal out of reach.
    void StartField(string[] cells, string[] flags)
    {
        Start(1, l =>
        {
            l.colors = 5;
            l.field.cells = cells.ToList();
            l.field.flags = flags.ToList();
            // A goal out of reach keeps the level running for the test.
            l.requirements[0].need = 100000;
        });
    }

    [Fact]
    public void SnakeMovesItsLoopOneCellAfterEachMoveAndNeedsAClosedLoop()
    {
        StartField(new[] { "0102342", "1213423", "0104234", "2342342", "3423424" },
            new[] { "sss....", "s.s....", "sss....", ".......", "......." });
        var snake = gf.GetComponent<SnakeController>();
        // Each of the eight snake positions is turned into a cell index, in the snake's order.
        var loop = Enumerable.Range(0, 8).Select(k => field.IndexToItr(snake.GetSnakeIndex(k))).ToList();
        var before = loop.Select(gf.GetJewel).ToList();
        Assert.True(Move(5, 4, 5, 3));
        // After one move somewhere else, the jewel that was at loop position k is now at position
        // k + 1, and the last wraps round to the first.
        Assert.Equal(before, loop.Select((itr, k) => gf.GetJewel(loop[(k + 1) % 8])));

        StartField(new[] { "0102342", "1213423", "0104234", "2342342", "3423424" },
            new[] { "sss....", ".......", ".......", ".......", "......." });
        // A single row of 's' cells is not a loop, so no snake controller is added.
        Assert.False(gf.GetComponent<SnakeController>());
    }

    [Fact]
    public void BricksTakeAHitPerMatchBesideThemAndBoxesBlockUntilHit()
    {
        // Cell (1, 4) holds a brick and cell (4, 3) has a box flag.
        StartField(new[] { "01234", "23401", "40123", "12040", "3a100" }, new[] { ".....", ".....", ".....", "....b", "....." });
        var brick = gf.GetJewel(field.IndexToItr(new Index(1, 4))).GetComponent<HPTile>();
        // The box blocks any swap with its cell.
        Assert.False(Move(4, 3, 4, 4));
        // Swapping (2, 3) with (2, 4) makes three 0s in row 4, right next to the brick and under
        // the box.
        Assert.True(Move(2, 3, 2, 4));

        Assert.Equal(1, brick.hp);
        // One hit leaves the brick with 1 hp, its first part shown and its second hidden. The
        // brick keeps its object, and the box is gone.
        Assert.Equal(new[] { true, false }, brick.parts.Cast<Transform>().Select(c => c.gameObject.activeSelf));
        Assert.Same(brick.gameObject, gf.GetJewel(field.IndexToItr(new Index(1, 4))).gameObject);
        Assert.False(field.IsState(field.IndexToItr(new Index(4, 3)), CellFlag.Box));

        // A second hit, given directly, kills the brick, and its cell gets another type.
        m3.OnMatchJewel(field.IndexToItr(new Index(1, 4)), Match3.MatchType.Normal, true);
        Settle();
        Assert.True(brick.isDeath);
        Assert.NotEqual(10, field.GetType(new Index(1, 4)));
    }

    [Fact]
    public void SpecialsAreCountedWhenDestroyed()
    {
        Start(10);
        Assert.All(new[] { 9, 20, 43 }, itr => Assert.True(gf.GetJewel(itr).isSpecial));
        int destroyed = 0;
        // A jewel is counted as special when it is matched, read from the field before it is
        // destroyed.
        m3.MatchJewelEvent += itr => destroyed += gf.GetJewel(itr).isSpecial ? 1 : 0;

        Assert.True(PlayToGoal());
        Assert.Equal(destroyed, (int)Stat("t_special"));
        Assert.True(destroyed >= 6);
    }

    [Fact]
    public void GarbageChanceFallsWithTriesAndItsShareIsCapped()
    {
        NewPlayer();
        LevelManager.inst.selectLevel = 2;
        // The level's try count is set to 6, and the chance is sampled below after 0 to 6 failed
        // tries.
        LevelManager.inst.selectLevelData.complexity.tryCount = 6;
        var def = new LevelManager.GarbageElemData { chance = 0.6f, min_ch = 0.3f };
        var shares = new List<double>();
        // FailLevel runs after each sample, so sample tc has tc failed tries. Each share is
        // rounded to one decimal over 4000 draws.
        for (int tc = 0; tc <= 6; tc++, GameSave.inst.FailLevel(2, 0))
        {
            var garbage = new GarbageJewelLogic(def);
            shares.Add(System.Math.Round(Enumerable.Range(0, 4000).Count(_ => garbage.GetRandomGarbage() >= 0) / 4000.0, 1));
        }
        // The chance stays at 0.6 for up to two fails, then falls by 0.1 per fail until it reaches
        // the 0.3 minimum.
        Assert.Equal(new[] { .6, .6, .6, .5, .4, .3, .3 }, shares);

        // Start makes a new player, so the tries counted above do not carry over. With chance 1,
        // the cap alone limits the garbage.
        Start(3, l => { l.garbage.chance = 1; l.garbage.max_per = 0.15f; });
        for (int i = 0; i < 6; i++) Program.Move(m3);
        int count = field.GetIndexesByType(9).Count + field.GetIndexesByType(10).Count;
        // Both garbage types are counted together. With the cap at 15%, a 35-cell field holds at
        // most ceil(5.25) = 6.
        Assert.InRange(count, 5, Mathf.CeilToInt(0.15f * field.count));
    }

    [Theory]
    [InlineData(ItemManager.ItemType.Boer)]
    [InlineData(ItemManager.ItemType.Del)]
    [InlineData(ItemManager.ItemType.Broom)]
    [InlineData(ItemManager.ItemType.Bailer)]
    [InlineData(ItemManager.ItemType.Mix)]
    public void BoosterDroppedOnACellActsOnceForEachItem(ItemManager.ItemType type)
    {
        Start(1);
        GameSave.inst.Debug_SetCurrLevel(20);
        var cell = new Index(3, 2);
        var before = Enumerable.Range(0, field.count).Select(gf.GetJewel).ToList();
        // Without the item the drop is refused. With one, the drop is used, nothing is left held,
        // and the count returns to 0.
        Assert.False(Host.DropBooster(type, cell));
        ItemManager.inst.AddItem(type, 1);

        Assert.True(Host.DropBooster(type, cell));
        Assert.Null(UIBonusDragAndDrop.TakeObject);
        Assert.Equal(0, ItemManager.inst.GetCount(type));
        Settle();
        var after = Enumerable.Range(0, field.count).Select(gf.GetJewel).ToList();
        int changed = Enumerable.Range(0, field.count).Count(itr => before[itr] != after[itr]);
        // The Boer changes at least as many cells as there are rows, the Broom at least as many as
        // there are columns, and every other booster at least one.
        Assert.InRange(changed, type == ItemManager.ItemType.Boer ? field.rows : type == ItemManager.ItemType.Broom ? field.cols : 1, field.count);
        // A second drop is refused because the only item was used.
        Assert.False(Host.DropBooster(type, cell));
    }

    [Fact]
    public void StartBonusesChosenOnTheStartPanelApplyWhenTheLevelStarts()
    {
        NewPlayer();
        MapUI.ResetStatic();
        for (int i = 0; i < 5; i++) GameSave.inst.CompleteLevel(i, 1000, 10, 3, 0);
        // Clearing the new-level index stops the map's unlock animation, so the button can be
        // pressed at once.
        GameSave.inst.newLevelIndex = -1;
        GameSave.inst.AddPrem(1000);
        SceneManager.LoadScene("Map");
        Engine.Run(0.2f);
        MapUI.current.levels.GetComponentsInChildren<UIMapLevel>()[0].OnClick();
        Engine.Run(0.5f);
        // Each bonus of the first level is turned off, paid for by the 1000 coins.
        foreach (var bonus in UIStartLevelPanel.current.bonuses.GetComponentsInChildren<UIBonus>()) bonus.toggle.isOn = false;
        UIStartLevelPanel.current.OnPlayClick();
        // The test waits until both the level and the logic that applies start bonuses exist.
        Assert.True(Engine.RunUntil(() => Level.current && Object.FindObjectOfType<StartBonusLogic>(), 5));
        m3 = Level.current.GetComponent<Match3Logic>();
        // The step count is read before the bonuses apply, so the added 5 can be measured.
        int steps = (int)Level.current.stepsReq.needVal;
        Engine.Run(0.5f);

        Assert.Equal(steps + 5, (int)Level.current.stepsReq.needVal);
        var bonuses = Enumerable.Range(0, field.count).Select(itr => gf.GetJewel(itr).bonusType).ToList();
        Assert.Contains(BonusType.Bomb, bonuses);
        Assert.True(bonuses.Contains(BonusType.HLine) || bonuses.Contains(BonusType.VLine));
        // After the bonuses apply, the field holds a bomb and a line bonus, and no Steps, Bomb or
        // Firework item is left in stock.
        Assert.All(new[] { ItemManager.ItemType.Steps, ItemManager.ItemType.Bomb, ItemManager.ItemType.Firework }, t => Assert.Equal(0, ItemManager.inst.GetCount(t)));
    }
}
