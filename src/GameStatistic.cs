/// <summary>
/// Statistic ids the game sends; each routes to the stats registered under its name.
/// </summary>
public enum StatID
{
    DownElem,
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
}
