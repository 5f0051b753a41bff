/*
 * Shows the win result for a level. On show it reads how many times the selected level has been
 * completed to get a first-time reward, and a positive reward is shown in place of the score. When
 * stars exist the score counts up from zero through a UICounterFx, and earned stars appear one by
 * one through delayed ShowStar calls. On hide a visible reward count is handed to the migrate
 * panel.
 */
using UnityEngine;

using I2.Loc;
using UnityEngine.UI;
using Fx;

public class UILevelResultWin : UIBasePanel 
{
    [SerializeField] Text scoreText;
    [SerializeField] Text levelText;

    [SerializeField] Transform stars;
    [SerializeField] Text rewardCountText;

    public float showStarsDelay;
    public float showStarBetweenDelay = 0.5f;
    int curStar;


    protected override void OnShow()
    {
        base.OnShow();

        // cc is reduced by one before it goes to GetFirstRewardCount, so a cc of 1 gives 0.
        int completeCount = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).cc - 1;
        int reward  = LevelManager.inst.selectLevelData.GetFirstRewardCount(completeCount);

        if (rewardCountText)
        {
            rewardCountText.transform.parent.gameObject.SetActive(reward > 0);
            rewardCountText.text = reward.ToString();
        }

        if (scoreText)
        {
            // The score and reward blocks exclude each other, so a reward of 0 shows the score.
            scoreText.transform.parent.gameObject.SetActive(reward <= 0);
        }

        levelText.text = string.Format(ScriptLocalization.Get(levelText.GetComponent<Localize>().Term), 
                                        LevelManager.inst.selectLevel + 1);
        
        int curScore = (int)GameStatistic.inst.GetStatValue("t_score");

        // Обвновляем по эффекту
        if (scoreText && scoreText.gameObject.activeInHierarchy)
        {
            // Простые диалоги без звезд обновляются мгновенно...
            if (stars != null)
            {
                scoreText.text = "0";
                // Animates the score from 0 to curScore over 1 second through the "AddEffect"
                // message.
                scoreText.SendMessage("AddEffect", new UICounterFx(scoreText, 1f, curScore));
            }
            else
            {
                scoreText.text = curScore.ToString();
            }
        }

        // Включаем кол-во полученных звезд
        if (stars != null)
        {
            int levelStars = LevelManager.inst.selectLevelData.GetStarsByScore(curScore);
            curStar = 0;
            
            for (int i = 0; i < stars.childCount; i++)
            {
                stars.GetChild(i).gameObject.SetActive(false);
                if (i < levelStars)
                {
                    // включаем звезду через N секунд с анимкой
                    Invoke("ShowStar", showStarsDelay + showStarBetweenDelay * i);
                }
            }
        }
    }


    protected override void OnKeyBack()
    {
        GameUI.current.SummaryPanel.OnCloseClick();
    }


    protected override void OnHide()
    {
        base.OnHide();
        if(rewardCountText && rewardCountText.gameObject.activeInHierarchy)
        {
            UIMigrateRewardPanel.inst.MoveFrom(rewardCountText.transform.parent, rewardCountText.text);
        }
    }

    /// <summary>
    /// Each Invoke lights the next child in order through curStar, which OnShow resets to 0.
    /// </summary>
    void ShowStar()
    {
        GameSfx.GetStar();
        stars.GetChild(curStar).gameObject.SetActive(true);
        curStar++;
    }

    public void OnClickCloseBtn()
    {
        // открываем карту
        GameController.GotoMap();
    }


}
