/*
 * Sets up the pyramid mode by swapping the spawner's Jewel7 data and the downed-element icon, then
 * reacts to jewel-drop events. Start hands the spawn limit and part to the UI, spawns mark the
 * last piece, and downs show each piece on the UI.
 */
using UnityEngine;

namespace Match3 {
	public class PyramidLogic : MonoBehaviour {
		private UIPyramid UIPyramid;
		private Match3Logic logic;

		public float part = 1f;

		private void Awake() {
			Spawner.inst.assets.SwapData("Jewel7", "PyramidPart");
			logic = GetComponent<Match3Logic>();
			logic.jdLogic.OnDownEvent += OnDownJewel;
			logic.jdLogic.OnSpawnEvent += OnSpawnJewel;
			ChangeIcon();
		}

		private void ChangeIcon() {
			if(GameController.inst) {
				GameController.inst.GetComponent<Assets>().SwapData("PyramidIcon", "t_downElem");
			}
		}

		private void OnDestroy() {
			ChangeIcon();
		}

		private void Start() {
			UIPyramid = FindObjectOfType<UIPyramid>();
			UIPyramid.Init(logic.jdLogic.maxNumSpawn, part);
		}

		private void OnSpawnJewel(Jewel jewel) {
			// Only with part at 1 does the jewel spawned at the spawn limit get the last-piece
			// graphic; OnDownJewel later checks that flag.
			if(part == 1f) {
				if(logic.jdLogic.isMaxSpawn) {
					jewel.GetComponent<PyramidPart>().SetLastGr();
				}
			}
		}

		private void OnDownJewel(Jewel jewel) {
			GameSfx.PyramidPart();
			if(jewel.GetComponent<PyramidPart>().isLast) {
				UIPyramid.ShowLast(jewel.transform.position);
			} else {
				UIPyramid.ShowNext(jewel.transform.position, jewel.GetComponentInChildren<SpriteRenderer>().sprite);
			}
		}

	}
}
