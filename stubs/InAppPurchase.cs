// Stand-in for the app store: packs and prices come from the game's data, and nothing can be
// bought here; the full version reports as not bought.
public class InAppPurchase
{
    public static InAppPurchase inst = new InAppPurchase();

    public bool isFullVersion { get; private set; }

    public int GetCaseJewelsPack(int pack)
    {
        return 0;
    }

    public string GetPriceJewelsPack(int pack)
    {
        return string.Empty;
    }
}
