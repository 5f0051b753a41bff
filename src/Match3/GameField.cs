using UnityEngine;

namespace Match3 {
    /// <summary>
    /// The field's view: a jewel object per cell, placed by cell index.
    /// </summary>
    public class GameField : MonoBehaviour {
        public Field field;
        public Algorithm algorithm;
        public Match3Logic m3Logic;
        public FieldAnalize analize = new FieldAnalize();

        private Jewel[] _jewels = new Jewel[0];

        public Jewel GetJewel(int itr) {
            return itr >= 0 && itr < _jewels.Length ? _jewels[itr] : null;
        }

        public void SetJewel(int itr, Jewel jewel) {
            _jewels[itr] = jewel;
        }

        public void RemoveJewel(int itr) {
        }

        public Jewel AddNewJewel(Index index, int type) {
            return null;
        }

        public void AddTile(int itr, CellFlag flag) {
            field.SetState(itr, flag, true);
        }

        public Vector3 IndexToWorldPoint(Index index) {
            return Vector3.zero;
        }

        public Index WorldPointToIndex(Vector3 point) {
            return new Index();
        }
    }

    /// <summary>
    /// What the field offers the player: comboCount possible moves.
    /// </summary>
    public class FieldAnalize {
        public int comboCount;
    }
}
