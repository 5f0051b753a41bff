using UnityEngine;
using Fx;

/// <summary>
/// The totems beside the field: an open one (its "eyes" child shown) can fire at the field; each
/// key brought down closes the next one with its "key" child.
/// </summary>
public class UITotemLogic : MonoBehaviour
{
    public Transform[] totems;

    int _closed;

    /// <summary>
    /// A random open totem, or -1 when none is left.
    /// </summary>
    public int GetRandomEyes()
    {
        return _closed < totems.Length ? Random.Range(_closed, totems.Length) : -1;
    }

    public Vector3 GetEyesPosition(int totem)
    {
        return totems[totem].Find("eyes").position;
    }

    public void HideNext(Vector3 pos)
    {
        if (_closed >= totems.Length) return;
        Transform totem = totems[_closed++];
        totem.Find("eyes").gameObject.SetActive(false);
        FxManager.PartFlyTo(totem.Find("key").gameObject, pos);
    }
}
