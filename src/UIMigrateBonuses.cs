/*
 * Singleton that keeps its UIStartBonus children, inactive ones included, hidden until a
 * container's bonuses are moved onto them. Refresh and RefreshBonusTip both hide them all first.
 * Then, for each container bonus whose toggle is off, they move the matching start bonus from that
 * bonus's position and hide the source.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMigrateBonuses : MonoBehaviour
{
	public static UIMigrateBonuses inst { get; private set; }

	List<UIStartBonus> startBonuses = new List<UIStartBonus>();

	void Start()
	{
		// Later instances return here with an empty list.
		if (inst != null)
			return;

		inst = this;

		GetComponentsInChildren(true, startBonuses);

		UnactiveAll();
	}

	public void UnactiveAll()
	{
		foreach (var bonus in startBonuses)
			bonus.gameObject.SetActive(false);
	}

	public Vector3 Apply(ItemManager.ItemType itemType, float delay)
	{
		foreach (var bonus in startBonuses)
		{
			if (bonus.itemType == itemType)
				return bonus.Apply(delay);
		}

		// With no start bonus of that type, the step counter's position is returned.
		return UIStepsCounter.inst.transform.position;
	}

	public void Refresh(RectTransform bonusesContainer)
	{
		UnactiveAll();

		var bonuses = bonusesContainer.GetComponentsInChildren<UIBonus>();
		foreach (var bonus in bonuses)
		{
			if (bonus.toggle.isOn)
				continue;

			foreach (var startBonus in startBonuses)
			{
				if (startBonus.itemType == bonus.itemType)
					startBonus.MoveFrom(bonus.transform);
			}

			bonus.gameObject.SetActive(false);
		}
	}

	public void RefreshBonusTip(RectTransform bonusesContainer)
	{
		UnactiveAll();

		var bonuses = bonusesContainer.GetComponentsInChildren<UIBonusTip>();
		foreach (var bonus in bonuses)
		{
			if (bonus.toggle.isOn)
				continue;

			foreach (var startBonus in startBonuses)
			{
				if (startBonus.itemType == bonus.itemType)
					startBonus.MoveFrom(bonus.transform);
			}

			bonus.gameObject.SetActive(false);
		}
	}
}
