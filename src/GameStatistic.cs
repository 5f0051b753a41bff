using Exp;

/// <summary>
/// Statistic ids the game sends; each routes to the stats registered under its name.
/// </summary>
public enum StatID
{
    Score,
    Step,
    LevelTime,
    MoneyUsed,
    DownElem,
    Special,
    Jewel0,
    Jewel1,
    Jewel2,
    Jewel3,
    Jewel4,
    Jewel5,
    Jewel6,
    SpinRoulette
}

/// <summary>
/// The game's statistics: level stats (reset when a level starts) and the player's persistent
/// ones, saved with GameSave.
/// </summary>
public static class GameStatistic
{
    public static Statistic inst = Create();

    static Statistic Create()
    {
        var s = new Statistic();
        string[] names = { "t_score", "t_steps", "t_levelTime", "t_money_used", "t_downElem", "t_special" };
        for (var id = StatID.Score; id <= StatID.Jewel6; id++)
            s.AddStat(id.ToString(), new Stat(id < StatID.Jewel0 ? names[(int)id] : "t_jewel" + (id - StatID.Jewel0), Stat.Summ));
        s.AddStat(StatID.SpinRoulette.ToString(), new Stat("spins", Stat.Summ, false));
        s.AddStat("Stars", new Stat("t_stars", Stat.Replace));
        s.GetStatByName("t_score").OnChange += score =>
        {
            var data = LevelManager.inst.selectLevelData;
            s.SendVar("Stars", data != null ? data.GetStarsByScore((int)score) : 0);
        };
        return s;
    }

    public static void SendVar(StatID id, int value)
    {
        inst.SendVar(id.ToString(), value);
    }

    public static void ResetLevel()
    {
        inst.Reset();
    }
}
