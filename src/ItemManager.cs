/// <summary>
/// The player's boosters and start bonuses, kept in GameSave.
/// </summary>
public class ItemManager
{
    public static ItemManager inst = new ItemManager();

    public enum ItemType
    {
        Steps,
        Twist,
        Mix,
        Firework,
        Del,
        Broom,
        Boer,
        Bomb,
        FireworkGame,
        Bailer
    }

    public class ItemData
    {
        public ItemType type;
        public int price;
    }

    public void AddItem(ItemType type, int count)
    {
    }

    public int GetCount(ItemType type)
    {
        return 0;
    }

    public ItemData GetItemData(ItemType type)
    {
        return new ItemData { type = type };
    }

    public bool IsHaveOrCanBuyStartBonuses()
    {
        return false;
    }
}
