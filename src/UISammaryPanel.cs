/*
 * Ends a level. Show records the result and shows the finish splash when every requirement is met,
 * or the lose panel otherwise. The button handlers replay the level, move to the next one, or go
 * back to the map or, after the last level is won, to the end comics.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISammaryPanel : MonoBehaviour
{
  public UILevelResultWin winPanel;
  public UILevelResultWin losePanel;

  public GameObject finishSplash;

  public Transform award;

  void Awake()
  {
    finishSplash.SetActive(false);
  }

  void ShowPanel()
  {
    int level = LevelManager.inst.selectLevel;

    if(Level.current.isCompleteAllReq)
    {
      int score = (int)GameStatistic.inst.GetStatValue("t_score");
      float time = GameStatistic.inst.GetStatValue("t_levelTime");
      int stars = LevelManager.inst.selectLevelData.GetStarsByScore(score);

      GameSave.inst.CompleteLevel(level, score, time, stars, (int)GameStatistic.inst.GetStatValue("t_money_used"));
      finishSplash.SetActive(true);

      var anim = finishSplash.GetComponentInChildren<Animator>();
      if(anim)
      {
        // Rebinding and evaluating once restarts the splash animation from its first frame each
        // time it is shown.
        anim.Rebind();
        anim.Update(0);
      }

      EndGameSound.inst.OnLevelComplete();
    }
    else
    {
      GameSave.inst.FailLevel(level, (int)GameStatistic.inst.GetStatValue("t_money_used"));
      losePanel.ShowSwap();
      EndGameSound.inst.OnLevelFail();
    }
  }

  public void Show()
  {
    if (gameObject == null)
      return;
    GameUI.current.SocialPanel.Show();
    ShowPanel();
  }

  public void OnReplayClick()
  {
    var canPlayLevel = UnlockMobile.TryPlayLevel(LevelManager.inst.selectLevel);
    if (canPlayLevel == false)
    {
      return;
    }
    ReplayLevel();
  }

  public void ReplayLevel()
  {
    if (GameSave.inst.canPlay)
    {
      int countLoseInSteak = GameSave.inst.GetResultLevelData(LevelManager.inst.selectLevel).tc;

      // When tc is a multiple of 3 (0, 3, 6, ...) and start bonuses are available, the bonus tip
      // panel opens instead of a restart, returning before the lose panel is hidden.
      if(countLoseInSteak % 3 == 0 && ItemManager.inst.IsHaveOrCanBuyStartBonuses())
      {
        var panel = PanelManager.GetPanel("TipBonusPanel");
        if(panel)
        {
          panel.ShowSwap();
          return;
        }
      }
      else
      {
        GameController.GotoGame();
      }
    }
    else
    {
      // Without a playable life the map is opened with the lives-out flag set.
      MapUI.isLifesOut = true;
      GameController.GotoMap();
    }

    losePanel.Hide();
  }

  public void OnNextClick()
  {
    // Clamped to the last level index, e.g. with 20 levels a selectLevel of 19 stays 19.
    MapUI.startSelectLevel = Mathf.Clamp(LevelManager.inst.selectLevel + 1, 0, LevelManager.inst.countLevels - 1);
    MapUI.lastCurrentLevel = MapUI.startSelectLevel;
    OnCloseClick();
  }

  public void OnCloseClick()
  {
    winPanel.Hide();
    losePanel.Hide();

    bool isLastLevel = LevelManager.inst.selectLevel >= LevelManager.inst.countLevels - 1;
    if(Level.current.isCompleteAllReq && isLastLevel)
    {
      MapUI.startSelectLevel = -1;
      GameController.GotoEndComics();
    }
    else
    {
      GameController.GotoMap();
    }
  }
}
