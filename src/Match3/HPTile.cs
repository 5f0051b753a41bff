/*
 * Tracks a tile's hit points and shows one child of parts per remaining point, hiding one child on
 * each non-fatal hit; isDeath turns true at zero or below.
 */
using UnityEngine;

namespace Match3 {
    public class HPTile : MonoBehaviour {
        public Transform parts;
        public int hpMax = 1;

        private int _hp;

        public int hp {
            get { return _hp; }
        }

        public bool isDeath {
            get { return _hp <= 0; }
        }

        void Awake() {
            _hp = hpMax;
        }

        private void Reset() {
            if(parts) {
                foreach(Transform c in parts) {
                    if(c)
                        c.gameObject.SetActive(true);
                }
            }
            _hp = hpMax;
        }

        public bool Damage() {
            _hp--;

            if(_hp > 0) {
                if(parts) {
                    // After the decrement the child to hide sits at index _hp: with hpMax 3 and
                    // three parts, the first hit hides child 2, the second hides child 1, and the
                    // killing hit hides nothing.
                    if(parts.childCount > _hp) {
                        parts.GetChild(_hp).gameObject.SetActive(false);
                    }
                }
            }
            return isDeath;
        }

        /// <summary>
        /// Shows only child curr - 1; a curr of 0 hides every part.
        /// </summary>
        public void TurnCurr(int curr) {
            if(parts) {
                for(int i = 0; i < parts.childCount; i++)
                    parts.GetChild(i).gameObject.SetActive(i == curr - 1);
            }
        }
    }
}
