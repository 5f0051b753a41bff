/*
 * Moves jewels around a closed loop of Snake-flagged cells. Awake traces the loop from the first
 * such cell. After each player step, once no actions remain, every jewel on the loop shifts one
 * cell along it with a 0.4 s move. An open or single-cell path, or no Snake cell at all, removes
 * the component.
 */
using System;
using System.Collections.Generic;
using Fx;
using UnityEngine;

namespace Match3 {
	public class SnakeController : MonoBehaviour {
		private Match3Logic m3Logic;
		private GameField gf;
		private Field field;

		private HashSet<int> _itersSet = new HashSet<int>();
		private List<int> _itersList = new List<int>();

		private bool _canStep = false;

		private void Awake() {
			gf = GetComponent<GameField>();
			m3Logic = gf.m3Logic;
			field = gf.field;

			int headCell = field.GetFirstItrByState(CellFlag.Snake);
			if(headCell >= 0) {
				// Walks from cell to unvisited Snake neighbour until FindNext returns the same
				// cell, recording the order.
				while(true) {
					_itersSet.Add(headCell);
					_itersList.Add(headCell);

					int nextCell = FindNext(headCell);
					if(nextCell == headCell)
						break;
					headCell = nextCell;
				}
				// The walk must cover more than one cell and end next to where it began. The start
				// is then appended again so the list closes the loop.
				if(_itersList.Count == 1 || !field.IsNext(_itersList[0], _itersList[_itersList.Count - 1])) {
					_itersList.Clear();
					Debug.LogWarning("SnakeController - snake not valid!");
					Destroy(this);
					return;
				}
				_itersList.Add(_itersList[0]);
			} else {
				Destroy(this);
				return;
			}
		}


		private void Start() {
			m3Logic.PreCompleteAllActionEvent.AddListener(OnCompleteAllActionHandler, 20);
			m3Logic.OnStepEvent += OnStepHandler;
			// isDynamic is turned off for this mode.
			m3Logic.isDynamic = false;
		}

		public Index GetSnakeIndex(int id) {
			if(id < _itersList.Count)
				return field.ItrToIndex(_itersList[id]);
			return null;
		}

		private void OnStepHandler() {
			_canStep = true;
		}

		private void OnCompleteAllActionHandler() {
			if(!_canStep || m3Logic.haveActions)
				return;
			
			// Each cell gets the jewel of the one before it. For loop A, B, C, A: A is emptied, B
			// gets A's jewel, C gets B's, and A gets C's.
			int firstItr = _itersList[0];
			Jewel temp = null, cur = gf.GetJewel(firstItr);
			gf.SetJewel(firstItr, null);
			int itr;
			for(int i=0;i<_itersList.Count - 1; i++) {
				firstItr = _itersList[i];
				itr = _itersList[i + 1];
				temp = cur;
				cur = gf.GetJewel(itr);
				gf.SetJewel(itr, temp);

				if(temp != null) {
					EffectProc ep = FxManager.GetEffectProc(temp.gameObject);
					ep.DoneEffects();
					Vector3 pos = gf.IndexToWorldPoint(field.ItrToIndex(itr));
					ep.AddEffect(new FxMoveTo(temp.gameObject, 0.4f){
						isLocal = true,
						to = pos,
						transitionFunction = Transitions.easeInOut
					});
					// Only cells that received a jewel are animated and locked for the move.
					m3Logic.LockJewel(itr, 0.4f);
				}
			}

			// Fires the fall event for every loop cell; the start fires twice because it is listed
			// twice.
			foreach(int i in _itersList) {
				m3Logic.FallJewelEvent(i);
			}

			_canStep = false;
		}


		/// <summary>
		/// Tries the four neighbour offsets in a fixed order and returns the first unvisited Snake
		/// cell, or itr itself when none is left.
		/// </summary>
		private int FindNext(int itr) {
			Index cur = field.ItrToIndex(itr);
			Index temp = new Index();
			cur.CopyTo(temp, 0, 1);
			if(field.IsState(temp, CellFlag.Snake) && !_itersSet.Contains(field.IndexToItr(temp))) {
				return field.IndexToItr(temp);
			}
			cur.CopyTo(temp, 1, 0);
			if(field.IsState(temp, CellFlag.Snake) && !_itersSet.Contains(field.IndexToItr(temp))) {
				return field.IndexToItr(temp);
			}
			cur.CopyTo(temp, 0, -1);
			if(field.IsState(temp, CellFlag.Snake) && !_itersSet.Contains(field.IndexToItr(temp))) {
				return field.IndexToItr(temp);
			}
			cur.CopyTo(temp, -1, 0);
			if(field.IsState(temp, CellFlag.Snake) && !_itersSet.Contains(field.IndexToItr(temp))) {
				return field.IndexToItr(temp);
			}
			return itr;
		}

	}
}
