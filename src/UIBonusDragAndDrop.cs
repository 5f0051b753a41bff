using UnityEngine;

/// <summary>
/// A booster the player drags from the game screen onto a cell.
/// </summary>
public class UIBonusDragAndDrop : MonoBehaviour
{
    public static GameObject TakeObject;

    public ItemManager.ItemType itemType;
}
