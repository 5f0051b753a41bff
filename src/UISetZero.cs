/*
 * On Awake, snaps this RectTransform to the anchored origin, then deactivates its GameObject and
 * itself.
 */
using UnityEngine;

public class UISetZero : MonoBehaviour
{

    void Awake()
    {
        ((RectTransform)transform).anchoredPosition = Vector2.zero;
        gameObject.SetActive(false);
        enabled = false;
    }
}
