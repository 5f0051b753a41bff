/*
 * Sets the target's visibility once at start: shown while the saved current level is below the
 * roulette or chest unlock level.
 */
using UnityEngine;

public class UILockBtn : MonoBehaviour
{
	public GameObject target;
	public bool isRoulette;
	public bool isChest;
	
	void Awake() {
		if (target == null) target = gameObject;	
	}
	
	// Use this for initialization
	void Start () {
		int unlockLevel = int.MaxValue;
		
		// A false saved lock flag gives 0, which hides the target.
		if (isRoulette) unlockLevel = GameSave.GetData("roulettet_lock", true) ? Params.inst.unlockLevelRoulette : 0;
		else if (isChest) unlockLevel = GameSave.GetData("chest_lock", true) ? Params.inst.unlockLevelChest : 0;
		
		target.SetActive(GameSave.inst.currentLevel < unlockLevel);
	}
}
