/*
 * Tracks special jewels. Init marks the cells listed in the level's specials string and works out
 * how many more must still appear. New jewels are made special at a set interval while that count
 * is above zero, and destroying a special jewel adds one back.
 */
using System;
using UnityEngine;

namespace Match3 {
	public class SpecialController : MonoBehaviour {
		private GameField gf;
		
		private int numSpawnSpecial;
		private int nextNewSpecial;
		private int specialChance = 5;

		private void Start() {
		}

		public void Init(GameField gf, LevelManager.LevelData level) {
			this.gf = gf;
			
			int constSpecial = 0;
			if(level.field.specials != string.Empty) {
				// Each space-separated token must parse as an int cell iterator.
				string[] splits = level.field.specials.Split(' ');
				foreach(string split in splits) {
					SetSpecial(int.Parse(split), false);
				}
				constSpecial = splits.Length;
			}

			int numSpecial = level.GetRequirementNeed("t_special");
			// E.g. a need of 5 with two preset cells leaves 3 to spawn.
			numSpawnSpecial = numSpecial - constSpecial;
			specialChance = level.special.chance;
		}

		public void SetSpecial(int itr, bool isEdit) {
			Jewel jewel = gf.GetJewel(itr);
			if(jewel != null && Algorithm.IsValidType(jewel.type)) {
				if(!jewel.isSpecial) {
					jewel.isSpecial = true;
					Fx.FxManager.AddSpecial(jewel);
				} else if(isEdit) {
					Vector3 pos = jewel.transform.position;
					jewel.isSpecial = false;
					jewel.Release();
					jewel.transform.position = pos;
				}
			}
		}

		public void SpecialDestroyJewel(int itr) {
			Jewel jewel = gf.GetJewel(itr);
			if(jewel && jewel.isSpecial) {
				numSpawnSpecial++;
			}
		}

		private void OnNewJewel(Jewel jewel) {
			if(!enabled) return;

			if(numSpawnSpecial > 0) {
				// The counter rises on every new jewel, valid type or not. With a chance of 5, the
				// fifth new jewel becomes special if its type is valid; otherwise the next valid
				// one does.
				if(++nextNewSpecial >= specialChance && (Algorithm.IsValidType(jewel.type))) {
					nextNewSpecial = 0;
					numSpawnSpecial--;
					jewel.isSpecial = true;
					Fx.FxManager.AddSpecial(jewel);
				}
			}
		}

	}
}
