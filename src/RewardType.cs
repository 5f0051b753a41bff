public enum RewardType
{
    None,
    Coins,
    Life,
    LifeUnlim,
    UnlockChest,
    UnlockRoulette,
    Steps,
    Twist,
    Mix,
    Firework,
    Del,
    Broom,
    Boer,
    Bomb,
    FireworkGame
}
