using UnityEngine;

/// <summary>
/// The totems beside the field: each open one can fire at the field.
/// </summary>
public class UITotemLogic : MonoBehaviour
{
    public Transform[] totems;

    public int GetRandomEyes()
    {
        return -1;
    }

    public Vector3 GetEyesPosition(int totem)
    {
        return totems[totem].position;
    }

    public void HideNext(Vector3 pos)
    {
    }
}
