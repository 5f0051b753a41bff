/// <summary>
/// The licence check: free levels for everyone, the rest with the full version bought.
/// </summary>
public static class UnlockMobile
{
    public static bool mobileIsFullVersion;

    public static bool TryPlayLevel(int level)
    {
        mobileIsFullVersion = InAppPurchase.inst.isFullVersion;
        return level < Params.inst.freeLevels || mobileIsFullVersion;
    }
}
