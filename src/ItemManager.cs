using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's boosters and start bonuses, kept in GameSave; prices and unlock levels come from
/// Resources/Items.json.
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

    [Serializable]
    public class ItemData
    {
        public ItemType type;
        public int price;
        public int unlockLevel;
    }

    [Serializable]
    class ItemList
    {
        public List<ItemData> items;
    }

    static readonly ItemType[] startBonuses = { ItemType.Steps, ItemType.Firework, ItemType.Bomb };

    List<ItemData> _items;

    public void AddItem(ItemType type, int count)
    {
        GameSave.SetData("item_" + type, GameSave.GetData("item_" + type, 0) + count);
    }

    /// <summary>
    /// -1 while the item is locked (the current level is below its unlock level), else the count owned.
    /// </summary>
    public int GetCount(ItemType type)
    {
        if (GameSave.inst.currentLevel < GetItemData(type).unlockLevel) return -1;
        return GameSave.GetData("item_" + type, 0);
    }

    public ItemData GetItemData(ItemType type)
    {
        if (_items == null) _items = JsonUtility.FromJson<ItemList>(Resources.Load<TextAsset>("Items").text).items;
        return _items.Find(i => i.type == type);
    }

    public bool IsHaveOrCanBuyStartBonuses()
    {
        foreach (var type in startBonuses)
        {
            int count = GetCount(type);
            if (count > 0 || count == 0 && GameSave.inst.numPrem >= GetItemData(type).price) return true;
        }
        return false;
    }
}
