/*
 * Runs one timed step for a runner that calls Begin, then Apply each frame, then Finish. Begin
 * resolves obj as the target or its descendant named targetName, and marks the effect skipped if
 * that is missing; otherwise it calls OnBegin. Apply turns elapsed time into progress from 0 to 1,
 * eased by transitionFunction, and hands it to OnUpdate. Finish applies progress 1, then calls
 * OnEnd while the object lives. onComplete runs even if the object was destroyed. Subclasses
 * override the three hooks and move obj through GetPosition and SetPosition, which follow isLocal.
 */
using System;
using UnityEngine;

namespace Fx {
    /// <summary>
    /// One step of an EffectProc queue. The base class does nothing over its time, so
    /// new Effect(null, t) is a pause.
    /// </summary>
    public class Effect {
        public bool isNext;
        public bool isLocal;
        public string targetName;
        public Action onComplete;
        public TransitionFunc transitionFunction;

        protected GameObject target;
        protected float time;
        // What the effect acts on: target, or its child named targetName.
        protected GameObject obj;

        internal float startTime;
        internal bool isStarted;

        bool _hasTarget;
        bool _skip;

        public Effect(GameObject target, float time) {
            this.target = target;
            this.time = time;
            // ReferenceEquals tells "no target given" apart from a destroyed Unity object. Without
            // a target the effect never skips, so it works as a pause or a bare callback.
            _hasTarget = !ReferenceEquals(target, null);
        }

        internal float endTime {
            // A negative time counts as zero, so such an effect ends at its start.
            get { return startTime + Mathf.Max(time, 0f); }
        }

        // Direct children first, then deeper.
        public static Transform FindChild(string name, Transform parent) {
            for(int i = 0; i < parent.childCount; i++) {
                var child = parent.GetChild(i);
                if(child.name == name)
                    return child;
            }
            for(int i = 0; i < parent.childCount; i++) {
                var found = FindChild(name, parent.GetChild(i));
                if(found != null)
                    return found;
            }
            return null;
        }

        internal void Begin(float at) {
            startTime = at;
            isStarted = true;
            obj = target;
            if(_hasTarget && target != null && !string.IsNullOrEmpty(targetName)) {
                var child = FindChild(targetName, target.transform);
                obj = child != null ? child.gameObject : null;
            }
            // A target destroyed before its turn (or a missing child) is skipped.
            _skip = _hasTarget && obj == null;
            if(!_skip)
                OnBegin();
        }

        internal void Apply(float now) {
            // Example: time 0.5, startTime 2, now 2.25 gives k 0.5. A zero time jumps straight to
            // 1.
            float k = time > 0 ? Mathf.Clamp01((now - startTime) / time) : 1f;
            Step(k);
        }

        internal void Finish() {
            Step(1f);
            // onComplete fires even for a skipped or destroyed object, so logic chained on it
            // still runs on time.
            if(IsAlive())
                OnEnd();
            if(onComplete != null)
                onComplete();
        }

        void Step(float k) {
            if(!IsAlive())
                return;
            OnUpdate(transitionFunction != null ? transitionFunction(k) : k);
        }

        bool IsAlive() {
            if(_skip)
                return false;
            // If the object is destroyed after Begin, later steps and OnEnd stop.
            if(_hasTarget && obj == null) {
                _skip = true;
                return false;
            }
            return true;
        }

        // Reads the start state.
        protected virtual void OnBegin() {
        }

        // k is the eased progress, 1 at the end.
        protected virtual void OnUpdate(float k) {
        }

        protected virtual void OnEnd() {
        }

        protected Vector3 GetPosition() {
            return isLocal ? obj.transform.localPosition : obj.transform.position;
        }

        protected void SetPosition(Vector3 pos) {
            if(isLocal)
                obj.transform.localPosition = pos;
            else
                obj.transform.position = pos;
        }

        /// <summary>
        /// The result is unclamped, so an easing beyond 0..1 carries the point past a or b.
        /// </summary>
        protected static Vector3 Lerp(Vector3 a, Vector3 b, float k) {
            return a + (b - a) * k;
        }
    }
}
