/*
 * Picks which child graphic a pyramid-piece jewel shows: a random one on Reset, or the reserved
 * one through SetLastGr.
 */
using UnityEngine;

namespace Match3 {
	public class PyramidPart : MonoBehaviour {
		[HideInInspector]
		public bool isLast = false;
		private int partCount = 0;

		private void Awake() {
			Jewel jewel = GetComponent<Jewel>();
			Transform container = jewel.GetGraphics().transform;
			// Counts every child but the last, and ActiveChild toggles only children below this
			// count, so the final child is never switched.
			partCount = container.childCount - 1;
		}

		private void Reset(){
			isLast = false;
			SetRandomGr();
		}

		public void SetLastGr() {
			isLast = true;
			Jewel jewel = GetComponent<Jewel>();
			Transform container = jewel.GetGraphics().transform;
			ActiveChild(container, partCount - 1);
		}

		private void SetRandomGr() {
			Jewel jewel = GetComponent<Jewel>();
			Transform container = jewel.GetGraphics().transform;
			// The int Range excludes its upper bound, so this picks from 0 to partCount - 2,
			// leaving partCount - 1 to SetLastGr.
			int index = Random.Range(0, partCount - 1);
			ActiveChild(container, index);
		}

		private void ActiveChild(Transform container, int index) {
			for(int i=0;i<partCount;i++) {
				container.GetChild(i).gameObject.SetActive(index == i);
			}
		}

	}
}
