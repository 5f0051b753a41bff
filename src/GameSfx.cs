/// <summary>
/// The game's sound effects, each its own clip.
/// </summary>
public static class GameSfx
{
    /// <summary>
    /// Skipped while no Sounds instance exists, so these calls never fail without one.
    /// </summary>
    static void Play(string name)
    {
        if (Sounds.inst) Sounds.inst.Play(name);
    }

    /// <summary>
    /// Each method plays the clip named in its call through Play.
    /// </summary>
    public static void GetStar() { Play("get_star"); }
    public static void IndiaManStep() { Play("indiaman_step"); }
    public static void PyramidPart() { Play("pyramid_part"); }
    public static void RopeSqueak() { Play("rope_squeak"); }
    public static void SpillField() { Play("spill_field"); }
    public static void StepInc() { Play("step_inc"); }
    public static void TotemStep() { Play("totem_step"); }
}
