using UnityEngine;

namespace Match3 {
    /// <summary>
    /// A jewel on the field; its object comes from the Spawner pool and goes back there.
    /// </summary>
    public class Jewel : MonoBehaviour {
        public int type;
        public BonusType bonusType = BonusType.None;
        public bool isSpecial;
        public bool isDestroy;

        public bool isBonus {
            get { return bonusType != BonusType.None; }
        }

        public GameObject GetGraphics() {
            return transform.childCount > 0 ? transform.GetChild(0).gameObject : gameObject;
        }

        public void Release() {
            Spawner.Release(gameObject);
        }
    }
}
