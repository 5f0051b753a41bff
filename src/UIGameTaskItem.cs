/*
 * Displays one row of the task list. Init picks an animator controller by reward flag and fills
 * the icon and localized description, then Refresh sets the completion mark, progress, level
 * number and reward widgets from the stored TaskData. Toggling the row focuses the map on a level
 * and may open a redirect panel. The receive button grants the reward and plays "complete";
 * Anim_TaskComplete destroys the row and hides the task panel. The task panel calls CompleteAnim
 * to light the checkmark of a task that was just finished.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGameTaskItem : MonoBehaviour 
{
	public Image icon;
	public Text description;

    // если задача на уровень, то маркируем ее как выполнено
	public GameObject completeState;
	public Text progress;
    public Text levelNumText;
    
    public LayoutElement layoutElement;

    public GameObject rewardObj;
    public Image rewardIcon;
    public Button rewardGetBtn;
    public Text rewardTileText;
    public Text rewardCountText;
	public RuntimeAnimatorController rewardController;
	public RuntimeAnimatorController normalController;

	/// <summary>
	/// Taken from this object in Awake unless it was assigned in the inspector.
	/// </summary>
	private Animator _animator;
	
    [SerializeField] private Toggle _toggle;
    
    private GameTaskManager.TaskData _data;

    /// <summary>
    /// Can run twice, once from Init and once from Unity; the null checks keep the second call from
    /// redoing the lookups.
    /// </summary>
    private void Awake()
    {
        if (_animator == null)
        {
            _animator = this.GetComponent<Animator>();
        }

        if (_toggle == null)
        {
            _toggle = this.GetComponent<Toggle>();
        }
    }

    /// <summary>
    /// Resets the toggle. If the checkmark is already showing, it fast-forwards the "anim" clip by
    /// stepping the animator with Time.maximumDeltaTime until normalized time reaches 1, so a
    /// re-shown row shows the finished checkmark instead of replaying it.
    /// </summary>
    void OnEnable()
    {
        // если на панели сразу показалась анимация, то перемаркируем анимацию
        if (_toggle)
        {
            _toggle.isOn = false;
        }

        if (completeState && completeState.activeSelf)
        {
            // зануляем анимации
            completeState.SetActive(true);
            var anim = completeState.GetComponent<Animator>();

            if (anim)
            {
                anim.Play("anim");
                var animState = anim.GetCurrentAnimatorStateInfo(0);
                do
                {
                    anim.Update(Time.maximumDeltaTime);
                    animState = anim.GetCurrentAnimatorStateInfo(0);
                }
                while (animState.normalizedTime < 1.0f);
            }
        }
    }
    
    /// <summary>
    /// инитим все поля в зависимости от данных таска 
    /// </summary>
    public void Init(GameTaskManager.TaskData data)
    {
        // The clone from Instantiate is still inactive, so Unity has not called Awake yet; calling
        // it here sets _animator before the controller is chosen.
        Awake();

		// тип анимацию в зависимости от награды или нет
		if(_animator)
		{
            if(data.isReward)
            {
                _animator.runtimeAnimatorController = rewardController;
            }
            else
            {
                _animator.runtimeAnimatorController = normalController;
            }
        }
        
		
        // включается все

        this.gameObject.SetActive(true);

        _data = data;
        
        // общие для всех
        icon.sprite = _data.icon;
        // Resets the row height to its minimum each time the row is filled.
        layoutElement.preferredHeight = layoutElement.minHeight;

        // текст
        var loc = description.GetComponent<I2.Loc.Localize>();
        if (loc)
        {
            loc.Term = data.descr;
            // The localized term is a format string whose {0} and {1} receive 1-based level
            // numbers, so level 4 and levelEnd 9 display as 5 and 10.
            description.text = string.Format(I2.Loc.ScriptLocalization.Get(loc.Term), _data.level + 1, _data.levelEnd + 1);
        }
        else
        {
            description.text = data.descr;
        }

        Refresh();
    }

    public void Refresh()
    {
        // включение чекмарка о выполнении
        if (completeState)
        {
            completeState.SetActive(_data.isComplete);
        }

        if (progress)
        {
            if (_data.isStatTask)
            {
                // Shown as current over needed, e.g. "3/10".
                progress.text = string.Format("{0}/{1}", _data.curValue, _data.needValue);
            }
            else
            {
                progress.gameObject.SetActive(false);
            }
        }
        
        // номер уровня в таске
        if (levelNumText)
        {
            levelNumText.gameObject.SetActive(_data.unique);
            // Shown on screen as a 1-based number; the text is set even when the object is hidden.
            levelNumText.text = (_data.level + 1).ToString();
        }

        // активит репорт
        if (rewardObj)
        {
            rewardObj.SetActive(_data.isReward);
        }
    
        if(_data.isReward)
        {
            if(rewardIcon)
            {
                // The sprite name is the reward type name plus "_icon", so Coins looks up
                // "Coins_icon".
                rewardIcon.sprite = GameController.assets.GetSprite(_data.rewardType + "_icon");
            }

            if(rewardGetBtn)
            {
                // Only one of the get button or the reward tile text shows, depending on
                // canReceive.
                rewardGetBtn.gameObject.SetActive(_data.canReceive);
            }
            
            if(rewardTileText)
            {
                rewardTileText.gameObject.SetActive(!_data.canReceive);
            }

            if(rewardCountText)
            {
                if(_data.rewardType == RewardType.Coins)
                {
                    rewardCountText.text = _data.rewardNum.ToString();
                }
                else
                {
                    // Coins show a plain count; every other reward type gets a "+" prefix, e.g.
                    // "+3".
                    rewardCountText.text = "+" + _data.rewardNum;
                }
            }
        }
    }


	#region UI callback
    /// <summary>
    /// Drives the animator "IsOn" bool. It clears the map focus with -1 when the group has no
    /// toggle on or the task is complete. Otherwise, when the row is switched on, it focuses a
    /// level and opens the redirect panel if one is named.
    /// </summary>
    public void OnValueChanged(bool value)
    {
        // настраиваем анимацию
        if (_animator)
        {
            _animator.SetBool("IsOn", value);
        }
        
        if (!value)
        {
            if(!_toggle.group.AnyTogglesOn())
            {
                MapUI.current.TaskSelectLevel(-1);
            }
        }

        if (_data.isComplete)
        {
            MapUI.current.TaskSelectLevel(-1);
        }
        else if (value)
        {
            if(_data.levelEnd >= 0)
            {
                // For a range task the focus is the current level clamped into [level, levelEnd].
                // With level 3 and levelEnd 7, current level 10 gives a focus of 7, and current
                // level 1 gives 3.
                int needFocus = GameSave.inst.currentLevel;

                if(_data.level >= needFocus)
                {
                    needFocus = _data.level;
                }
                else if(_data.levelEnd < needFocus)
                {
                    needFocus = _data.levelEnd;
                }

                MapUI.current.TaskSelectLevel(needFocus);
            }
            else
            {
                // A negative levelEnd means the task targets the single level data.level.
                MapUI.current.TaskSelectLevel(_data.level);
            }
            
            
            // отображаем редиректс по клику

            if (!string.IsNullOrEmpty(_data.redirect))
            {
                UIBasePanel panel = PanelManager.GetPanel(_data.redirect);
                if (panel)
                {
                    panel.ShowQueue();
                }
            }
        }
    }


	/// <summary>
	/// Asks GameTaskManager to grant the reward, then plays "complete". Coin, unlock and life
	/// rewards fly from the icon into the player panel and the icon's parent is hidden. Booster
	/// rewards open the unlock panel at the button position after 0.5 s. None does nothing further.
	/// </summary>
	public void OnClickReciveBtn()
	{
		GameTaskManager.inst.ReciveReward(_data);

        switch(_data.rewardType)
        {
            case RewardType.None : 
            break;             

            case RewardType.Coins:
            case RewardType.UnlockChest:
            case RewardType.UnlockRoulette:
            case RewardType.Life:
            case RewardType.LifeUnlim:
            {
                Anim_PlayComplete();
                UIPlayerPanel.current.AddRewardFx(rewardIcon.transform.parent, _data.rewardNum, false);
                rewardIcon.transform.parent.gameObject.SetActive(false);
            } break;

            case RewardType.Steps:
            case RewardType.Twist:
            case RewardType.Mix:
            case RewardType.Firework:
            case RewardType.Del: 
            case RewardType.Broom:
            case RewardType.Boer:
            case RewardType.Bomb:
            case RewardType.FireworkGame:
            {
                
                Anim_PlayComplete();

                UIUnlockBonusPanel.inst.SetPivot(rewardGetBtn.transform.position);
                ProcessDelay.Cell<RewardType>(UIUnlockBonusPanel.inst.ShowUnlock, 0.5f, _data.rewardType);
            } break;
        }
    }

    void Anim_PlayComplete()
    {
        if (_animator)
        {
            _animator.Play("complete");
        }
    }

    /// <summary>
    /// Destroy takes effect only at frame end, so the switch below still runs with _data. With a
    /// pending task completion, coin, unlock and life rewards hide the panel. Booster rewards
    /// always hide it, and with a pending completion they first clear canNexLevelFx so OnHide skips
    /// the new-level check.
    /// </summary>
    void Anim_TaskComplete()
    {
        Destroy(gameObject);

        switch(_data.rewardType)
        {
            case RewardType.None : 
            break;

            case RewardType.Coins:
            case RewardType.UnlockChest:
            case RewardType.UnlockRoulette:
            case RewardType.Life:
            case RewardType.LifeUnlim :
            {
                if (GameTaskManager.inst.taskComplete != null)
                {
                    UIGameTaskPanel.inst.Hide();
                }
            }break;
            
            case RewardType.Steps:
            case RewardType.Twist:
            case RewardType.Mix:
            case RewardType.Firework:
            case RewardType.Del: 
            case RewardType.Broom:
            case RewardType.Boer:
            case RewardType.Bomb:
            case RewardType.FireworkGame:
            {
                if (GameTaskManager.inst.taskComplete != null)
                {
                    UIGameTaskPanel.canNexLevelFx = false;
                }
                UIGameTaskPanel.inst.Hide();
            } break;
        }
    }

	
	#endregion
    // проигрывает анимацию галочки через немного времени 
    public void CompleteAnim()
    {
        StartCoroutine(_CompleteAnim());
    }

    /// <summary>
    /// After 0.3 s turns the toggle on and plays the checkmark's "anim" clip from its start.
    /// </summary>
    IEnumerator _CompleteAnim()
    {
        yield return new WaitForSeconds(0.3f);

        if (_toggle)
        {
            _toggle.isOn = true;
        }
        
        completeState.SetActive(true);
        var anim = completeState.GetComponent<Animator>();
        if (anim)
        {
            anim.Play("anim");
        }
    }

}
