/*
 * Fills its Text once at Start from InAppPurchase for the pack index: the pack's jewel count when
 * isCase, else its price string.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextPurshasesPrice : MonoBehaviour
{
    public bool isCase;
    public int pack;

    private Text text;

    // Use this for initialization
    void Start()
    {
        text = GetComponent<Text>();
        if (isCase)
        {
            text.text = InAppPurchase.inst.GetCaseJewelsPack(pack).ToString();
        }
        else
        {
            text.text = InAppPurchase.inst.GetPriceJewelsPack(pack);
        }
    }
}
