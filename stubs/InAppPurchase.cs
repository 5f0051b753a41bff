// Stand-in for the app store: the coin packs and their prices come from the game's data
// (Resources/Shop.json); nothing can be bought here, and the full version reports as not bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchase
{
    public static InAppPurchase inst = new InAppPurchase();

    [Serializable]
    class Pack
    {
        public int jewels;
        public string price;
    }

    [Serializable]
    class Shop
    {
        public List<Pack> packs;
    }

    List<Pack> _packs;

    public bool isFullVersion { get; private set; }

    Pack GetPack(int pack)
    {
        if (_packs == null) _packs = JsonUtility.FromJson<Shop>(Resources.Load<TextAsset>("Shop").text).packs;
        return _packs[pack];
    }

    public int GetCaseJewelsPack(int pack)
    {
        return GetPack(pack).jewels;
    }

    public string GetPriceJewelsPack(int pack)
    {
        return GetPack(pack).price;
    }
}
