using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A start bonus on the start level panel: -1 locked, 0 none owned, more than 0 owned. Its toggle
/// is on while the bonus stays out of the level; turning it off for a bonus not owned buys one.
/// </summary>
public class UIBonus : MonoBehaviour
{
    public ItemManager.ItemType itemType;
    public Toggle toggle;

    public int itemCount
    {
        get { return ItemManager.inst.GetCount(itemType); }
    }

    public void SelectBonus()
    {
        toggle.interactable = itemCount >= 0;
        toggle.isOn = itemCount <= 0;
    }

    // the toggle's onValueChanged
    public void OnToggle(bool isOn)
    {
        if (isOn || itemCount != 0) return;
        if (GameSave.inst.TrySpendPrem(ItemManager.inst.GetItemData(itemType).price))
        {
            ItemManager.inst.AddItem(itemType, 1);
            return;
        }
        toggle.isOn = true;
        PanelManager.GetPanel("MsgNoCoins").ShowQueue();
    }
}
