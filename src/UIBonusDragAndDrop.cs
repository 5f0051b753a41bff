using UnityEngine;
using Match3;

/// <summary>
/// A booster the player drags from the game screen onto a cell; each use takes one item.
/// </summary>
public class UIBonusDragAndDrop : MonoBehaviour
{
    public static GameObject TakeObject;

    public ItemManager.ItemType itemType;
    // the tool prefab dragged over the field, none for a booster without one
    public string toolName;

    public void OnBeginDrag()
    {
        if (!TakeObject && toolName != null && ItemManager.inst.GetCount(itemType) > 0)
            TakeObject = Spawner.Instantiate(toolName, Level.current.transform);
    }

    /// <summary>
    /// Runs the booster on the cell through the field's logic; false (and the tool put back) when
    /// none is left, the field is busy or the cell does not fit.
    /// </summary>
    public bool OnDrop(Index cell)
    {
        Match3Logic logic = Level.current.GetComponent<Match3Logic>();
        GameField gf = logic.gf;
        int itr = gf.field.IndexToItr(cell);
        Jewel jewel = gf.GetJewel(itr);
        bool can = ItemManager.inst.GetCount(itemType) > 0 && !logic.isEnd && !logic.haveActions && jewel && !gf.field.IsLock(itr)
            && (itemType != ItemManager.ItemType.Del || jewel.type != (int)JewelType.Custom)
            && (itemType != ItemManager.ItemType.Bailer || gf.GetJewel(itr + 2 * gf.field.cols));
        if (can)
        {
            ItemManager.inst.AddItem(itemType, -1);
            switch (itemType)
            {
                case ItemManager.ItemType.Boer: logic.AddAction(new BoerAction(gf, cell)); break;
                case ItemManager.ItemType.Del: logic.AddAction(new DelAction(gf, cell)); break;
                case ItemManager.ItemType.Broom: logic.AddAction(new BroomAction(gf, cell)); break;
                case ItemManager.ItemType.Bailer: logic.AddAction(new BailerAction(gf, cell)); break;
                default: logic.MixField(); break;
            }
        }
        else if (TakeObject) Spawner.Release(TakeObject);
        TakeObject = null;
        return can;
    }
}
