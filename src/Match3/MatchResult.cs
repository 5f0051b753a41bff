/*
 * Holds one match on the board as cell iterators: the checked cell plus the cells matching beside
 * it horizontally and vertically. A side counts only with two or more cells. The flat indexes
 * list, its count and the bonus kind are all derived from these lists. Helper hands out a shared
 * scratch instance, and Clone copies a result out of it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3
{
    public class MatchResult {
		private List<int> _indexes = new List<int>();

		public int pairItr = -1;
		public int checkItr = -1;
		public List<int> horizontal = new List<int>();
		public List<int> vertical = new List<int>();

		public static MatchResult Empty = new MatchResult();
		private static MatchResult _Helper = new MatchResult();

		public MatchResult(){}

		/// <summary>
		/// Each read clears and returns the same shared object, so a second read wipes what the
		/// first caller holds; Clone it to keep a result. Clear leaves pairItr as it was.
		/// </summary>
		public static MatchResult Helper {
			get {
				_Helper.Clear();
				return _Helper;
			}
		}

		/// <summary>
		/// Built on the first read and cached until Clear: checkItr, then horizontal, then
		/// vertical, each side only if it has two or more cells. E.g. checkItr 10, horizontal {9,
		/// 11}, vertical {1} gives [10, 9, 11].
		/// </summary>
		public List<int> indexes {
			get {
				if(_indexes.Count != 0)
					return _indexes;

				List<int> items = _indexes;
				if(isMatch) {
					items.Add(checkItr);
					if(isHorizontal) items.AddRange(horizontal);
					if(isVertical) items.AddRange(vertical);
				}
				return items;
			}
			set { _indexes = value; }
		}

		public void Clear () {
			checkItr = -1;
			_indexes.Clear();
			horizontal.Clear();
			vertical.Clear();
		}

		public MatchResult Clone() {
			MatchResult res = new MatchResult();
			res.checkItr = this.checkItr;
			res.pairItr = this.pairItr;
			if(isHorizontal) res.horizontal.AddRange(this.horizontal);
			if(isVertical) res.vertical.AddRange(this.vertical);
			
			res._indexes.AddRange(indexes);

			return res;
		}

		public int numMatch {
			get { return indexes.Count; }
		}

		public bool isMatch {
			get { return isHorizontal || isVertical;}
		}

		public bool isHorizontal {
			get { return horizontal.Count >= 2;}
		}

		public bool isVertical {
			get { return vertical.Count >= 2;}
		}

		public bool isBonus {
			get { return numMatch > 3;}
		}

		/// <summary>
		/// With four cells, a horizontal match gives VLine and otherwise HLine. With five or more,
		/// Bomb comes only when both sides match and neither has four; e.g. two horizontal plus two
		/// vertical plus the checked cell is 5 and gives Bomb.
		/// </summary>
		public BonusType bonusType {
			get {
				if(numMatch > 3 && isMatch) {
					if(numMatch == 4) {
						if(isHorizontal) return BonusType.VLine;
						else return BonusType.HLine;
					} else if(vertical.Count >= 4 || horizontal.Count >= 4) {
						return BonusType.Super;
					} else if(isVertical && isHorizontal) {
						return BonusType.Bomb;
					} else {
						return BonusType.Super;
					}
				} else {
					return BonusType.None;
				}
			}
		}

		/// <summary>
		/// Counts how many later entries are one step up, down, left or right of the first,
		/// decoding each with FromItr and 9.
		/// </summary>
		private int CalcNumNext() {
			int numNext = 0;
			Index temp = new Index();
			Index temp2 = new Index();
			
			temp.FromItr(indexes[0], 9);
			for(int i=1;i<indexes.Count;i++) {
				temp2.FromItr(indexes[i], 9);
				if(temp.i == temp2.i && Mathf.Abs(temp.j - temp2.j) == 1) {
					numNext++;
				} else if(temp.j == temp2.j && Mathf.Abs(temp.i - temp2.i) == 1) {
					numNext++;
				} else {
					continue;
				}
			}
			return numNext;
		}

    }
}
