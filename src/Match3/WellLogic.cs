/*
 * Runs a level where a single rock jewel sinks in a well on a rope. Start finds the rock and its
 * depth range. Each frame the UI rope is aimed and stretched to it, its progress goes to the UI,
 * and one statistic is sent once it reaches a bottom cell. Game end and resume events disable and
 * re-enable the component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3 {
	public class WellLogic : MonoBehaviour {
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
				Assets assets = GameController.inst.GetComponent<Assets>();
				if(assets) {
					assets.SwapData("WellIcon", "t_downElem");
				}
			}
		}

		private void Start() {
			ui = FindObjectOfType<UIRockLogic>();
			logic.jdLogic.isActive = false;

			GameField gf = GetComponent<GameField>();
			List<int> items = gf.field.GetIndexesByType((int)JewelType.Custom);
			// Unless there is exactly one Custom jewel, rock stays null and Update does nothing.
			// top is the y of the rock's starting cell; down is the y of the same column at row
			// gf.field.rows.
			if(items.Count == 1) {
				rock = gf.GetJewel(items[0]).transform;
				Index temp = gf.field.ItrToIndex(items[0]);
				top = gf.IndexToWorldPoint(temp).y;
				temp.j = gf.field.rows;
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
				Vector3 attachPoint = rock.position + Vector3.up * GameField.cellSize * 0.45f;
				Vector3 offset = (ui.rope.position - attachPoint);
				Vector3 curr = ui.rope.localEulerAngles;
				// Rotates the rope's up axis toward the offset; a rock directly below gives Atan2
				// 90 and z 0.
				curr.z = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - 90;
				ui.rope.localEulerAngles = curr;

				Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, attachPoint);
				Vector2 localPoint;
				// Stretches the rope to the attach point's distance in the UI rect, only when the
				// point converts.
				if(RectTransformUtility.ScreenPointToLocalPointInRectangle(ui.transform as RectTransform, screenPoint, Camera.main, out localPoint)) {
					Vector2 offset2 = (localPoint - ui.rope.anchoredPosition);
					ui.rope.sizeDelta = new Vector2(ui.rope.sizeDelta.x, offset2.magnitude);
				}

				// Progress is 0 at the start row and 1 at down; e.g. top 4, down -4, rock at 0
				// gives 0.5.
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
