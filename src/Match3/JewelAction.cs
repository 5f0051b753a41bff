/*
 * Defines the actions queued on Match3Logic to time and animate field changes. JewelAction is
 * polled through Update: timed subclasses finish once elapsed time passes their duration,
 * FallJewelsAction once its jewel reaches the end height, and CompleteAction subclasses once a
 * flag is set. Each CompleteAction subclass here starts a coroutine on the GameField from its
 * constructor that plays effects, waits with WaitForSeconds, changes the field through Match3Logic
 * and sets isComplete as its last step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3 {
    public class JewelAction {
        public Transform target { get; protected set; }
        /// <summary>
        /// -1 marks an action not tied to a field cell; subclasses set it to the cell they act on.
        /// </summary>
        public int itr = -1;

        public JewelAction(Transform target) {
            this.target = target;
        }

        /// <summary>
        /// Overriding subclasses call this base so OnComplete runs once IsComplete is true; it runs
        /// again on every later call while still complete.
        /// </summary>
        public virtual void Update(float dt) {
            if(IsComplete()) {
                OnComplete();
            }
        }

        public virtual bool IsComplete() {
            return false;
        }

        protected virtual void OnComplete() {
        }
    }

    public class TimeJewelAction : JewelAction {
        protected float lifeTime = 0.0f;
        float totalLifeTime = 0f;

        public TimeJewelAction(Transform target, float time) : base(target) {
            totalLifeTime = time;
        }

        public override void Update(float dt) {
            lifeTime += dt;
            base.Update(dt);
        }

        /// <summary>
        /// Fraction of the duration elapsed, e.g. 0.3 of 0.5 seconds gives 0.6; a zero or negative
        /// duration reads as 1, and the value can pass 1 on the last update.
        /// </summary>
        public float percent {
            get { return (totalLifeTime > 0) ? lifeTime / totalLifeTime : 1.0f; }
        }

        /// <summary>
        /// Strictly greater, so a zero-time action completes on its first Update with a positive
        /// dt.
        /// </summary>
        public override bool IsComplete() {
            return lifeTime > totalLifeTime;
        }
    }

    public class DestroyJewelAction : TimeJewelAction {
        public DestroyJewelAction(Transform target, float time) : base(target, time) {
        }
    }

    /// <summary>
    /// Two jewels trade places over time, each moving to the other's local position as read when
    /// the action is built. The first shrinks to half size and back unless isLedybug; the second is
    /// lifted to the JewelUp sorting layer, grows to 1.5 and back, then returns to the Jewel layer.
    /// </summary>
    public class SwapJewelsAction : TimeJewelAction {
        public int itr2;
        public bool isBack;

        public SwapJewelsAction(Transform first, Transform second, float time, bool back, bool isLedybug, int itr1, int itr2)
            : base(first, time) {
            this.isBack = back;
            this.itr = itr1;
            this.itr2 = itr2;

            var go1 = first.gameObject;
            var go2 = second.gameObject;
            var mover = Fx.FxManager.GetEffectProc(go1);
            mover.DoneEffects();
            mover.AddEffect(new Fx.FxMoveTo(go1, time) { to = go2.transform.localPosition, isNext = true, isLocal = true });

            if(!isLedybug) {
                mover.AddEffect(new Fx.FxScaleTo(go1, time * 0.5f) { to = Vector3.one * 0.5f });
                mover.AddEffect(new Fx.FxScaleTo(go1, time * 0.5f) { to = Vector3.one });
            }

            mover = Fx.FxManager.GetEffectProc(go2);
            mover.DoneEffects();
            mover.AddEffect(new Fx.FxChangeSortingLayerChilds(go2, 0f, "JewelUp") { isNext = true });
            mover.AddEffect(new Fx.FxMoveTo(go2, time) { to = go1.transform.localPosition, isNext = true, isLocal = true });

            mover.AddEffect(new Fx.FxScaleTo(go2, time * 0.5f) { to = Vector3.one * 1.5f });
            mover.AddEffect(new Fx.FxScaleTo(go2, time * 0.5f) { to = Vector3.one });
            mover.AddEffect(new Fx.FxChangeSortingLayerChilds(go2, 0f, "Jewel"));
        }
    }

    /// <summary>
    /// Moves a jewel toward end with growing speed after a delay; its children stay hidden until
    /// the jewel drops below validPos.
    /// </summary>
    public class FallJewelsAction : JewelAction {
        public Vector2 end;
        private float delay;
        private float validPos;
        private Vector2 force = Vector3.zero;
        private bool isTurn = true;
        private Vector2 dir = Vector2.down;

        public FallJewelsAction(Transform target, Vector2 end, float delay, float validPos) : base(target) {
            this.delay = delay;

            // Reset sets validPos to float.MaxValue, so the real validPos must be assigned after
            // it; the itr passed here is still the default -1.
            Reset(end, this.itr);

            this.validPos = validPos;
            isTurn = target.localPosition.y < validPos;
            if(!isTurn)
                TurnChild(false);
            RefreshColor();
        }

        /// <summary>
        /// Retargets the fall: direction comes from the current position, speed restarts at zero,
        /// validPos becomes float.MaxValue so hidden children show on the next Update, and a jewel
        /// with running effects has them cleared and is scaled back to 1 over 0.15 s.
        /// </summary>
        public void Reset(Vector2 end, int itr) {
            this.validPos = float.MaxValue;
            this.itr = itr;
            this.end = end;
            var start = (Vector2)target.localPosition;
            dir = (end - start).normalized;
            force = Vector2.zero;
            var mover = Fx.FxManager.GetEffectProc(target.gameObject);
            if(mover.haveFx) {
                mover.ClearEffects();
                mover.AddEffect(new Fx.FxScaleTo(target.gameObject, .15f) { to = Vector3.one });
            }
        }

        public override void Update(float dt) {
            // The jewel stays put until the delay runs out; the remainder of that frame's dt is
            // not used for movement.
            if((delay -= dt) > 0)
                return;

            var pos = (Vector2)target.localPosition;
            // Position moves by the speed from before this frame's acceleration, so the first
            // moving frame leaves the jewel where it is.
            pos += (force * dt);

            force += (dir * Params.inst.fallAccel * dt);

            // Only the height is compared: once the jewel reaches or passes end.y it snaps to end,
            // x included.
            if(pos.y <= end.y)
                pos = end;

            target.localPosition = pos;
            if(!isTurn) {
                if(target.localPosition.y < validPos)
                    TurnChild(true);
            }
            if(IsComplete()) {
                Fx.FxManager.Jump(target.gameObject);
            }
        }

        void TurnChild(bool turn) {
            isTurn = turn;
            for(int i = 0; i < target.childCount; i++)
                target.GetChild(i).gameObject.SetActive(turn);
        }

        void RefreshColor() {
            TurnChild(target.localPosition.y < validPos);
        }

        public override bool IsComplete() {
            return target.localPosition.y <= end.y;
        }
    }

    /// <summary>
    /// Finishes only when isComplete is set, either from outside or by a subclass coroutine; it has
    /// no target.
    /// </summary>
    public class CompleteAction : JewelAction {
        public bool isComplete = false;

        public CompleteAction(GameField gf) : base(null) {

        }

        public override bool IsComplete() {
            return isComplete;
        }
    }

    /// <summary>
    /// Bomb-style bonus at bonusItr: 0.12 s after the bonus effect a bomb effect plays, 0.66 s
    /// later DestroyNext runs around the cell with 3 for Bomb and 5 for any other type, and the
    /// bonus jewel is destroyed too if that pass left it.
    /// </summary>
    public class BombBonusAction : CompleteAction {
        public BombBonusAction(GameField gf, int bonusItr, BonusType bonusType) : base(null) {
            gf.StartCoroutine(DestroyJewels(gf, bonusItr, bonusType));
        }

        IEnumerator DestroyJewels(GameField gf, int bonusItr, BonusType bonusType) {
            var jewel = gf.GetJewel(bonusItr);

            jewel.bonusType = BonusType.None;

            // The cell is unlocked only while ShowBonusFx runs and is locked again for the rest of
            // the sequence.
            gf.field.SetLock(bonusItr, false);
            Fx.FxManager.ShowBonusFx(gf, bonusType, gf.field.ItrToIndex(bonusItr));
            gf.field.SetLock(bonusItr, true);
            yield return new WaitForSeconds(0.12f);
            Fx.FxManager.AddBombFx(gf, gf.field.ItrToIndex(bonusItr), 0.4f, bonusType == BonusType.Bomb ? 3 : 5);
            yield return new WaitForSeconds(0.66f);
            gf.m3Logic.DestroyNext(gf.field.ItrToIndex(bonusItr), bonusType == BonusType.Bomb ? 3 : 5);
		
            if(!jewel.isDestroy) {
                Fx.FxManager.OnJewelDestroy(jewel);
                gf.m3Logic.AddDestroyJewelAction(jewel, bonusItr, 0.5f);
            }
            isComplete = true;
        }
    }

    /// <summary>
    /// Super-style bonus: an effect prefab is spawned over the jewel and removed after 2 s, the
    /// jewel shrinks away, and after a wait the bonus cell takes jewelsType and a firework flies
    /// from it to each target cell before the targets are cleared or turned into bonuses.
    /// </summary>
    public class SuperBonusAction : CompleteAction {
        public SuperBonusAction(GameField gf, int bonusItr, int jewelsType, BonusType bonusType) : base(null) {
            gf.StartCoroutine(DestroyJewels(gf, bonusItr, jewelsType, bonusType));
        }

        IEnumerator DestroyJewels(GameField gf, int bonusItr, int jewelsType, BonusType bonusType) {
            {
                var jewel = gf.GetJewel(bonusItr);
                var fxBonus = Spawner.inst.GetComponent<Assets>().GetPrefab("superBonusFx");
                var fxObj = Object.Instantiate(fxBonus);

                fxObj.transform.SetParent(jewel.transform.parent, false);
                fxObj.transform.localPosition = jewel.transform.localPosition;
                Object.Destroy(fxObj, 2f);

                var p = Fx.FxManager.GetEffectProc(jewel.gameObject);

                p.ClearEffects();
                // Super (8) vanishes at once without the birth effect; others shrink over 0.2s.
                if(jewel.type != (int)JewelType.Super) {
				
                    Fx.FxManager.AddBonusBorn(fxObj.transform);
                    p.AddEffect(new Fx.FxScaleTo(jewel.gameObject, 0.2f) { to = Vector3.zero });
                } else {
                    p.AddEffect(new Fx.FxScaleTo(jewel.gameObject, 0.00f) { to = Vector3.zero });
                }
			
			
                // Runs the effects for zero time so they start this frame.
                p.UpdateEffects(0.0f);
            }


            yield return new WaitForSeconds(0.6f);

            var startPos = gf.GetJewel(bonusItr).transform.position;

            // After 0.6 s the bonus cell takes jewelsType and is matched as a bonus.
            gf.field.SetType(bonusItr, jewelsType);
            gf.m3Logic.OnMatchJewel(bonusItr, MatchType.Bonus, false);

            List<int> validIndexes;

            // Super targets every valid cell, other kinds the cells of jewelsType; the bonus cell
            // is removed so no firework starts and ends on it.
            validIndexes = (bonusType == BonusType.Super) ? gf.field.GetValidIndexes() : gf.field.GetIndexesByType(jewelsType);

            float moveTime = 0.65f;

            validIndexes.Remove(bonusItr);
            foreach(int itr in validIndexes) {
                Fx.FxManager.FireworkPart(startPos, gf.GetJewel(itr).transform.position, moveTime);
            }

            yield return new WaitForSeconds(moveTime);

            // After the 0.65 s flight, Super clears the whole field. Otherwise each target first
            // becomes the bonus kind (line bonuses get a random direction per cell) and 0.75 s
            // pass before ApplySuperBonus; with BonusType.None it goes straight to
            // ApplySuperBonus.
            if(bonusType == BonusType.Super) {
                gf.m3Logic.DestroyAllJewels();
            } else {
                if(bonusType != BonusType.None) {
                    foreach(int itr in validIndexes) {
                        if(bonusType == BonusType.HLine || bonusType == BonusType.VLine)
                            gf.m3Logic.TurnJewelInBonus(itr, Random.value > 0.5f ? BonusType.VLine : BonusType.HLine, true);
                        else
                            gf.m3Logic.TurnJewelInBonus(itr, bonusType, true);
                    }
                    yield return new WaitForSeconds(0.75f);
                }
                gf.m3Logic.ApplySuperBonus(jewelsType);
            }
            isComplete = true;
        }
    }

    /// <summary>
    /// Time-only action with no target or cell.
    /// </summary>
    public class MixFieldAction : TimeJewelAction {
        public MixFieldAction(float time) : base(null, time) {

        }
    }

    /// <summary>
    /// Time-only action that records the cell it holds.
    /// </summary>
    public class LockJewelAction : TimeJewelAction {
        public LockJewelAction(float time, int itr) : base(null, time) {
            this.itr = itr;
        }
    }

    /// <summary>
    /// Vertical drill booster that clears the column of the chosen index from top to bottom.
    /// </summary>
    public class BoerAction : CompleteAction {
        public BoerAction(GameField gf, Index index) : base(null) {
            gf.StartCoroutine(DestroyVerticalLine(gf, index));
        }

        IEnumerator DestroyVerticalLine(GameField gf, Index index) {

            GameObject go =  UIBonusDragAndDrop.TakeObject;
            if(go == null) {
                go = Spawner.Instantiate("Boer", gf.transform);
            }
            var ep = Fx.FxManager.GetEffectProc(go);
            // Only the column of the chosen index is used; the walk starts from that column's top
            // cell.
            index = gf.algorithm.GetTopCell(index.i);
            // Starts one step above the top cell of the column; the step is GameField.cellSize, the
            // cell spacing BailerAction uses too.
            var pos = (Vector2)gf.IndexToWorldPoint(index) + Vector2.up * GameField.cellSize;
            // A dragged object glides into place; a freshly spawned one appears there and scales
            // up from zero.
            if(UIBonusDragAndDrop.TakeObject)
                ep.AddEffect(new Fx.FxMoveTo(go, 0.2f) { to = pos, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
            else {
                go.transform.localPosition = pos;
                ep.AddEffect(new Fx.FxScale(go, 0.2f) { from = Vector2.zero, to = Vector2.one, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
            }
            ep.AddEffect(new Fx.FxPartSysTurn(go, 0, true));
            ep.AddEffect(new Fx.FxPlayAnim(go, 0, "anim"));
            ep.UpdateEffects(0.0f);

            yield return new WaitForSeconds(0.5f);

            // Walks down one row per 0.1 s, matching each cell before the drill moves onto it; j
            // grows downward, so a top cell at j 2 in 8 rows matches cells 2 through 7.
            while(index.j < gf.field.rows) {
                gf.m3Logic.OnMatchJewel(gf.field.IndexToItr(index), MatchType.Bonus, true);
                yield return new WaitForSeconds(0.1f);
                pos = gf.IndexToWorldPoint(index);
                ep.AddEffect(new Fx.FxMoveTo(go, 0.1f) { to = pos, isLocal = true });
                ++index.j;
            }
            // pos holds the last cell's point, so the drill exits 5 units below it before
            // FxDestroySpawner is added.
            ep.AddEffect(new Fx.FxMoveTo(go, 0.5f) { to = pos + Vector2.down * 5, transitionFunction = Fx.Transitions.easeOut, isLocal = true });
            ep.AddEffect(new Fx.FxDestroySpawner(go, 0));
            ep.UpdateEffects(0.0f);

            yield return new WaitForSeconds(0.5f);

            isComplete = true;
        }
    }

    /// <summary>
    /// Claw booster that removes the single cell at index.
    /// </summary>
    public class DelAction : CompleteAction {
        public DelAction(GameField gf, Index index) : base(null) {
            gf.StartCoroutine(DestroyJewel(gf, index));
        }

        IEnumerator DestroyJewel(GameField gf, Index index) {
		
            GameObject go = UIBonusDragAndDrop.TakeObject;
            if(go == null) {
                go = Spawner.Instantiate("Claw", gf.transform);
            }

            var ep = Fx.FxManager.GetEffectProc(go);
            var pos = gf.IndexToWorldPoint(index);

            if(UIBonusDragAndDrop.TakeObject)
                ep.AddEffect(new Fx.FxMoveTo(go, 0.2f) { to = pos, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
            else {
                go.transform.localPosition = pos;
                ep.AddEffect(new Fx.FxScale(go, 0.2f) { from = Vector2.zero, to = Vector2.one, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
            }
            ep.AddEffect(new Fx.FxPlayAnim(go, 0, "anim"));
            ep.UpdateEffects(0.0f);

            yield return new WaitForSeconds(0.5f);
            int itr = gf.field.IndexToItr(index);
            var jewel = gf.GetJewel(itr);

            
            // A cell counts as simple when it is not frozen, not a brick and not a box.
            bool isSimpleJewel = !gf.field.IsFreeze(itr) && !gf.algorithm.IsJewelBrick(itr) && !gf.field.IsState(itr, CellFlag.Box);

            // A simple bonus jewel is matched where it stands so its bonus fires, and the claw
            // tumbles away with random spin and a gravity arc.
            if (isSimpleJewel && jewel.isBonus) {
                gf.m3Logic.OnMatchJewel(itr, MatchType.Bonus, true);
                yield return new WaitForSeconds(0.1f);
                ep.AddEffect(new Fx.FxRotateTo(go, 1.5f) { to = Vector3.forward * Random.Range(-180f, 180f), isNext = true });
                ep.AddEffect(new Fx.FxGravity(go, 1.5f) { force = new Vector2(Random.Range(-3.0f, 3.0f), Random.Range(2.0f, 4.0f)), gravity = Vector3.down*15.0f});
                ep.AddEffect(new Fx.FxDestroySpawner(go, 0));
                yield return new WaitForSeconds(1.0f);
            } else {
                // The claw leaves 8 units sideways toward the side its x already leans: x 1.2 goes
                // to 9.2, x -0.5 to -8.5, and x 0 to -8.
                var posTo = new Vector2(pos.x + ((pos.x > 0) ? 8 : -8), pos.y);

                // A simple jewel is dragged along and matched only after the 0.7 s move; a frozen,
                // brick or box cell is matched at once instead.
                if (isSimpleJewel)
                {
                    ep.AddEffect(new Fx.FxMoveTo(jewel.gameObject, 0.7f) { to = posTo, transitionFunction = Fx.Transitions.easeIn, isLocal = true, isNext = true });
                }
                else
                { 
                    gf.m3Logic.OnMatchJewel(itr, MatchType.Bonus, true);
                }
                ep.AddEffect(new Fx.FxMoveTo(go, 0.7f) { to = posTo, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
                ep.AddEffect(new Fx.FxDestroySpawner(go, 0));
                ep.UpdateEffects(0.0f);

                yield return new WaitForSeconds(0.7f);
                
                if (isSimpleJewel)
                {
                    gf.m3Logic.OnMatchJewel(itr, MatchType.Bonus, true);
                }
            }

            isComplete = true;
        }
    }

    /// <summary>
    /// Horizontal broom booster: starts at the leftmost cell of the chosen row and moves right one
    /// column per 0.2 s, matching each cell before moving onto it, then shrinks to zero.
    /// </summary>
    public class BroomAction : CompleteAction {
        public BroomAction(GameField gf, Index index) : base(null) {
            gf.StartCoroutine(DestroyHorizontalLine(gf, index));
        }

        IEnumerator DestroyHorizontalLine(GameField gf, Index index) {

            GameObject go = UIBonusDragAndDrop.TakeObject;
            if(go == null) {
                go = Spawner.Instantiate("Broom", gf.transform);
            }
            var ep = Fx.FxManager.GetEffectProc(go);
            index = gf.algorithm.GetLeftCell(index.j);
            var pos = (Vector2)gf.IndexToWorldPoint(index);
            if(UIBonusDragAndDrop.TakeObject)
                ep.AddEffect(new Fx.FxMoveTo(go, 0.2f) { to = pos, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
            else {
                go.transform.localPosition = pos;
                ep.AddEffect(new Fx.FxScale(go, 0.2f) { from = Vector2.zero, to = Vector2.one, transitionFunction = Fx.Transitions.easeIn, isLocal = true });
            }
            ep.AddEffect(new Fx.FxPlayAnim(go, 0, "anim"));
            ep.UpdateEffects(0.0f);

            yield return new WaitForSeconds(0.2f);

            while(index.i < gf.field.cols) {
                gf.m3Logic.OnMatchJewel(gf.field.IndexToItr(index), MatchType.Bonus, true);
                yield return new WaitForSeconds(0.2f);
                pos = (Vector2)gf.IndexToWorldPoint(index);
                ep.AddEffect(new Fx.FxMoveTo(go, 0.2f) { to = pos, isLocal = true });
                ++index.i;
            }
            ep.AddEffect(new Fx.FxScaleTo(go, 0.2f) { to = Vector2.zero, transitionFunction = Fx.Transitions.easeOut, isLocal = true });
            ep.AddEffect(new Fx.FxDestroySpawner(go, 0));
            ep.UpdateEffects(0.0f);

            yield return new WaitForSeconds(0.5f);

            isComplete = true;
        }
    }
	
    /// <summary>
    /// Moves the jewel at index two rows down: it shrinks and sinks half a cell over 0.2 s, is
    /// removed, and a new jewel grows in at the target from half a cell above. The target cell
    /// stays locked for the whole move, and target points to the new jewel at the end.
    /// </summary>
    public class BailerAction : CompleteAction {
        Fx.EffectProc ep = null;

        public BailerAction(GameField gf, Index index) : base(null) {
            // Works on a copy, so later changes to the caller's Index do not move the coroutine's
            // cell while it waits.
            gf.StartCoroutine(MoveJewelDown(gf, index.Clone()));
        }

        IEnumerator MoveJewelDown(GameField gf, Index index) {
            float fxTime = 0.2f;
            bool isJewelDown = gf.algorithm.IsJewelDown(index);
            var curItr = gf.field.IndexToItr(index);
            var jewel = gf.GetJewel(curItr);
            var downIndex = index.Clone();

            // j grows downward, as the drill's walk shows, so a jewel at j 4 lands at j 6.
            downIndex.j += 2;
            var downItr = gf.field.IndexToItr(downIndex);
            int oldJewelType = gf.field.GetType(index);

            gf.field.SetLock(downIndex, true);
            var pos = jewel.transform.position;
            var p = Fx.FxManager.GetEffectProc(jewel.gameObject);
            p.AddEffect(new Fx.FxScale(jewel.gameObject, fxTime) { from = Vector3.one, to = Vector3.zero, isNext = true });
            p.AddEffect(new Fx.FxMove(jewel.gameObject, fxTime) { from = pos, to = pos + Vector3.down * GameField.cellSize * 0.5f });
            yield return new WaitForSeconds(fxTime);
            gf.RemoveJewel(curItr);
            int jewelType = oldJewelType;
            // When IsJewelDown is false, random types are written to the target until one equals
            // the old type or forms no match; the lock is lifted only for that rewrite.
            if(!isJewelDown) {
                gf.field.SetLock(downIndex, false);
                do {
                    jewelType = gf.algorithm.GetRandomTypeJewel();
                    gf.field.SetType(downItr, jewelType);
                } while(oldJewelType != jewelType && gf.algorithm.IsMatch(downItr));
                gf.field.SetLock(downIndex, true);
            }

            // jewelType is still the old type when IsJewelDown is true.
            jewel = gf.AddNewJewel(downIndex, jewelType);
            pos = jewel.transform.position;
            p = Fx.FxManager.GetEffectProc(jewel.gameObject);
            p.AddEffect(new Fx.FxScale(jewel.gameObject, fxTime) { from = Vector3.zero, to = Vector3.one, isNext = true });
            p.AddEffect(new Fx.FxMove(jewel.gameObject, fxTime) { from = pos + Vector3.up * GameField.cellSize * 0.5f, to = pos });
            p.UpdateEffects(0f);

            yield return new WaitForSeconds(fxTime);
            // The unlock and the target handover wait until the grow-in finishes.
            gf.field.SetLock(downIndex, false);
            target = jewel.transform;
            isComplete = true;
        }
    }
}
