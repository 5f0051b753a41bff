using System.Collections;
using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Applies the start bonuses chosen on the start level panel once the level starts, each for
    /// one item: Steps adds steps, Bomb turns a random jewel into a bomb, Firework into a line bonus.
    /// </summary>
    public class StartBonusLogic : MonoBehaviour {
        public int steps = 5;
        public float delay = 0.5f;

        IEnumerator Start() {
            // after the bonuses' own Start
            yield return null;
            UIMigrateBonuses migrate = UIMigrateBonuses.inst;
            Match3Logic logic = GetComponent<Match3Logic>();
            float time = 0;
            foreach(UIStartBonus bonus in migrate ? migrate.GetComponentsInChildren<UIStartBonus>() : new UIStartBonus[0]) {
                ItemManager.ItemType type = bonus.itemType;
                if(ItemManager.inst.GetCount(type) <= 0)
                    continue;
                ItemManager.inst.AddItem(type, -1);
                migrate.Apply(type, time += delay);
                int itr = logic.GetRandomValidJewelItr(false, true);
                if(type == ItemManager.ItemType.Steps) {
                    Level.current.stepsReq.needVal += steps;
                    Level.current.stepsReq.Refresh();
                } else if(itr >= 0) {
                    logic.TurnJewelInBonus(itr, type == ItemManager.ItemType.Bomb ? BonusType.Bomb : Random.value < 0.5f ? BonusType.HLine : BonusType.VLine, true);
                }
            }
        }
    }
}
