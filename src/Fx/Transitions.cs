using UnityEngine;

namespace Fx {
    // Maps an effect's progress 0..1 to the share of the change applied.
    public delegate float TransitionFunc(float t);

    public static class Transitions {
        public static readonly TransitionFunc easeIn = t => t * t;

        public static readonly TransitionFunc easeOut = t => t * (2f - t);

        public static readonly TransitionFunc easeInOut = t => t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;

        // Up to 1 at the middle and back to 0 at the end, for pulses.
        public static readonly TransitionFunc sin00 = t => Mathf.Sin(t * Mathf.PI);
    }
}
