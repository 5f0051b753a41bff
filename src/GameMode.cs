/// <summary>
/// Continues Match3LevelMode's numbering, so one int indexes UIGameMode.mods.
/// </summary>
public enum GameMode
{
    Emptiness = Match3LevelMode.IndiaMan + 1,
    Mix6
}
