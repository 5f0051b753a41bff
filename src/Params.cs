/// <summary>
/// The game's tuning values.
/// </summary>
public class Params
{
    public static Params inst = new Params();

    // field
    public float fallAccel = 40f;

    // level flow
    public float spillFieldDelay = 0.5f;
    public float summaryShowDelay = 1.5f;
    public int stepsAddOfBuy = 5;
    public int priceSteps = 50;

    // map
    public float newLevelFxDelay = 0.5f;
    public int unlockLevelRoulette = 3;
    public int unlockLevelChest = 5;

    // roulette: minutes until the free spin comes back (0 or less: next midnight)
    public float rouletteTimeSpinFree = 60f;
    public int priceFirstUnlock = 20;
    public int priceUnlockNext = 10;

    // lives
    public int maxLife = 5;
    public float lifeRestoreMinutes = 30f;

    // licence: levels playable without the full version
    public int freeLevels = 10;
}
