/*
 * Exercises PlayerData, a static store of float values by key with per-key listeners, and
 * Statistic, which passes each value sent under an id to every Stat added under that id and merges
 * it with that stat's own function. PlayerData is shared static state, so each test that uses it
 * calls Clear first. The assembly attribute below also runs the tests one at a time, so they do
 * not interfere through that state.
 */
using System.Collections.Generic;
using Exp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerDataTests
{
    [Fact]
    public void ValuesAreReadBackAndListenersHearOnlyRealChanges()
    {
        PlayerData.Clear();
        var heard = new List<float>();
        System.Action<float> listener = heard.Add;
        PlayerData.Register("prem", listener);

        PlayerData.SetFloat("prem", 2.9f);
        PlayerData.SetFloat("prem", 2.9f);
        // Reading 2.9 as an int gives 2, and the second SetFloat with the same value raised no
        // event.
        Assert.Equal(2, PlayerData.GetInt("prem"));
        PlayerData.SetBool("prem", true);
        Assert.True(PlayerData.GetBool("prem"));
        PlayerData.Unregister("prem", listener);
        PlayerData.SetFloat("prem", 7);

        // The listener heard 2.9 and then the bool true, which is stored as 1. The write of 7
        // after Unregister is stored but not heard.
        Assert.Equal(new List<float> { 2.9f, 1f }, heard);
        Assert.Equal(7f, PlayerData.GetAllData()["prem"]);
    }

    [Fact]
    public void FirstReadFixesTheDefaultAndClearDropsEverything()
    {
        PlayerData.Clear();
        Assert.Equal(3f, PlayerData.GetFloat("life", 3));
        // The first read stores its default, so a later read with a default of 5 still gives 3.
        Assert.Equal(3f, PlayerData.GetFloat("life", 5));
        Assert.False(PlayerData.GetBool("half", false));
        PlayerData.SetFloat("half", 0.5f);
        // A stored 0.5 reads back as false.
        Assert.False(PlayerData.GetBool("half"));

        PlayerData.Clear();
        Assert.Empty(PlayerData.GetAllData());
        Assert.Equal(5f, PlayerData.GetFloat("life", 5));
    }
}

public class StatisticTests
{
    /// <summary>
    /// Both score stats receive values sent under the Score id. Only stats built with false as the
    /// third argument keep their value through Reset and are written by Save.
    /// </summary>
    static Statistic MakeStats(out Stat score, out Stat best)
    {
        var stats = new Statistic();
        score = stats.AddStat("Score", new Stat("t_score", Stat.Summ));
        best = stats.AddStat("Score", new Stat("best_score", Stat.Max, false));
        stats.AddStat("Spin", new Stat("spins", Stat.Summ, false));
        return stats;
    }

    [Fact]
    public void ValuesAreRoutedByIdAndCombinedByEachStat()
    {
        Stat score, best;
        var stats = MakeStats(out score, out best);
        var heard = new List<float>();
        stats.RegisterCallback("t_score", heard.Add);

        stats.SendVar("Score", 10);
        stats.SendVar("Score", 5);
        stats.SendVar("Unknown", 99);

        Assert.Equal(15f, stats.GetStatValue("t_score"));
        Assert.Equal(10f, stats.GetStatValue("best_score"));
        Assert.Equal(0f, stats.GetStatValue("spins"));
        Assert.Equal(0f, stats.GetStatValue("no_such_stat"));
        // The callback fires on each change of t_score, first with 10 and then with 15. The
        // Unknown id is ignored, and a stat name that does not exist reads 0.
        Assert.Equal(new List<float> { 10f, 15f }, heard);
        Assert.Equal(3f, Stat.Min(3, 8));
        // The combiners take the old value first and the new value second.
        Assert.Equal(8f, Stat.Replace(3, 8));
    }

    [Fact]
    public void ResetKeepsPersistentStatsAndClearDropsAll()
    {
        Stat score, best;
        var stats = MakeStats(out score, out best);
        stats.SendVar("Score", 10);
        var heard = new List<float>();
        stats.RegisterCallback("best_score", heard.Add);

        stats.Reset();
        Assert.Equal(0f, score.curVal);
        Assert.Equal(10f, best.curVal);
        // Reset zeroes t_score, keeps best_score at 10, and reports the kept value to its
        // callback.
        Assert.Equal(new List<float> { 10f }, heard);

        stats.Clear();
        Assert.Equal(0f, best.curVal);
    }

    [Fact]
    public void PersistentStatsAreSavedAndLoadedThroughPlayerData()
    {
        PlayerData.Clear();
        Stat score, best;
        var stats = MakeStats(out score, out best);
        stats.SendVar("Score", 12);
        stats.SendVar("Spin", 2);
        stats.Save();

        Assert.Equal(12f, PlayerData.GetFloat("best_score"));
        Assert.False(PlayerData.GetAllData().ContainsKey("t_score"));

        var loaded = MakeStats(out score, out best);
        loaded.Load();
        Assert.Equal(12f, loaded.GetStatValue("best_score"));
        Assert.Equal(2f, loaded.GetStatValue("spins"));
        // A fresh Statistic loads the kept stats from PlayerData. t_score was never saved, so it
        // starts at 0.
        Assert.Equal(0f, loaded.GetStatValue("t_score"));
    }
}
