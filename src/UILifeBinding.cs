/*
 * Shows unlim or life depending on GameSave.inst.IsUnlimitLife. Both are set at start, then the
 * flag is checked every frame and the objects change only when it flips.
 */
using UnityEngine;

public class UILifeBinding : MonoBehaviour 
{
    public GameObject unlim;
    public GameObject life;

    private bool last;

    void Start()
    {
        last = GameSave.inst.IsUnlimitLife();
        unlim.SetActive(last);
        life.SetActive(!last);
    }

    void LateUpdate()
    {
        bool newState = GameSave.inst.IsUnlimitLife();

        if (last != newState)
        {
            last = newState;
            Refresh();
        }
    }

    void Refresh()
    {
        unlim.SetActive(last);
        life.SetActive(!last);
    }
}
