/*
 * Runs a level where a single rock jewel descends its column on a rope. Start finds the rock. Each
 * frame the UI rope is aimed and stretched to it, its progress goes to the UI, and one statistic
 * is sent once it sits in a bottom cell. Game end and resume events turn the component off and on,
 * which stops and restarts Update.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3 {
	public class RockLogic : MonoBehaviour {
		private UIRockLogic ui;
		private Transform rock;
		private float top;
		private float down;

		private Match3Logic logic;

		private bool isFinish = false;

		private void Awake() {
			Spawner.inst.assets.SwapData("Jewel7", "JewelRock");

			logic = GetComponent<Match3Logic>();
			logic.jdLogic.needArrow = false;

			ChangeIcon();

			logic.ResumeGameEvent += ResumeGameEvent;
			logic.EndGameEvent += EndGameEvent;
			logic.FallJewelEvent += OnFallJewelHandler;
		}

		private void EndGameEvent() {
			enabled = false;
		}

		private void ResumeGameEvent() {
			enabled = true;
		}

		private void OnDestroy() {
			ChangeIcon();
		}

		private void ChangeIcon() {
			if(GameController.inst) {
				GameController.inst.GetComponent<Assets>().SwapData("RockIcon", "t_downElem");
			}
		}

		private void Start() {
			ui = FindObjectOfType<UIRockLogic>();
			logic.jdLogic.isActive = false;

			GameField gf = GetComponent<GameField>();
			List<int> items = gf.field.GetIndexesByType((int)JewelType.Custom);
			// Unless there is exactly one Custom jewel, rock stays null and Update does nothing.
			// top and down are the y of the top and bottom cells of the rock's column.
			if(items.Count == 1) {
				rock = gf.GetJewel(items[0]).transform;
				Index temp = gf.field.ItrToIndex(items[0]);
				temp = gf.algorithm.GetTopCell(temp.i);
				top = gf.IndexToWorldPoint(temp).y;
				temp = gf.algorithm.GetBottomCell(temp.i);
				down = gf.IndexToWorldPoint(temp).y;
			}
		}

		private void OnFallJewelHandler(int itr) {
			Jewel jewel = logic.gf.GetJewel(itr);
			if(jewel && jewel.type == (int)JewelType.Custom) {
				GameSfx.RopeSqueak();
			}
		}
        
		private void Update() {
			if(rock) {
				// The rope attaches 0.45 of a cell above the rock's centre.
				Vector3 attachPoint = rock.position + Vector3.up * GameField.cellSize * 0.45f;
				Vector3 offset = (ui.rope.position - attachPoint);
				Vector3 curr = ui.rope.localEulerAngles;
				// Turns the rope so its local up axis points from the attach point toward the
				// rope. With the rock straight below, offset is (0, d), Atan2 gives 90 and z
				// becomes 0.
				curr.z = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - 90;
				ui.rope.localEulerAngles = curr;

				Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, attachPoint);
				Vector2 localPoint;
				// Stretches the rope to the attach point's distance inside the UI rect, only when
				// the point converts.
				if(RectTransformUtility.ScreenPointToLocalPointInRectangle(ui.transform as RectTransform, screenPoint, Camera.main, out localPoint)) {
					Vector2 offset2 = (localPoint - ui.rope.anchoredPosition);
					ui.rope.sizeDelta = new Vector2(ui.rope.sizeDelta.x, offset2.magnitude);
				}

				// Progress runs from 0 at top to 1 at down; e.g. top 5, down -3, rock at 1 gives
				// (1 - 5) / (-8) = 0.5.
				ui.SetHeaght((rock.localPosition.y - top) / (down - top));

				// isFinish limits the statistic to a single send.
				if(!isFinish) {
					if(logic.algorithm.IsBottomCell(logic.gf.WorldPointToIndex(rock.transform.localPosition))) {
						GameStatistic.SendVar(StatID.DownElem, 1);
						isFinish = true;
					}
				}
			}
		}

	}
}
