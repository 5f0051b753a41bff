/*
 * Hides every child of container at Start; ShowNext later passes the child at an index to
 * FxManager.PartFlyTo toward a position.
 */
using UnityEngine;
using Fx;

public class UISfinksLogic : MonoBehaviour
{
    public Transform container;

    // Use this for initialization
    void Start ()
    {
        foreach (Transform child in container)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void ShowNext(Vector3 pos, int index)
    {
        Transform child = container.GetChild(index);
        FxManager.PartFlyTo(child.gameObject, pos);
    }
}
