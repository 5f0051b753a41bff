using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A start bonus on the start level panel: -1 locked, 0 none owned, more than 0 owned.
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
    }
}
