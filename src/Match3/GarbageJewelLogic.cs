/*
 * Decides whether a spawned cell becomes garbage and which of two garbage types it gets. The
 * constructor copies the level's settings, then RefreshComplexity lowers the chance as saved tries
 * grow; GetRandomGarbage returns a JewelType value or -1.
 */
using UnityEngine;
using Match3;

namespace Match3 {
    public class GarbageJewelLogic {
        private float _chance;
        private float _chamceMin;
        private float _randTwo = 0.5f;
        public float maxPercent = 0.3f;

        public GarbageJewelLogic(LevelManager.GarbageElemData def) {
            _chance = def.chance;
            _randTwo = def.randTwo;
            maxPercent = def.max_per;
            _chamceMin = def.min_ch;
            RefreshComplexity();
        }

        private void RefreshComplexity() {
            var lvlData = LevelManager.inst.selectLevelData;

            if(lvlData == null)
                return;

            var res = GameSave.inst.GetResultLevelData(lvlData.index).tc;
            var total = lvlData.complexity.tryCount;
            var min = _chamceMin;
            var start = _chance;
            var range = start - min;
            // With tryCount 5, allow is 3 and step is (chance - min) / 2, so 3 saved tries give
            // chance minus one step and 4 or more reach min.
            var allow = Mathf.CeilToInt(total / 2f);
            var ranges = Mathf.Max(total - allow, 1);
            var step = range / ranges;

            if(res >= allow && start != 0) {
                _chance = start - step * (res - allow + 1);
                _chance = Mathf.Clamp(_chance, min, start);
            } else {
                _chance = start;
            }
        }

        public int GetRandomGarbage() {
            // Two independent rolls: with chance 0.2 and randTwo 0.5, Garbage2 and Garbage1 each
            // come about 10% of the time.
            return (_chance > UnityEngine.Random.value) ? ((_randTwo > UnityEngine.Random.value) ? (int)JewelType.Garbage2 : (int)JewelType.Garbage1) : -1;
        }
    }
}
