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
/// The game's statistics: level stats and the player's persistent ones.
/// </summary>
public static class GameStatistic
{
    public static Exp.Statistic inst = new Exp.Statistic();

    public static void SendVar(StatID id, int value)
    {
        inst.SendVar(id.ToString(), value);
    }

    public static void ResetLevel()
    {
        inst.Reset();
    }
}
