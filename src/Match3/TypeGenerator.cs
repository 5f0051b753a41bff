/*
 * Picks jewel types at random in proportion to weights given through Add, which keeps their
 * running total.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3 {
	public class ChanceData {
		public int type = -1;
		public int chance;
	}

	public class TypeGenerator {
		private int _chanceAll = 0;
		private List<ChanceData> _chanceTypes = new List<ChanceData>();

		public List<int> listTypes {
			get {
				List<int> res = new List<int>();
				foreach(ChanceData chance in _chanceTypes) {
					res.Add(chance.type);
				}
				return res;
			}
		}

		public void SetDefault(int defTypesCount) {
			Clear();
			for(int i=0;i<defTypesCount;i++) {
				// Every default type gets the same weight, so each is equally likely.
				Add(i, 100);
			}
		}

		public void Clear() {
			_chanceAll = 0;
			_chanceTypes.Clear();
		}

		public void Add(int type, int chance) {
			_chanceAll += chance;
			_chanceTypes.Add(new ChanceData(){ type = type, chance = chance });
		}

		public int Generate() {
			int res = -1;
			// Walks the list subtracting weights: with weights 100 and 300, rand 250 skips the
			// first (150 left) and picks the second. An empty list or all-zero weights returns -1.
			int rand = Random.Range(0, _chanceAll);
			foreach(ChanceData chanceData in _chanceTypes) {
				int chance = chanceData.chance;
				if(rand < chance) {
					res = chanceData.type;
					break;
				} else {
					rand -= chance;
				}
			}
			return res;
		}
		
	}
}
