/*
 * Builds the Field from the level's cell and flag rows and keeps one pooled Jewel object per cell
 * beside it. It also converts between cells and local positions. Init must run before CreateJewels
 * and before anything reads field, algorithm or m3Logic, and it passes itself to Match3Logic.Init.
 * SetJewel keeps the Field's type in step with the jewel array. FieldAnalize finds possible moves
 * by trying each neighbouring pair on the Field's types.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3 {
    /// <summary>
    /// The field's view: a jewel object per cell, placed by cell index.
    /// </summary>
    public class GameField : MonoBehaviour {
        public const float cellSize = 0.76f;

        public Field field;
        public Algorithm algorithm;
        public Match3Logic m3Logic;
        public FieldAnalize analize = new FieldAnalize();

        private Jewel[] _jewels = new Jewel[0];

        /// <summary>
        /// Builds the cells from the level: rows of cells ('#' hole, '.' random colour, else the
        /// type in "0123456789ab") and rows of flags ('f' freeze, 'b' box, 'l' lock, 's' snake).
        /// </summary>
        public void Init(LevelManager.LevelData data) {
            List<string> cells = data.field.cells, flags = data.field.flags;
            // The width is the first cell row's length, and the height is the number of rows.
            field = new Field(cells[0].Length, cells.Count);
            _jewels = new Jewel[field.count];
            var generator = new TypeGenerator();
            generator.SetDefault(data.colors);
            algorithm = new Algorithm(this, generator);
            m3Logic = GetComponent<Match3Logic>();
            for(int itr = 0; itr < field.count; itr++) {
                Index index = field.ItrToIndex(itr);
                char c = cells[index.j][index.i];
                // There may be fewer flag rows than cell rows; rows without one get no flags.
                if(flags.Count > index.j) {
                    // Letter positions 0..3 become 2, 4, 8 and 16 through 2 << n, which are
                    // Freeze, Box, Lock and Snake. Any other character sets no flag.
                    int flag = "fbls".IndexOf(flags[index.j][index.i]);
                    if(flag >= 0)
                        field.SetState(itr, (CellFlag)(2 << flag), true);
                }
                // Characters outside the type list, including '.', give -1 from IndexOf.
                if(c == '#')
                    field.SetState(itr, CellFlag.Hole, true);
                else
                    field.SetType(itr, "0123456789ab".IndexOf(c));
            }
            // Random colours are picked in a second pass, after every fixed type is in place, so
            // the match check sees the given neighbours. Cells go in itr order, so each one is
            // also checked against earlier random ones.
            for(int itr = 0; itr < field.count; itr++)
                if(cells[itr / field.cols][itr % field.cols] == '.')
                    algorithm.GetNewTypeJewel(itr);
            m3Logic.Init(this, data);
        }

        public void CreateJewels() {
            // Holes and other cells left at -1 get no jewel.
            for(int itr = 0; itr < field.count; itr++)
                if(field.GetType(itr) >= 0)
                    AddNewJewel(field.ItrToIndex(itr), field.GetType(itr));
        }

        public Jewel GetJewel(int itr) {
            return itr >= 0 && itr < _jewels.Length ? _jewels[itr] : null;
        }

        /// <summary>
        /// The cell's type follows the jewel put there; null empties it.
        /// </summary>
        public void SetJewel(int itr, Jewel jewel) {
            _jewels[itr] = jewel;
            field.SetType(itr, jewel ? jewel.type : -1);
        }

        public void RemoveJewel(int itr) {
            Jewel jewel = GetJewel(itr);
            if(jewel)
                jewel.Release();
            SetJewel(itr, null);
        }

        public Jewel AddNewJewel(Index index, int type) {
            int itr = field.IndexToItr(index);
            // Any jewel already in the cell goes back to the pool before the new one takes its
            // place.
            if(GetJewel(itr))
                RemoveJewel(itr);
            GameObject go = Spawner.Instantiate("Jewel" + type, transform);
            // Pooled objects can carry effects and flags from an earlier use, so the effects,
            // bonus, destroy and special state are reset.
            Fx.FxManager.GetEffectProc(go).ClearEffects();
            go.transform.localPosition = IndexToWorldPoint(index);
            go.transform.localScale = Vector3.one;
            Jewel jewel = go.GetComponent<Jewel>();
            jewel.type = type;
            jewel.bonusType = BonusType.None;
            jewel.isDestroy = jewel.isSpecial = false;
            SetJewel(itr, jewel);
            SendMessage("OnNewJewel", jewel, SendMessageOptions.DontRequireReceiver);
            return jewel;
        }

        public void AddTile(int itr, CellFlag flag) {
            field.SetState(itr, flag, true);
        }

        public Vector3 IndexToWorldPoint(Index index) {
            // Centres the grid on this object. With 7 columns, column 3 sits at x 0 and column 0
            // at -3 * 0.76 = -2.28. Row 0 is at the top, so y falls as j grows.
            return new Vector3((index.i - (field.cols - 1) * 0.5f) * cellSize, ((field.rows - 1) * 0.5f - index.j) * cellSize, 0);
        }

        public Index WorldPointToIndex(Vector3 point) {
            // The inverse of IndexToWorldPoint, rounded to the nearest cell. Points off the field
            // give an Index that IsValid rejects.
            return new Index(Mathf.RoundToInt(point.x / cellSize + (field.cols - 1) * 0.5f), Mathf.RoundToInt((field.rows - 1) * 0.5f - point.y / cellSize));
        }
    }

    /// <summary>
    /// What the field offers the player: the possible moves (combos, each a swap of checkItr with
    /// pairItr) and their count.
    /// </summary>
    public class FieldAnalize {
        public int comboCount;
        public List<MatchResult> combos = new List<MatchResult>();

        public void Analize(GameField gf) {
            combos.Clear();
            for(int itr = 0; itr < gf.field.count; itr++) {
                // Skips the right-hand pair for the last column, which would otherwise wrap to the
                // next row's first cell.
                if((itr + 1) % gf.field.cols != 0)
                    Check(gf, itr, itr + 1);
                // The cell below may lie past the end; Check drops it through IsValid.
                Check(gf, itr, itr + gf.field.cols);
            }
            comboCount = combos.Count;
        }

        private void Check(GameField gf, int a, int b) {
            Field f = gf.field;
            if(!f.IsValid(b) || !gf.m3Logic.CanMove(a) || !gf.m3Logic.CanMove(b))
                return;
            int ta = f.GetType(a), tb = f.GetType(b);
            // Only the Field's types are swapped while testing; the jewels stay where they are,
            // and the original types are restored before the result is used.
            f.SetType(a, tb);
            f.SetType(b, ta);
            MatchResult res = gf.algorithm.GetMatch(a, new MatchResult());
            if(!res.isMatch)
                gf.algorithm.GetMatch(b, res);
            f.SetType(a, ta);
            f.SetType(b, tb);
            if(res.isMatch || Match3Logic.IsSuperSwap(ta, tb) || Match3Logic.IsSuperSwap(tb, ta)) {
                // pairItr is the other cell of the swap. For a super swap with no match, checkItr
                // is b from the second GetMatch, so pairItr is a.
                res.pairItr = res.checkItr == a ? b : a;
                combos.Add(res);
            }
        }
    }
}
