/*
 * Effects for EffectProc's queue. The move, scale, turn and throw effects override OnUpdate and
 * set the object's state from k. MoveTo, ScaleTo, RotateTo and Gravity read their start value in
 * OnBegin, so when queued after another effect they carry on from where it left the object. The
 * rest override only OnEnd and act once, so their time serves as a delay before a layer change,
 * particle switch, animation, pool release, destroy, message, sound or activation.
 */
using UnityEngine;

namespace Fx {
    // Moves from `from` to `to`: world position, or local with isLocal.
    public class FxMove : Effect {
        public Vector3 from;
        public Vector3 to;

        public FxMove(GameObject target, float time) : base(target, time) {
        }

        protected override void OnUpdate(float k) {
            // from is fixed, so the first update puts the object at from, whatever an earlier
            // effect did to it.
            SetPosition(Lerp(from, to, k));
        }
    }

    public class FxMoveTo : Effect {
        public Vector3 to;
        Vector3 _from;

        public FxMoveTo(GameObject target, float time) : base(target, time) {
        }

        protected override void OnBegin() {
            // The start is read when the effect begins, not when it is made. EffectProc finishes
            // earlier effects before starting the next, so a MoveTo queued after a move starts at
            // that move's end point.
            _from = GetPosition();
        }

        protected override void OnUpdate(float k) {
            SetPosition(Lerp(_from, to, k));
        }
    }

    // Scale effects work on localScale; callers read and pass local scales.
    public class FxScale : Effect {
        public Vector3 from;
        public Vector3 to;

        public FxScale(GameObject target, float time) : base(target, time) {
        }

        protected override void OnUpdate(float k) {
            obj.transform.localScale = Lerp(from, to, k);
        }
    }

    public class FxScaleTo : Effect {
        public Vector3 to;
        Vector3 _from;

        public FxScaleTo(GameObject target, float time) : base(target, time) {
        }

        protected override void OnBegin() {
            _from = obj.transform.localScale;
        }

        protected override void OnUpdate(float k) {
            obj.transform.localScale = Lerp(_from, to, k);
        }
    }

    /// <summary>
    /// Turns localEulerAngles.z to to.z without wrapping, so a `to` past 360 spins that many
    /// degrees.
    /// </summary>
    public class FxRotateTo : Effect {
        public Vector3 to;
        Vector3 _from;

        public FxRotateTo(GameObject target, float time) : base(target, time) {
        }

        protected override void OnBegin() {
            _from = obj.transform.localEulerAngles;
        }

        protected override void OnUpdate(float k) {
            var angles = _from;
            // Only z is blended; x and y keep their start values. For example, going from z 30 to
            // 390 gives z 210 at k 0.5, a full 360-degree turn over the run.
            angles.z = _from.z + (to.z - _from.z) * k;
            obj.transform.localEulerAngles = angles;
        }
    }

    // A throw: force is the start velocity, gravity the acceleration, in units per second.
    public class FxGravity : Effect {
        public Vector2 force;
        public Vector3 gravity;
        Vector3 _from;

        public FxGravity(GameObject target, float time) : base(target, time) {
        }

        protected override void OnBegin() {
            _from = GetPosition();
        }

        protected override void OnUpdate(float k) {
            // k times time gives the seconds since start. For example, with force (0,5), gravity
            // (0,-10,0) and time 1, k 0.5 gives an offset of 2.5 - 1.25 = 1.25 up, and k 1 gives 5
            // - 5 = 0, back at the start height.
            float t = k * time;
            SetPosition(_from + (Vector3)force * t + gravity * (0.5f * t * t));
        }
    }

    public class FxChangeSortingLayerChilds : Effect {
        string _layerName;

        public FxChangeSortingLayerChilds(GameObject target, float time, string layerName) : base(target, time) {
            _layerName = layerName;
        }

        protected override void OnEnd() {
            // The true argument includes inactive children, and a SpriteRenderer on the object
            // itself is changed too.
            foreach(var sr in obj.GetComponentsInChildren<SpriteRenderer>(true))
                sr.sortingLayerName = _layerName;
        }
    }

    public class FxPartSysTurn : Effect {
        bool _on;

        public FxPartSysTurn(GameObject target, float time, bool on) : base(target, time) {
            _on = on;
        }

        protected override void OnEnd() {
            foreach(var ps in obj.GetComponentsInChildren<ParticleSystem>(true)) {
                if(_on)
                    ps.Play();
                else
                    ps.Stop();
            }
        }
    }

    public class FxPlayAnim : Effect {
        string _state;

        public FxPlayAnim(GameObject target, float time, string state) : base(target, time) {
            _state = state;
        }

        protected override void OnEnd() {
            // The object's own Animator wins; otherwise the first active one among its children is
            // used, and with none, nothing plays.
            var animator = obj.GetComponent<Animator>();
            if(animator == null)
                animator = obj.GetComponentInChildren<Animator>();
            if(animator != null)
                animator.Play(_state);
        }
    }

    // Hands an object made by Spawner.Instantiate back to the pool, without its leftover effects.
    public class FxDestroySpawner : Effect {
        public FxDestroySpawner(GameObject target, float time) : base(target, time) {
        }

        protected override void OnEnd() {
            // ClearEffects drops the queued effects without finishing them, so none of them reach
            // their end state on the reused object.
            var proc = obj.GetComponent<EffectProc>();
            if(proc != null)
                proc.ClearEffects();
            Spawner.Release(obj);
        }
    }

    public class FxDestroy : Effect {
        public FxDestroy(GameObject target, float time) : base(target, time) {
        }

        protected override void OnEnd() {
            Object.Destroy(obj);
        }
    }

    public class FxMessage : Effect {
        string _methodName;

        public FxMessage(GameObject target, float time, string methodName) : base(target, time) {
            _methodName = methodName;
        }

        protected override void OnEnd() {
            // SendMessage by default requires a receiver, so a method the object lacks logs an
            // error.
            obj.SendMessage(_methodName);
        }
    }

    public class FxPlaySound : Effect {
        string _soundName;

        /// <summary>
        /// There is no target object; nothing plays while Sounds.inst is missing.
        /// </summary>
        public FxPlaySound(float time, string soundName) : base(null, time) {
            _soundName = soundName;
        }

        protected override void OnEnd() {
            if(Sounds.inst != null)
                Sounds.inst.Play(_soundName);
        }
    }

    // Sets the object active or inactive when it ends.
    public class FxTurnActive : Effect {
        /// <summary>
        /// True by default, so the two-argument constructor turns the object on.
        /// </summary>
        public bool active = true;

        public FxTurnActive(GameObject target, float time) : base(target, time) {
        }

        public FxTurnActive(GameObject target, float time, bool active) : base(target, time) {
            this.active = active;
        }

        protected override void OnEnd() {
            obj.SetActive(active);
        }
    }
}
