/*
 * Runs the totem mode. After each player step that made combos, a random totem eye fires a laser
 * at a random valid jewel, and the hit destroys, freezes or converts it. A reused CompleteAction
 * sits in the match logic meanwhile so the game waits for the hit, and Damage marks it done.
 */
using UnityEngine;
using Fx;

namespace Match3 {
	public class TotemLogic : MonoBehaviour {
		private Match3Logic logic;

		private UITotemLogic ui;

		private int selectItr = -1;
		private int curTotem = -1;

		private bool _canStep = false;

		private CompleteAction stepAction = null;

		private void Awake() {
			Spawner.inst.assets.SwapData("Jewel7", "JewelKey");
			ChangeIcon();
			logic = GetComponent<Match3Logic>();
			stepAction = new CompleteAction(null);
		}

		private void Start() {
			ui = FindObjectOfType<UITotemLogic>();
			logic.jdLogic.OnDownEvent += OnDownJewel;
			logic.CompleteAllActionEvent.AddListener(OnCompleteAllActionHandler, 40);
			logic.OnStepEvent += OnStepHandler;
			logic.isDynamic = false;
		}

		private void OnDestroy() {
			ChangeIcon();
		}

		private void ChangeIcon() {
			if(GameController.inst) {
				Assets assets = GameController.inst.GetComponent<Assets>();
				if(assets) {
					assets.SwapData("TotemIcon", "t_downElem");
				}
			}
		}

		private void OnDownJewel(Jewel jewel) {
			ui.HideNext(jewel.transform.position);
		}

		private void EndGame() {
			enabled = false;
		}

		private void Pause(bool pause) {
			enabled = !pause;
		}

		private void ResumeGame() {
			enabled = true;
		}

		private void OnStepHandler() {
			_canStep = true;
		}


		private void OnCompleteAllActionHandler() {
			if(enabled && _canStep && logic.gf.analize.comboCount > 0) {
				// The action is marked incomplete before it is added, so the queue holds until
				// Damage runs. If no eye is available (-1), it is complete at once and no laser
				// fires.
				stepAction.isComplete = false;
				logic.AddAction(stepAction);

				// The argument is true only when there was exactly one combo.
				selectItr = logic.GetRandomValidJewelItr(logic.gf.analize.comboCount == 1);
				curTotem = ui.GetRandomEyes();
				stepAction.isComplete = curTotem == -1;
				if(curTotem != -1) {
					Vector3 totemPos = ui.GetEyesPosition(curTotem);
					Vector3 cellPos = logic.gf.GetJewel(selectItr).transform.position;
					FxManager.TotemLaser(curTotem, totemPos, cellPos, Damage);
					GameSfx.TotemStep();
				}
				_canStep = false;
			}
		}

		private void Damage() {
			stepAction.isComplete = true;
			// 0 destroys the jewel after 0.2 s, 1 adds a Freeze tile and 2 turns it into an Object
			// jewel. Any other value only sends the release event.
			switch(curTotem) {
				case 0:
					logic.DestroyJewel(selectItr, 0.2f);
					break;
				case 1:
					logic.gf.AddTile(selectItr, CellFlag.Freeze);
					break;
				case 2:
					logic.TurnJewelToJewel(selectItr, (int)JewelType.Object);
					break;
			}
			logic.SendEventReleaseCell(selectItr);
		}

	}
}
