/*
 * Stores the field's state in three flat arrays of cols*rows entries: a jewel type (-1 for empty),
 * CellFlag bits, and a separate lock per cell. Readers check bounds, so reads outside the field
 * give -1, false or a hole. SetType and SetState index the arrays directly and need a valid itr.
 */
using System.Collections.Generic;

namespace Match3 {
    /// <summary>
    /// The field's cells: a jewel type and flags per cell, addressed by a flat itr
    /// (itr = j * cols + i) or by Index.
    /// </summary>
    public class Field {
        public int cols { get; private set; }
        public int rows { get; private set; }

        private int[] _types;
        private CellFlag[] _flags;
        /// <summary>
        /// Kept apart from CellFlag.Lock: IsLock and SetLock touch only this array.
        /// </summary>
        private bool[] _locks;

        public Field(int cols, int rows) {
            this.cols = cols;
            this.rows = rows;
            _types = new int[cols * rows];
            _flags = new CellFlag[cols * rows];
            _locks = new bool[cols * rows];
            // Every cell starts at -1, meaning empty, until a type is set.
            for(int itr = 0; itr < _types.Length; itr++)
                _types[itr] = -1;
        }

        public int count {
            get { return _types.Length; }
        }

        public bool IsValid(Index index) {
            // Each coordinate is checked on its own, so an i past the last column is invalid
            // instead of wrapping into the next row as a raw itr would.
            return index.i >= 0 && index.j >= 0 && index.i < cols && index.j < rows;
        }

        public bool IsValid(int itr) {
            return itr >= 0 && itr < _types.Length;
        }

        public int IndexToItr(Index index) {
            return IsValid(index) ? index.j * cols + index.i : -1;
        }

        public Index ItrToIndex(int itr) {
            // No bounds check is made. With cols 5, itr 12 gives (2, 2), and a negative itr gives
            // negative coordinates.
            return new Index(itr % cols, itr / cols);
        }

        public int GetType(int itr) {
            return IsValid(itr) ? _types[itr] : -1;
        }

        public int GetType(Index index) {
            return GetType(IndexToItr(index));
        }

        public void SetType(int itr, int type) {
            _types[itr] = type;
        }

        public bool IsState(int itr, CellFlag flag) {
            // When flag combines several bits, the result is true if any one of them is set.
            return IsValid(itr) && (_flags[itr] & flag) != 0;
        }

        public bool IsState(Index index, CellFlag flag) {
            return IsState(IndexToItr(index), flag);
        }

        public void SetState(int itr, CellFlag flag, bool on) {
            if(on)
                _flags[itr] |= flag;
            else
                _flags[itr] &= ~flag;
        }

        public bool IsHole(int itr) {
            // Cells outside the field count as holes, so edge scans treat them like gaps.
            return !IsValid(itr) || IsState(itr, CellFlag.Hole);
        }

        public bool IsFreeze(int itr) {
            return IsState(itr, CellFlag.Freeze);
        }

        public bool IsLock(int itr) {
            return IsValid(itr) && _locks[itr];
        }

        public void SetLock(int itr, bool isLock) {
            if(IsValid(itr))
                _locks[itr] = isLock;
        }

        public void SetLock(Index index, bool isLock) {
            SetLock(IndexToItr(index), isLock);
        }

        public bool IsNext(int itr1, int itr2) {
            Index a = ItrToIndex(itr1), b = ItrToIndex(itr2);
            // Only the four orthogonal neighbours are next; a diagonal gives 2. With cols 5, itr 4
            // (4,0) and itr 5 (0,1) are 5 apart, so the end of one row is not next to the start of
            // the following row.
            return System.Math.Abs(a.i - b.i) + System.Math.Abs(a.j - b.j) == 1;
        }

        public int GetFirstItrByState(CellFlag flag) {
            for(int itr = 0; itr < _flags.Length; itr++)
                if(IsState(itr, flag))
                    return itr;
            return -1;
        }

        public List<int> GetIndexesByType(int type) {
            List<int> res = new List<int>();
            // Holes are skipped even when their stored type matches.
            for(int itr = 0; itr < _types.Length; itr++)
                if(!IsHole(itr) && _types[itr] == type)
                    res.Add(itr);
            return res;
        }

        /// <summary>
        /// Cells holding a colour jewel.
        /// </summary>
        public List<int> GetValidIndexes() {
            List<int> res = new List<int>();
            for(int itr = 0; itr < _types.Length; itr++)
                if(!IsHole(itr) && Algorithm.IsValidType(_types[itr]))
                    res.Add(itr);
            return res;
        }
    }
}
