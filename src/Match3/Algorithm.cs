/*
 * Answers questions about the cells of the GameField's Field: whether a cell can join a match,
 * which cells a match through a cell covers, and which is the first non-hole cell from an edge. It
 * also picks colours for new cells from the type generator. The field is read through gf on every
 * call, so a Field that GameField replaces is followed.
 */
using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Field queries: matches, edge cells of a column or row, and new jewel types.
    /// </summary>
    public class Algorithm {
        private GameField gf;
        private TypeGenerator generator;

        public Algorithm(GameField gf, TypeGenerator generator) {
            this.gf = gf;
            this.generator = generator;
        }

        private Field field {
            get { return gf.field; }
        }

        public static bool IsValidType(int type) {
            // Only 0..6 count as colours, so Custom (7) and every higher type never match.
            return type >= 0 && type <= 6;
        }

        public int GetRandomTypeJewel() {
            return generator.Generate();
        }

        /// <summary>
        /// Sets a random type on itr that makes no match there, and returns it.
        /// </summary>
        public int GetNewTypeJewel(int itr) {
            int tries = 0;
            // Each roll is written into the field before IsMatch reads it. After 20 tries the last
            // roll stays, even if it makes a match.
            do {
                field.SetType(itr, GetRandomTypeJewel());
            } while(IsMatch(itr) && ++tries < 20);
            return field.GetType(itr);
        }

        public Index GetTopCell(int col) {
            for(int j = 0; j < field.rows; j++)
                if(!field.IsHole(j * field.cols + col))
                    return new Index(col, j);
            // A column made only of holes falls back to row 0, so the returned cell may itself be
            // a hole.
            return new Index(col, 0);
        }

        public Index GetBottomCell(int col) {
            for(int j = field.rows - 1; j >= 0; j--)
                if(!field.IsHole(j * field.cols + col))
                    return new Index(col, j);
            return new Index(col, field.rows - 1);
        }

        public Index GetLeftCell(int row) {
            for(int i = 0; i < field.cols; i++)
                if(!field.IsHole(row * field.cols + i))
                    return new Index(i, row);
            return new Index(0, row);
        }

        public bool IsBottomCell(Index index) {
            if(!field.IsValid(index))
                return false;
            Index bottom = GetBottomCell(index.i);
            // True for the lowest non-hole cell of its column, even when holes lie below it.
            return bottom.j == index.j;
        }

        public bool IsJewelBrick(int itr) {
            Jewel jewel = gf.GetJewel(itr);
            return jewel && jewel.GetComponent<HPTile>() != null;
        }

        public bool IsJewelDown(Index index) {
            return field.GetType(index) == (int)JewelType.Custom;
        }

        public bool CanMatch(int itr) {
            // Boxes and HPTile bricks block matching even when their type is a colour.
            return !field.IsHole(itr) && !field.IsState(itr, CellFlag.Box) && IsValidType(field.GetType(itr)) && !IsJewelBrick(itr);
        }

        public bool IsMatch(int itr) {
            // Uses the shared MatchResult.Helper, so the next call overwrites the result.
            return GetMatch(itr, MatchResult.Helper).isMatch;
        }

        /// <summary>
        /// Fills res with the runs of the same colour through itr.
        /// </summary>
        public MatchResult GetMatch(int itr, MatchResult res) {
            res.Clear();
            res.checkItr = itr;
            if(!CanMatch(itr))
                return res;
            int type = field.GetType(itr);
            Index index = field.ItrToIndex(itr);
            // The runs leave out itr itself. horizontal collects same-colour cells to the right
            // and then the left, vertical those below and then above.
            AddRun(res.horizontal, index, 1, 0, type);
            AddRun(res.horizontal, index, -1, 0, type);
            AddRun(res.vertical, index, 0, 1, type);
            AddRun(res.vertical, index, 0, -1, type);
            return res;
        }

        private void AddRun(System.Collections.Generic.List<int> list, Index from, int di, int dj, int type) {
            Index cur = from.Clone();
            while(true) {
                cur.i += di;
                cur.j += dj;
                int itr = field.IndexToItr(cur);
                // IndexToItr gives -1 off the field, so a run stops at the edge instead of
                // wrapping into the next row.
                if(itr < 0 || !CanMatch(itr) || field.GetType(itr) != type)
                    break;
                list.Add(itr);
            }
        }
    }
}
