/*
 * Grants one reward of a given type and count. Accept forwards its own serialized fields to the
 * static AcceptReward, which PrizeManager.AcceptPrize reaches once for each reward of a prize.
 * AcceptReward switches on the type and passes the count to GameSave.inst for coins, lives and
 * unlimited lives. For the two unlock types it clears a flag through GameSave.SetData, and for the
 * rest it adds items through ItemManager.inst.
 */
using UnityEngine;
using System;


[Serializable]
public class RewardData
{
	public RewardType type;
	public int count;

    public RewardData()
    {
    }

    public void Accept()
    {
        AcceptReward(type, count);
    }

    public static void AcceptReward(RewardType rewardType, int count)
    {
        // There is no default case, so a type not listed here grants nothing.
        switch (rewardType)
        {
            case RewardType.Coins:
                GameSave.inst.AddPrem(count);
                break;

            case RewardType.Life:
                GameSave.inst.AddLife(count);
                break;

            case RewardType.LifeUnlim:
                GameSave.inst.ActiveUnlime(count);
                break;

            case RewardType.UnlockChest:
                // The unlock cases ignore count.
                GameSave.SetData("chest_lock", false);
                break;

            case RewardType.UnlockRoulette:
                GameSave.SetData("roulettet_lock", false);
                break;

            case RewardType.Steps:
                // Each item case maps the reward type to the ItemManager item type of the same
                // name and passes count unchanged.
                ItemManager.inst.AddItem(ItemManager.ItemType.Steps, count);
                break;

            case RewardType.Twist:
                ItemManager.inst.AddItem(ItemManager.ItemType.Twist, count);
                break;

            case RewardType.Mix:
                ItemManager.inst.AddItem(ItemManager.ItemType.Mix, count);
                break;

            case RewardType.Firework:
                ItemManager.inst.AddItem(ItemManager.ItemType.Firework, count);
                break;

            case RewardType.Del:
                ItemManager.inst.AddItem(ItemManager.ItemType.Del, count);
                break;

            case RewardType.Broom:
                ItemManager.inst.AddItem(ItemManager.ItemType.Broom, count);
                break;

            case RewardType.Boer:
                ItemManager.inst.AddItem(ItemManager.ItemType.Boer, count);
                break;

            case RewardType.Bomb:
                ItemManager.inst.AddItem(ItemManager.ItemType.Bomb, count);
                break;

            case RewardType.FireworkGame:
                ItemManager.inst.AddItem(ItemManager.ItemType.FireworkGame, count);
                break;

            case RewardType.Bailer:
                ItemManager.inst.AddItem(ItemManager.ItemType.Bailer, count);
                break;
        }
    }
}
