using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A start bonus offered on the bonus tip panel.
/// </summary>
public class UIBonusTip : MonoBehaviour
{
    public ItemManager.ItemType itemType;
    public Toggle toggle;
}
