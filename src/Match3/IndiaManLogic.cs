/*
 * Drives an opponent that acts after each player step: OnStepHandler arms a flag, and when
 * Match3Logic reports all actions complete it may queue an unfinished CompleteAction, pick a
 * random valid jewel and play a hand effect toward it. Damage then finishes that action, freezes
 * the chosen cell and releases it.
 */
using UnityEngine;

namespace Match3 {
    public class IndiaManLogic : MonoBehaviour {
        private CompleteAction stepAction;
        private GameField gf;
        private Match3Logic m3Logic;
        private bool _canStep;
        private int selectItr;

        private float complexity = 0.5f;

        void Awake() {
            stepAction = new CompleteAction(null);
            gf = GetComponent<GameField>();
            m3Logic = GetComponent<Match3Logic>();
        }

        void Start() {
            m3Logic.CompleteAllActionEvent.AddListener(OnCompleteAllAction, 40);
            m3Logic.OnStepEvent += OnStepHandler;
            m3Logic.isDynamic = false;
        }

        void EndGame() {
            enabled = false;
        }

        void Pause(bool pause) {
            enabled = !pause;
        }

        void ResumeGame() {
            enabled = true;
        }
        
        void OnStepHandler() {
            _canStep = true;
        }

        void OnCompleteAllAction() {
            // Acts about half the time (complexity 0.5), and only when the analysis counts at
            // least one combo.
            if(enabled && _canStep && (Random.value <= complexity && gf.analize.comboCount > 0)) {
                // The same action object is reused, so its flag is cleared before queueing; it
                // holds the queue until Damage sets it.
                stepAction.isComplete = false;
                m3Logic.AddAction(stepAction);
                selectItr = m3Logic.GetRandomValidJewelItr(gf.analize.comboCount == 1, true);
			
                Fx.FxManager.IndeaManStep(gameObject, UIIndiaManLogic.current.handPoint.position, gf.GetJewel(selectItr).transform.position);
                GameSfx.IndiaManStep();
            }
            // Cleared on every completion, so one step allows at most one try.
            _canStep = false;
        }

        void Damage() {
            stepAction.isComplete = true;
            gf.AddTile(selectItr, CellFlag.Freeze);
            m3Logic.SendEventReleaseCell(selectItr);
        }

        void ShowFx(Vector3 end) {
        }
    }
}
