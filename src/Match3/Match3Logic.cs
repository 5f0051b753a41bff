/*
 * Drives play on a GameField. Each swap, destroy, fall or mix is queued as a JewelAction that
 * animates over time, and the cells it touches stay locked in the Field until it completes. Each
 * Update advances the actions. While _busy, it then destroys settled matches, refills empty cells
 * and lets the mode element drop out. In a frame with neither a match nor an action left, it
 * analyses the possible moves, raises the two ActionEvents and chooses between a win, running out
 * of steps, and a reshuffle. Outside changes re-arm this pass through AddAction or
 * SendEventReleaseCell. Init, called from GameField.Init, must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Match3 {
    /// <summary>
    /// Runs the game on the field: the player's swaps, matches, bonuses, falling and refilling,
    /// through a queue of JewelActions. When the queue runs dry the field is analysed, the
    /// complete events are raised and the level is checked for its end.
    /// </summary>
    public class Match3Logic : MonoBehaviour {
        public GameField gf;
        public Algorithm algorithm;
        public JewelDownLogic jdLogic = new JewelDownLogic();

        public ActionEvent PreCompleteAllActionEvent = new ActionEvent();
        public ActionEvent CompleteAllActionEvent = new ActionEvent();
        /// <summary>
        /// Starts as an empty lambda, so OnActionComplete can call it without a null check.
        /// </summary>
        public Action<int> FallJewelEvent = itr => { };

        public event Action OnStepEvent;
        public event Action<int> MatchJewelEvent;
        public event Action PreMixFieldEvent;
        public event Action PreEndGameEvent;
        public event Action EndGameEvent;
        public event Action ResumeGameEvent;

        /// <summary>
        /// While true the player may swap while other jewels still move.
        /// </summary>
        public bool isDynamic = true;

        public int jewelScore = 20;
        public float swapTime = 0.25f;
        public float destroyTime = 0.3f;
        public float mixTime = 0.5f;

        /// <summary>
        /// The running animations. Update removes each one when it completes and then runs
        /// OnActionComplete for it.
        /// </summary>
        private List<JewelAction> _actions = new List<JewelAction>();
        /// <summary>
        /// The cells of the last accepted swap. CheckMatches looks at them first, so a bonus forms
        /// on the swapped cell.
        /// </summary>
        private List<int> _swapped = new List<int>();
        private GarbageJewelLogic _garbage;
        /// <summary>
        /// True while the field may still change. The settle and end checks in Update run only
        /// then.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Set when the steps ran out. Swap refuses moves until ResumeGame clears it.
        /// </summary>
        private bool _isOut;

        public bool isEnd { get; private set; }

        public bool haveActions {
            get { return _actions.Count > 0; }
        }

        private Field field {
            get { return gf.field; }
        }

        public void Init(GameField gf, LevelManager.LevelData data) {
            this.gf = gf;
            algorithm = gf.algorithm;
            if(data.garbage != null && data.garbage.chance > 0)
                _garbage = new GarbageJewelLogic(data.garbage);
            // The number of elements still to spawn is the requirement minus those already on the
            // field: with a need of 3 and one placed, 2 more may spawn. Without a t_downElem
            // requirement this is 0 or less, so isMaxSpawn holds from the start.
            jdLogic.maxNumSpawn = data.GetRequirementNeed("t_downElem") - field.GetIndexesByType((int)JewelType.Custom).Count;
            // Starts true so that the first Update checks the newly built field for matches and
            // moves.
            _busy = true;
        }

        public void AddAction(JewelAction action) {
            _actions.Add(action);
            _busy = true;
        }

        void Update() {
            if(!gf)
                return;
            // Loops over a copy, since completing an action can add new ones.
            foreach(JewelAction action in _actions.ToArray()) {
                action.Update(Time.deltaTime);
                if(action.IsComplete()) {
                    _actions.Remove(action);
                    OnActionComplete(action);
                }
            }
            // After the end, actions still animate, but no matches, fills or end checks happen.
            if(!_busy || isEnd)
                return;
            bool found = CheckMatches();
            Fill();
            if(jdLogic.isActive)
                CheckDown();
            // Settling goes on next frame while anything matched or is moving, so a cascade
            // spreads over several frames.
            if(found || haveActions)
                return;
            _busy = false;
            gf.analize.Analize(gf);
            // A PreCompleteAll listener that adds an action sets _busy. That skips CompleteAll and
            // CheckEnd until the field settles again.
            PreCompleteAllActionEvent.Invoke();
            if(!haveActions)
                CompleteAllActionEvent.Invoke();
            // A CompleteAll listener that changed the field also puts off CheckEnd.
            if(!_busy)
                CheckEnd();
        }

        private void OnActionComplete(JewelAction action) {
            if(action is SwapJewelsAction) {
                OnSwapComplete((SwapJewelsAction)action);
            } else if(action is MixFieldAction) {
                // A mix locks every cell it moved, so all locks are cleared together when it
                // finishes.
                for(int itr = 0; itr < field.count; itr++)
                    field.SetLock(itr, false);
            } else if(action.itr >= 0) {
                if(action is DestroyJewelAction) {
                    Jewel jewel = action.target.GetComponent<Jewel>();
                    // If the cell no longer holds this jewel, only the object goes back to the
                    // pool and the cell is left as it is.
                    if(gf.GetJewel(action.itr) == jewel)
                        gf.RemoveJewel(action.itr);
                    else
                        jewel.Release();
                }
                // Unlocking lets CheckMatches and Fill use the cell again.
                field.SetLock(action.itr, false);
                if(action is FallJewelsAction)
                    FallJewelEvent(action.itr);
            }
        }

        private void CheckEnd() {
            Level level = Level.current;
            // The checks run in order: meeting every requirement wins even on the last step, then
            // no steps left ends the game, and only then does a field without moves get
            // reshuffled.
            if(level && level.isCompleteAllReq) {
                isEnd = true;
                RaiseEndGame();
                if(GameUI.current)
                    ProcessDelay.Cell(GameUI.current.SummaryPanel.Show, Params.inst.summaryShowDelay);
            } else if(level && level.stepsReq.leftVal <= 0) {
                _isOut = true;
                RaiseEndGame();
                UIBasePanel panel = PanelManager.GetPanel("OutStepsPanel");
                if(panel)
                    panel.Show();
            } else if(gf.analize.comboCount == 0) {
                MixField();
            }
        }

        private void RaiseEndGame() {
            PreEndGameEvent?.Invoke();
            EndGameEvent?.Invoke();
            // Also reaches any component on this GameObject that has an EndGame method.
            SendMessage("EndGame", SendMessageOptions.DontRequireReceiver);
        }

        public void ResumeGame() {
            // The "ResumeGame" message reaches this method too.
            if(!_isOut)
                return;
            // Setting _busy makes the next Update run the settle pass and CheckEnd again with the
            // new step count.
            _isOut = false;
            _busy = true;
            ResumeGameEvent?.Invoke();
            SendMessage("ResumeGame", SendMessageOptions.DontRequireReceiver);
        }

        public bool CanMove(int itr) {
            Jewel jewel = gf.GetJewel(itr);
            return jewel && !jewel.isDestroy && !field.IsLock(itr) && !IsFixed(itr) && jewel.type != (int)JewelType.Object;
        }

        /// <summary>
        /// Any one of the three flags fixes a cell, since IsState tests the bits together.
        /// </summary>
        private bool IsFixed(int itr) {
            return field.IsState(itr, CellFlag.Freeze | CellFlag.Box | CellFlag.Lock);
        }

        public static bool IsSuperSwap(int superType, int otherType) {
            // True for a super with a colour 0..6 or with another super. With Custom, garbage or
            // Object it is not a super swap.
            return superType == (int)JewelType.Super && (Algorithm.IsValidType(otherType) || otherType == superType);
        }

        /// <summary>
        /// The player's move: swaps two neighbouring cells; refused (false) when either cannot move.
        /// </summary>
        public bool Swap(Index a, Index b) {
            int itr1 = field.IndexToItr(a), itr2 = field.IndexToItr(b);
            Level level = Level.current;
            // While isDynamic is false, no move is taken until every action has finished.
            if(isEnd || _isOut || (level && level.stepsReq.leftVal <= 0) || (!isDynamic && haveActions)
                || itr1 < 0 || itr2 < 0 || !field.IsNext(itr1, itr2) || !CanMove(itr1) || !CanMove(itr2))
                return false;
            StartSwap(itr1, itr2, false);
            return true;
        }

        private void StartSwap(int itr1, int itr2, bool back) {
            field.SetLock(itr1, true);
            field.SetLock(itr2, true);
            // Both cells stay locked during the animation, so CheckMatches and Fill leave them
            // alone.
            AddAction(new SwapJewelsAction(gf.GetJewel(itr1).transform, gf.GetJewel(itr2).transform, swapTime, back, false, itr1, itr2));
        }

        private void OnSwapComplete(SwapJewelsAction action) {
            int a = action.itr, b = action.itr2;
            Jewel ja = gf.GetJewel(a), jb = gf.GetJewel(b);
            // The swap's effects end first, so a swap back starts from where the jewels stand.
            Fx.FxManager.GetEffectProc(ja.gameObject).DoneEffects();
            Fx.FxManager.GetEffectProc(jb.gameObject).DoneEffects();
            field.SetLock(a, false);
            field.SetLock(b, false);
            // A swap back only restores the look, since the cells were never exchanged in the
            // field.
            if(action.isBack)
                return;
            // The jewels are exchanged in the field before testing, because IsMatch reads the
            // field's types.
            gf.SetJewel(a, jb);
            gf.SetJewel(b, ja);
            // Evaluation short-circuits: once a super fires, the IsMatch tests are skipped and the
            // move still counts as a step.
            if(TrySuper(a, b) || TrySuper(b, a) || algorithm.IsMatch(a) || algorithm.IsMatch(b)) {
                _swapped.Add(a);
                _swapped.Add(b);
                // Only an accepted swap uses a step; a refused one just animates back.
                GameStatistic.SendVar(StatID.Step, 1);
                OnStepEvent?.Invoke();
            } else {
                // Undoes the exchange, then animates the jewels back from their swapped positions.
                gf.SetJewel(a, ja);
                gf.SetJewel(b, jb);
                StartSwap(a, b, true);
            }
        }

        /// <summary>
        /// A super bonus swapped with a colour goes off on that colour (with the other jewel's
        /// bonus); with another super it clears the field.
        /// </summary>
        private bool TrySuper(int superItr, int otherItr) {
            Jewel other = gf.GetJewel(otherItr);
            if(!IsSuperSwap(gf.GetJewel(superItr).type, other.type))
                return false;
            if(other.type == (int)JewelType.Super) {
                // With two supers, the other one is removed as a plain hit (isBonus false, so its
                // own bonus does not go off). This one then starts on a random colour with
                // BonusType.Super passed to the action.
                OnMatchJewel(otherItr, MatchType.Bonus, false);
                StartSuper(superItr, algorithm.GetRandomTypeJewel(), BonusType.Super);
            } else {
                StartSuper(superItr, other.type, other.bonusType);
            }
            return true;
        }

        private void StartSuper(int itr, int type, BonusType bonusType) {
            // With the bonus cleared, a later hit on this cell cannot start a second super from
            // OnMatchJewel.
            gf.GetJewel(itr).bonusType = BonusType.None;
            field.SetLock(itr, true);
            AddAction(new SuperBonusAction(gf, itr, type, bonusType));
        }

        /// <summary>
        /// Destroys every match on the field whose cells are all settled; a match of four or more
        /// leaves a bonus on the swapped cell, or else on the cell that saw the largest match.
        /// </summary>
        private bool CheckMatches() {
            var results = new List<MatchResult>();
            // Swapped cells come first, and OrderByDescending is stable, so among matches of equal
            // size the swapped cell's result wins. Cells listed twice are caught by the used set.
            foreach(int itr in _swapped.Concat(Enumerable.Range(0, field.count))) {
                if(field.IsLock(itr))
                    continue;
                MatchResult res = algorithm.GetMatch(itr, new MatchResult());
                // A match that touches any locked cell waits for a later frame, so jewels still
                // falling or being destroyed do not join it.
                if(res.isMatch && res.indexes.TrueForAll(i => !field.IsLock(i)))
                    results.Add(res);
            }
            _swapped.Clear();
            var used = new HashSet<int>();
            // Largest first. A result is skipped when its own cell was already taken, and each
            // cell is hit at most once across all results, so a cell shared by a row and a column
            // is destroyed a single time.
            foreach(MatchResult res in results.OrderByDescending(r => r.numMatch)) {
                if(used.Contains(res.checkItr))
                    continue;
                // The new bonus cell is kept out of the hits so that it survives. A jewel that is
                // already a bonus is hit like the others instead.
                if(res.bonusType != BonusType.None && !gf.GetJewel(res.checkItr).isBonus) {
                    used.Add(res.checkItr);
                    TurnJewelInBonus(res.checkItr, res.bonusType, true);
                }
                foreach(int itr in res.indexes)
                    if(used.Add(itr))
                        OnMatchJewel(itr, MatchType.Normal, true);
            }
            return results.Count > 0;
        }

        /// <summary>
        /// Moves jewels down into empty cells and brings new ones in from above; a frozen, boxed or
        /// locked jewel holds up the column, and new jewels then come in below it.
        /// </summary>
        private void Fill() {
            for(int i = 0; i < field.cols; i++) {
                // top and spawned track the row new jewels come from in this column, and spawned
                // stacks them a row higher each time. Three new jewels with no source above start
                // at rows -1, -2 and -3.
                int top = int.MinValue, spawned = 0;
                // Scanning from the bottom lets each empty cell take the nearest jewel above it.
                // The cell that jewel leaves is then reached and filled later in the same pass.
                for(int j = field.rows - 1; j >= 0; j--) {
                    int itr = j * field.cols + i;
                    if(field.IsHole(itr) || field.IsLock(itr) || gf.GetJewel(itr))
                        continue;
                    int k = j - 1, src = -1;
                    // Holes are passed over so jewels fall through them, and empty unlocked cells
                    // are passed over too. The search stops at the first jewel or locked cell.
                    for(; k >= 0; k--) {
                        int s = k * field.cols + i;
                        if(field.IsHole(s) || !gf.GetJewel(s) && !field.IsLock(s))
                            continue;
                        // Only a free jewel falls. A fixed jewel ends the search with src -1, and
                        // so does a locked (busy) cell.
                        if(!field.IsLock(s) && !IsFixed(s))
                            src = s;
                        break;
                    }
                    Jewel jewel;
                    float validPos = float.MaxValue;
                    if(src >= 0) {
                        jewel = gf.GetJewel(src);
                        gf.SetJewel(src, null);
                        gf.SetJewel(itr, jewel);
                    } else if(k >= 0 && field.IsLock(k * field.cols + i)) {
                        // Below a busy cell nothing spawns this frame; the cell is tried again in
                        // a later frame while the field is busy.
                        continue;
                    } else {
                        if(k != top) {
                            top = k;
                            spawned = 0;
                        }
                        jewel = gf.AddNewJewel(new Index(i, j), NewType(itr));
                        jewel.transform.localPosition = gf.IndexToWorldPoint(new Index(i, k - spawned++));
                        // The lower edge of the row new jewels appear from, half a cell below its
                        // centre. For k = -1 this is the top edge of the field. Jewels that moved
                        // down keep float.MaxValue.
                        validPos = gf.IndexToWorldPoint(new Index(i, k)).y - GameField.cellSize * 0.5f;
                        if(jewel.type == (int)JewelType.Custom)
                            jdLogic.Spawn(jewel);
                    }
                    // The target cell stays locked until its fall action completes.
                    field.SetLock(itr, true);
                    AddAction(new FallJewelsAction(jewel.transform, gf.IndexToWorldPoint(new Index(i, j)), 0, validPos) { itr = itr });
                }
            }
        }

        private int NewType(int itr) {
            // The element spawns only while none is on the field and the count is below its
            // maximum. AddNewJewel writes type 7 into the field at once, so one Fill pass adds at
            // most one.
            if(jdLogic.isActive && !jdLogic.isMaxSpawn && field.GetIndexesByType((int)JewelType.Custom).Count == 0)
                return (int)JewelType.Custom;
            int type = _garbage != null ? _garbage.GetRandomGarbage() : -1;
            // Garbage is allowed while the garbage cells number fewer than maxPercent of all
            // cells. With 64 cells and 0.3 the limit is 19.2, so a 20th can still come when 19 are
            // present.
            if(type >= 0 && field.GetIndexesByType((int)JewelType.Garbage1).Count + field.GetIndexesByType((int)JewelType.Garbage2).Count < _garbage.maxPercent * field.count)
                return type;
            // Otherwise the cell gets a colour that makes no match where it lands.
            return algorithm.GetNewTypeJewel(itr);
        }

        /// <summary>
        /// The mode's element leaves the field when it reaches the bottom of its column.
        /// </summary>
        private void CheckDown() {
            foreach(int itr in field.GetIndexesByType((int)JewelType.Custom)) {
                // A locked element is still moving. Only one resting in its column's lowest
                // non-hole cell leaves.
                if(field.IsLock(itr) || !algorithm.IsBottomCell(field.ItrToIndex(itr)))
                    continue;
                Jewel jewel = gf.GetJewel(itr);
                jdLogic.Down(jewel);
                AddDestroyJewelAction(jewel, itr, destroyTime);
            }
        }

        /// <summary>
        /// A hit on a cell: breaks its box or freeze, damages a brick, else destroys the jewel.
        /// With isBonus the hit skips busy cells and sets off a bonus jewel.
        /// </summary>
        public void OnMatchJewel(int itr, MatchType type, bool isBonus) {
            // A box takes the whole hit and leaves its jewel untouched.
            if(field.IsState(itr, CellFlag.Box)) {
                field.SetState(itr, CellFlag.Box, false);
                return;
            }
            Jewel jewel = gf.GetJewel(itr);
            // Hits never destroy the mode element; it leaves only through CheckDown. With isBonus,
            // busy cells are skipped.
            if(!jewel || jewel.isDestroy || jewel.type == (int)JewelType.Custom || (isBonus && field.IsLock(itr)))
                return;
            // Freeze, like a box, absorbs one hit.
            if(field.IsFreeze(itr)) {
                field.SetState(itr, CellFlag.Freeze, false);
                return;
            }
            // A brick survives while Damage returns false; only the hit for which it returns true
            // goes on to destroy it.
            if(algorithm.IsJewelBrick(itr) && !jewel.GetComponent<HPTile>().Damage())
                return;
            // A hit that gets this far clears the Lock flag before the jewel is destroyed or set
            // off.
            field.SetState(itr, CellFlag.Lock, false);
            // Only hits with isBonus set off the jewel's own bonus. TrySuper and DestroyAllJewels
            // pass false, so their jewels are simply removed.
            BonusType bonus = isBonus ? jewel.bonusType : BonusType.None;
            if(bonus == BonusType.Bomb) {
                AddAction(new BombBonusAction(gf, itr, bonus));
                return;
            }
            if(bonus == BonusType.Super) {
                List<int> colours = field.GetValidIndexes();
                // A super set off by a hit takes the colour of a random colour cell, or 0 on a
                // field that has no colours.
                StartSuper(itr, colours.Count > 0 ? field.GetType(colours[UnityEngine.Random.Range(0, colours.Count)]) : 0, BonusType.None);
                return;
            }
            jewel.bonusType = BonusType.None;
            GameStatistic.SendVar(StatID.Score, jewelScore);
            // Per-colour statistic: type 3 sends StatID.Jewel0 + 3.
            if(Algorithm.IsValidType(jewel.type))
                GameStatistic.SendVar(StatID.Jewel0 + jewel.type, 1);
            if(jewel.isSpecial && GetComponent<SpecialController>()) {
                GameStatistic.SendVar(StatID.Special, 1);
                GetComponent<SpecialController>().SpecialDestroyJewel(itr);
            }
            MatchJewelEvent?.Invoke(itr);
            Fx.FxManager.OnJewelDestroy(jewel);
            // isDestroy is set here, so any further hit on this cell in the same pass returns
            // early.
            AddDestroyJewelAction(jewel, itr, destroyTime);
            Index index = field.ItrToIndex(itr);
            // A line bonus spreads the hit along its line. Otherwise a normal match also hits its
            // four neighbours. Rows off the field give cells that every check rejects, and -1 is
            // used at the edge columns so rows do not wrap.
            if(bonus != BonusType.None) {
                Fx.FxManager.ShowBonusFx(gf, bonus, index);
                bool h = bonus == BonusType.HLine;
                // Hits every cell of the row or column, its own included; that one returns early
                // since it is already destroyed. Bonuses hit along the line go off in turn.
                for(int n = 0; n < (h ? field.cols : field.rows); n++)
                    OnMatchJewel(h ? index.j * field.cols + n : n * field.cols + index.i, MatchType.Bonus, true);
            } else if(type == MatchType.Normal) {
                // A match hits the boxes, garbage and bricks beside it.
                foreach(int next in new[] { itr - field.cols, itr + field.cols, index.i > 0 ? itr - 1 : -1, index.i < field.cols - 1 ? itr + 1 : -1 })
                    if(field.IsState(next, CellFlag.Box) || field.GetType(next) >= (int)JewelType.Garbage1 || algorithm.IsJewelBrick(next))
                        OnMatchJewel(next, MatchType.Bonus, true);
            }
        }

        public void AddDestroyJewelAction(Jewel jewel, int itr, float time) {
            // The type is cleared and the cell locked at once, so matching and filling skip it
            // until the destroy action completes and OnActionComplete unlocks it.
            jewel.isDestroy = true;
            field.SetType(itr, -1);
            field.SetLock(itr, true);
            AddAction(new DestroyJewelAction(jewel.transform, time) { itr = itr });
        }

        public void DestroyJewel(int itr, float delay) {
            Jewel jewel = gf.GetJewel(itr);
            if(jewel && !jewel.isDestroy)
                AddDestroyJewelAction(jewel, itr, delay);
        }

        public void DestroyNext(Index center, int size) {
            // size is halved by integer division, so both size 3 and size 2 hit a 3x3 square.
            // Cells off the field give -1, where OnMatchJewel does nothing.
            for(int dj = -size / 2; dj <= size / 2; dj++)
                for(int di = -size / 2; di <= size / 2; di++)
                    OnMatchJewel(field.IndexToItr(new Index(center.i + di, center.j + dj)), MatchType.Bonus, true);
        }

        public void DestroyAllJewels() {
            // Locked cells are left out, and isBonus false keeps bonuses from going off.
            for(int itr = 0; itr < field.count; itr++)
                if(!field.IsLock(itr))
                    OnMatchJewel(itr, MatchType.Bonus, false);
        }

        public void ApplySuperBonus(int type) {
            // Passes isBonus, so bonus jewels of that colour go off as they are hit.
            foreach(int itr in field.GetIndexesByType(type))
                OnMatchJewel(itr, MatchType.Bonus, true);
        }

        public void TurnJewelInBonus(int itr, BonusType bonusType, bool isFx) {
            Jewel jewel = gf.GetJewel(itr);
            if(!jewel)
                return;
            // A super replaces the cell's jewel with a new jewel of type Super; any other bonus
            // just marks the existing jewel.
            if(bonusType == BonusType.Super)
                jewel = gf.AddNewJewel(field.ItrToIndex(itr), (int)JewelType.Super);
            jewel.bonusType = bonusType;
            if(isFx)
                Fx.FxManager.AddBonusBorn(jewel.transform);
        }

        public void TurnJewelToJewel(int itr, int type) {
            gf.AddNewJewel(field.ItrToIndex(itr), type);
        }

        public void LockJewel(int itr, float time) {
            field.SetLock(itr, true);
            AddAction(new LockJewelAction(time, itr));
        }

        /// <summary>
        /// Tells the logic that a cell changed outside it, so the field is checked again.
        /// </summary>
        public void SendEventReleaseCell(int itr) {
            // Any call marks the whole field for the settle pass in Update.
            _busy = true;
        }

        /// <summary>
        /// A random movable colour jewel; keepCombo spares the cells of the first possible move.
        /// </summary>
        public int GetRandomValidJewelItr(bool keepCombo, bool notBonus = false) {
            List<int> list = field.GetValidIndexes().FindAll(itr => CanMove(itr) && !(notBonus && gf.GetJewel(itr).isBonus));
            // The cells of the first possible move are dropped when other cells remain, so that
            // move stays playable.
            if(keepCombo && gf.analize.combos.Count > 0) {
                MatchResult combo = gf.analize.combos[0];
                List<int> rest = list.FindAll(itr => itr != combo.pairItr && !combo.indexes.Contains(itr));
                if(rest.Count > 0)
                    list = rest;
            }
            // Returns -1 when no cell qualifies.
            return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : -1;
        }

        /// <summary>
        /// Reshuffles the movable colour jewels until no match is left and a move is.
        /// </summary>
        public void MixField() {
            PreMixFieldEvent?.Invoke();
            // Only movable colour jewels take part; frozen, boxed, busy and non-colour cells keep
            // their jewels.
            List<int> cells = field.GetValidIndexes().FindAll(CanMove);
            List<Jewel> jewels = cells.ConvertAll(gf.GetJewel);
            // Up to 50 Fisher-Yates shuffles. After the last one the order stays, even if it still
            // matches or offers no move.
            for(int tries = 0; tries < 50; tries++) {
                for(int n = jewels.Count - 1; n > 0; n--) {
                    int r = UnityEngine.Random.Range(0, n + 1);
                    Jewel t = jewels[n];
                    jewels[n] = jewels[r];
                    jewels[r] = t;
                }
                // SetJewel updates the field types, so Analize and IsMatch judge the new order
                // before any object moves.
                for(int n = 0; n < cells.Count; n++)
                    gf.SetJewel(cells[n], jewels[n]);
                gf.analize.Analize(gf);
                if(gf.analize.comboCount > 0 && !cells.Exists(algorithm.IsMatch))
                    break;
            }
            // The objects glide to their new cells. The cells stay locked until MixFieldAction
            // completes and OnActionComplete unlocks the whole field.
            for(int n = 0; n < cells.Count; n++) {
                field.SetLock(cells[n], true);
                Fx.FxManager.GetEffectProc(jewels[n].gameObject).AddEffect(new Fx.FxMoveTo(jewels[n].gameObject, mixTime) { to = gf.IndexToWorldPoint(field.ItrToIndex(cells[n])), isLocal = true });
            }
            AddAction(new MixFieldAction(mixTime));
        }

        /// <summary>
        /// The lost game's end: the jewels fall off the field.
        /// </summary>
        public void SpillField() {
            // isEnd stops the settle pass in Update, so nothing refills the field. The jewels stay
            // in the field data while they fall out of view.
            isEnd = true;
            for(int itr = 0; itr < field.count; itr++) {
                Jewel jewel = gf.GetJewel(itr);
                if(jewel)
                    Fx.FxManager.GetEffectProc(jewel.gameObject).AddEffect(new Fx.FxGravity(jewel.gameObject, 1.5f) {
                        force = new Vector2(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(2f, 4f)),
                        gravity = Vector3.down * 15f
                    });
            }
        }
    }

    /// <summary>
    /// Spawns the level mode's element (type 7) from the top, one at a time up to maxNumSpawn, and
    /// reports it reaching the bottom.
    /// </summary>
    public class JewelDownLogic {
        public bool isActive = true;
        public bool needArrow = true;
        public int maxNumSpawn;
        public int numSpawn;

        public event Action<Jewel> OnSpawnEvent;
        public event Action<Jewel> OnDownEvent;

        public bool isMaxSpawn {
            // True from the start when maxNumSpawn is 0 or less.
            get { return numSpawn >= maxNumSpawn; }
        }

        public void Spawn(Jewel jewel) {
            numSpawn++;
            OnSpawnEvent?.Invoke(jewel);
        }

        public void Down(Jewel jewel) {
            GameStatistic.SendVar(StatID.DownElem, 1);
            OnDownEvent?.Invoke(jewel);
        }
    }
}
