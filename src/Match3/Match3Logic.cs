using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Runs the game on the field: the player's swaps, matches, bonuses, falling and refilling,
    /// through a queue of JewelActions.
    /// </summary>
    public class Match3Logic : MonoBehaviour {
        public GameField gf;
        public Algorithm algorithm;
        public JewelDownLogic jdLogic = new JewelDownLogic();

        public ActionEvent PreCompleteAllActionEvent = new ActionEvent();
        public ActionEvent CompleteAllActionEvent = new ActionEvent();
        public Action<int> FallJewelEvent;

        public event Action OnStepEvent;
        public event Action<int> MatchJewelEvent;
        public event Action PreMixFieldEvent;
        public event Action PreEndGameEvent;
        public event Action EndGameEvent;
        public event Action ResumeGameEvent;

        public bool isDynamic = true;

        private List<JewelAction> _actions = new List<JewelAction>();

        public bool haveActions {
            get { return _actions.Count > 0; }
        }

        public void AddAction(JewelAction action) {
            _actions.Add(action);
        }

        public bool Swap(Index a, Index b) {
            return false;
        }

        public void OnMatchJewel(int itr, MatchType type, bool isBonus) {
        }

        public void AddDestroyJewelAction(Jewel jewel, int itr, float time) {
        }

        public void DestroyJewel(int itr, float delay) {
        }

        public void DestroyNext(Index center, int size) {
        }

        public void DestroyAllJewels() {
        }

        public void ApplySuperBonus(int type) {
        }

        public void TurnJewelInBonus(int itr, BonusType bonusType, bool isFx) {
        }

        public void TurnJewelToJewel(int itr, int type) {
        }

        public void LockJewel(int itr, float time) {
        }

        public void SendEventReleaseCell(int itr) {
        }

        public int GetRandomValidJewelItr(bool keepCombo, bool notBonus = false) {
            return -1;
        }

        public void SpillField() {
        }
    }

    /// <summary>
    /// Spawns the level mode's element (type 7) from the top and reports it reaching the bottom.
    /// </summary>
    public class JewelDownLogic {
        public bool isActive = true;
        public bool needArrow = true;
        public int maxNumSpawn;
        public int numSpawn;

        public event Action<Jewel> OnSpawnEvent;
        public event Action<Jewel> OnDownEvent;

        public bool isMaxSpawn {
            get { return numSpawn >= maxNumSpawn; }
        }
    }
}
