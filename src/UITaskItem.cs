/*
 * One goal entry: shows the needed amount, converted to a score through the level's star
 * thresholds for "t_stars", and toggles done/fail markers when both are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskItem : MonoBehaviour
{
    public Image icon;
    public Text num;
    
    public GameObject done;
    public GameObject fail;

    public void Init(string statName, int need, bool isDone)
    {   num.text = need.ToString();
        if (statName == "t_stars")
        { 
            num.text = LevelManager.inst.selectLevelData.GetScoreByStars(need).ToString();
        }
        if(done != null && fail != null)
        {
            done.SetActive(isDone);
            fail.SetActive(!isDone);
        }
    }
}
