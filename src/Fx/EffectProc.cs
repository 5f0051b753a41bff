using System.Collections.Generic;
using UnityEngine;

namespace Fx {
    /// <summary>
    /// Runs a queue of effects on its object. Each effect starts when the one added before it
    /// ends, or together with it when that one has isNext set.
    /// </summary>
    public class EffectProc : MonoBehaviour {
        // Frame-time slack, so a chain of steps that add up to an effect's time ends it.
        const float kEpsilon = 1e-4f;

        public bool unscaled;

        List<Effect> _effects = new List<Effect>();
        // The last effect started: it decides when the next one starts.
        Effect _last;
        float _time;

        public bool haveFx {
            get { return _effects.Count > 0; }
        }

        void Update() {
            UpdateEffects(unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public void AddEffect(Effect effect) {
            if(effect != null)
                _effects.Add(effect);
        }

        public void UpdateEffects(float dt) {
            if(_effects.Count == 0) {
                _time = 0;
                _last = null;
            }
            float frameStart = _time;
            _time += dt;

            // Effects end in time order, so the ones they let start read their end state.
            while(true) {
                StartReady(frameStart);
                Effect ended = null;
                foreach(var e in _effects) {
                    if(e.isStarted && e.endTime <= _time + kEpsilon && (ended == null || e.endTime < ended.endTime))
                        ended = e;
                }
                if(ended == null)
                    break;
                _effects.Remove(ended);
                ended.Finish();
            }

            for(int i = 0; i < _effects.Count; i++) {
                if(_effects[i].isStarted)
                    _effects[i].Apply(_time);
            }
        }

        void StartReady(float frameStart) {
            while(true) {
                Effect next = null;
                foreach(var e in _effects) {
                    if(!e.isStarted) {
                        next = e;
                        break;
                    }
                }
                if(next == null)
                    return;

                float at = frameStart;
                if(_last != null) {
                    if(_last.isNext)
                        at = _last.startTime;
                    else if(!_effects.Contains(_last))
                        at = _last.endTime;
                    else
                        return;
                }
                _last = next;
                next.Begin(Mathf.Max(at, frameStart));
            }
        }

        // Drops the effects where they are.
        public void ClearEffects() {
            _effects.Clear();
            _last = null;
        }

        // Ends every effect at its end state, in order; effects their callbacks add end too.
        public void DoneEffects() {
            while(_effects.Count > 0) {
                var e = _effects[0];
                _effects.RemoveAt(0);
                if(!e.isStarted)
                    e.Begin(_time);
                e.Finish();
            }
            _last = null;
        }
    }
}
