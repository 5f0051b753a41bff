/*
 * Shows a reward count that flies in and survives into the next scene. MoveFrom fills the text and
 * slides its parent holder in from a world object's screen point. After a scene load, a
 * still-visible holder is passed to the player panel's reward effect on the map, or hidden in any
 * other scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIMigrateRewardPanel : MonoBehaviour
{
	private static UIMigrateRewardPanel _inst;
	public static UIMigrateRewardPanel inst {
		get {
			if(_inst == null)
			{
				_inst = FindObjectOfType<UIMigrateRewardPanel>();
			}
			return _inst;
		}
	}

	public Text rewardText;

	GameObject _trObj;

	void Awake()
	{
		// Only the first instance sets the holder and subscribes to sceneLoaded.
		if (_inst != null && _inst != this)
			return;

		_inst = this;
		_trObj = rewardText.transform.parent.gameObject;
		_trObj.SetActive(false);
		
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void MoveFrom(Transform from, string txtCount)
	{
		rewardText.text = txtCount;

		var fromPos = RectTransformUtility.WorldToScreenPoint(Camera.main, from.position);
		var tr = _trObj.transform;

		tr.gameObject.SetActive(true);

		var ef = Fx.FxManager.GetEffectProc(tr.gameObject);
		ef.DoneEffects();
		ef.AddEffect(new Fx.FxMove(tr.gameObject, 0.5f)
		{
			from = fromPos,
			to = tr.position,
			transitionFunction = Fx.Transitions.easeOut,
			isNext = true
		});
		ef.UpdateEffects(0);
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (_trObj.activeSelf == false)
			return;

		if (GameController.currentSceneName == "Map")
		{
			Invoke("AddRewardFx", 0.3f);
		}
		else
		{
			_trObj.SetActive(false);
		}
	}

	void AddRewardFx()
	{
		// rewardText must hold an integer here, since it becomes the money amount.
		UIPlayerPanel.current.AddRewardFx(_trObj.transform, int.Parse(rewardText.text), true);
		_trObj.SetActive(false);
	}
}
