using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton; a second instance keeps inst pointing at the first and does nothing itself.
/// </summary>
public class PrizeManager : MonoBehaviour
{
	public static PrizeManager inst { get; private set; }

	[Serializable]
	public class Prize
	{
		public string name;
		public string desc;
		public GameObject Prefab;
		public RewardData[] rewards;
		public int chance = 100;
	}

	public List<Prize> listPrize;

	void Awake()
	{
		if (inst != null)
			return;

		inst = this;
	}

	public void AcceptPrize(Prize prize)
	{
		GameAnalytics.SendTakePrize(prize.name);

		foreach (RewardData rData in prize.rewards)
			rData.Accept();
	}

	public Prize GetPrizeByName(string prizeName)
	{
		foreach (Prize prize in listPrize)
			if (prize.name == prizeName)
				return prize;

		return null;
	}

	public Prize GetRandomPrize()
	{
		return GetRandomPrizeByList(listPrize);
	}

	/// <summary>
	/// Weighted pick: each prize owns as many values of the roll in [0, total) as its chance, so a
	/// prize of chance 0 is never drawn. An empty list or all zero chances returns null.
	/// </summary>
	public Prize GetRandomPrizeByList(List<Prize> list)
	{
		int summChance = 0;
		foreach (Prize prize in list)
			summChance += prize.chance;

		int roll = UnityEngine.Random.Range(0, summChance);
	
		for (int i = 0; i < list.Count; i++)
		{
			Prize prize = list[i];
			if (roll < prize.chance)
				return prize;

			roll -= prize.chance;
		}
		return null;
	}

	public Prize GetRandomPrizeByNames(List<string> listNames)
	{
		return GetRandomPrizeByList(GetPrizesByNames(listNames));
	}

	/// <summary>
	/// Keeps the order of listNames; a repeated name adds the prize again, raising its weight in a
	/// random pick.
	/// </summary>
	public List <Prize> GetPrizesByNames(List<string> listNames)
	{
		List<Prize> res = new List<Prize>();
		foreach (string pName in listNames)
		{
			foreach (Prize prize in listPrize)
			{
				if (prize.name == pName)
				{
					res.Add(prize);
				}
			}
		}
		return res;
	}
}
