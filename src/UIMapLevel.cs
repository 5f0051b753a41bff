/*
 * Drives one map level button. SetLevelIndex resets it to the locked look, mirrors the avatar
 * holder and registers its position with MapUI. It then uses the saved result to show stars or the
 * current marker and to decide whether the button can be clicked. A level saved as newly unlocked
 * stays locked and waits for MapUI's new-level event, which scrolls the map and, after delays,
 * plays the unlock effect and animation before enabling the button. The friend avatar is refreshed
 * on social login and logout.
 */
using UnityEngine;
using Exp;
using UnityEngine.UI;
using Fx;

[ExecuteInEditMode]
public class UIMapLevel : MonoBehaviour 
{
	public GameObject current;
	
	public GameObject disabled;
	
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	
	public GameObject shane;
	
	public GameObject reward;
	
	public Text numLabel;
	
	public bool enabledLevel;
	
	public Image playerAvatar;
	
	[HideInInspector]
	public int indexLevel = -1;
	
	void Start()
	{
		if(SocialManager.inst)
		{
			SocialManager.inst.OnLogin += RefreshSocial;
			SocialManager.inst.OnLogout += RefreshSocial;
		}
	}
	
	void OnDestroy()
	{
		if(SocialManager.inst)
		{
			SocialManager.inst.OnLogin -= RefreshSocial;
			SocialManager.inst.OnLogout -= RefreshSocial;
		}
	}
	
	void RefreshSocial()
	{
		if(SocialManager.inst)
		{
			SocialManager.SocialUserData ud = SocialManager.inst.GetPlayerData(indexLevel);
			playerAvatar.transform.parent.gameObject.SetActive(ud != null);
			if(ud != null)
			{
				playerAvatar.sprite = ud.photo;
			}
		}
	}
	
	public void SetLevelIndex(int index)
	{
		indexLevel = index;
		enabledLevel = false;
		
		disabled.SetActive(true);
		current.SetActive(false);
		
		star1.SetActive(false);
		star2.SetActive(false);
		star3.SetActive(false);
		
		shane.SetActive(false);
		
		reward.SetActive(false);
		
		Transform parPlyer = playerAvatar.transform.parent;
		Vector2 newPos = parPlyer.localPosition;
		// The holder moves to the side opposite the button: with the button at x 120, a holder at
		// x 80 becomes -80.
		if(transform.localPosition.x > 0)
			newPos.x = -Mathf.Abs(newPos.x);
		else 
			newPos.x = Mathf.Abs(newPos.x);
		parPlyer.localPosition = newPos;
		parPlyer.gameObject.SetActive(false);
		
		RefreshSocial();
		
		MapUI.current.AddPosLevel(index, ((RectTransform)transform).anchoredPosition + ((RectTransform)transform.parent).anchoredPosition);
		if(MapUI.lastCurrentLevel == index)
		{
			MapUI.current.RePosByCurLevel(index, false, false);
		}
		
		// Indexes past countLevels show only their number and stay disabled.
		if(indexLevel >= LevelManager.inst.countLevels)
		{
			numLabel.text = (indexLevel + 1).ToString();
			return;
		}
		
		numLabel.text = (indexLevel + 1).ToString();
		
		
		bool isCur = GameSave.inst.currentLevel == indexLevel;
		
		GameSave.LevelResultData rep = GameSave.inst.GetResultLevelData(indexLevel);
		bool isPassed = rep.cc > 0;
		
		if(isPassed)
		{
			disabled.SetActive(false);
			
			// A passed level with a star count outside 1 to 3 shows the current marker instead.
			switch(rep.st)
			{
			case 1:
				star1.SetActive(true);
				break;
			case 2:
				star2.SetActive(true);
				break;
			case 3:
				star3.SetActive(true);
				break;
			default:
				current.SetActive(true);
				break;
			}
		}
		
		// The newly unlocked level is not shown as current yet; OnNewLevel reveals it later.
		if(isCur && GameSave.inst.newLevelIndex == index)
			isCur = false;
		
		if(isCur)
		{
			disabled.SetActive(false);
			shane.SetActive(true);
			current.SetActive(true);
		}
		
		enabledLevel = isPassed || isCur;
		
		if(GameSave.inst.newLevelIndex == index)
			MapUI.current.OnNewLevelTriger += OnNewLevel;
	}
	
	void OnNewLevel(int level)
	{
		if(indexLevel != level) return;
		
		MapUI.lastCurrentLevel = level;
		MapUI.current.RePosByCurLevel(indexLevel, true, false);
		
		ProcessDelay.Cell(ShowFxUnlock, Params.inst.newLevelFxDelay);
	}
	
	void ShowFxUnlock()
	{
		shane.SetActive(true);
		
		GameObject effectPrefab = GameController.assets.GetPrefab("NewLevelFx");
		GameObject effect = Instantiate(effectPrefab, transform, false);
		
		effect.transform.localPosition = Vector3.up * 45;
		Destroy(effect, 4);
		
		// 1.66 s is used when there is no Animator; otherwise Update(0) enters the unlock state so
		// its clip length can be read.
		float delay = 1.66f;
		Animator an = disabled.GetComponent<Animator>();
		if(an)
		{
			an.enabled = true;
			an.Play("unlock");
			an.Update(0);
			delay = an.GetCurrentAnimatorStateInfo(0).length;
		}
		
		ProcessDelay.Cell(OnCompleteFxUnlock, delay);
	}
	
	void OnCompleteFxUnlock()
	{
		enabledLevel = true;
		
		disabled.SetActive(false);
		current.SetActive(true);
	}
	
	/// <summary>
	/// Clicks are ignored until the level is passed, current or unlocked by the effect.
	/// </summary>
	public void OnClick()
	{
		if(enabledLevel)
		{
			MapUI.current.SelectLevel(indexLevel, transform);
			MapUI.current.taskPanel.Hide();
		}
	}
}
