/*
 * Each reset jewel shows the next graphic from a counter shared by all instances, clamped to the
 * last child.
 */
using UnityEngine;

namespace Match3 {
	public class SfinksPart : MonoBehaviour {
		public static int nextIndex = -1;

		[HideInInspector]
		public int activeIndex = 0;

		private void Reset() {
			Jewel jewel = GetComponent<Jewel>();
			Transform container = jewel.GetGraphics().transform;
			// E.g. with three children, the fourth reset asks for 3 and gets 2. At -1 no child
			// matches, so all are hidden and activeIndex is -1.
			ActiveChild(container, nextIndex++);
		}

		private void ActiveChild(Transform container, int index) {
			if(index >= container.childCount) {
				index = container.childCount - 1;
			}

			activeIndex = index;
			for(int i=0;i<container.childCount;i++) {
				container.GetChild(i).gameObject.SetActive(index == i);
			}
		}

	}
}
