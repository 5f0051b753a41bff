/*
 * Sets up the Sfinks mode: it resets the shared part counter so new SfinksPart jewels take
 * graphics from the first one, then swaps in its jewel and icon data. Each downed part is shown on
 * the UI by its graphic index, and OnDestroy puts the counter back to -1.
 */
using UnityEngine;

namespace Match3 {
	public class SfinksLogic : MonoBehaviour {

		private UISfinksLogic UILogic;

		private void Awake() {
			SfinksPart.nextIndex = 0;
			Spawner.inst.assets.SwapData("Jewel7", "JewelSfinks");
			Match3Logic logic = GetComponent<Match3Logic>();
			logic.jdLogic.OnDownEvent += OnDownJewel;
			ChangeIcon();
		}

		private void Start() {
			UILogic = FindObjectOfType<UISfinksLogic>();
		}

		private void ChangeIcon() {
			if(GameController.inst) {
				GameController.inst.GetComponent<Assets>().SwapData("SfinksIcon", "t_downElem");
			}
		}

		private void OnDestroy() {
			ChangeIcon();
			SfinksPart.nextIndex = -1;
		}

		private void OnDownJewel(Jewel jewel) {
			UILogic.ShowNext(jewel.transform.position, jewel.GetComponent<SfinksPart>().activeIndex);
		}

	}
}
