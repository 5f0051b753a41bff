/*
 * Enables only the mods entry whose index equals the current mode, read from the running level or,
 * with no level, from the selected level data. Mix6 shares the Emptiness entry, and null entries
 * are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameMode : MonoBehaviour
{
    public GameObject[] mods;

	public void Start () 
    {
        int curMode = -1;

        if (Level.current != null)
        {
            curMode = (int) Level.current.levelMode;
        }
        else
        {
            curMode = LevelManager.inst.selectLevelData.mode;
        }

        if (curMode == (int)GameMode.Mix6)
        {
            curMode = (int)GameMode.Emptiness;
        }

        for (int i = 0; i < mods.Length; i++)
        {
            GameObject mod = mods[i];
            if (mod)
            {
                mod.SetActive( i == curMode );
            }
        }
	}
	
}
