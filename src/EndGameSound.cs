/// <summary>
/// The sound that ends a level.
/// </summary>
public class EndGameSound
{
    public static EndGameSound inst = new EndGameSound();

    public void OnLevelComplete()
    {
        if (Sounds.inst) Sounds.inst.Play("level_complete");
    }

    public void OnLevelFail()
    {
        if (Sounds.inst) Sounds.inst.Play("level_fail");
    }
}
