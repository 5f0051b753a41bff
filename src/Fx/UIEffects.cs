/*
 * Effects that drive UI state over an effect's run: a slider value, a number counted in a Text, a
 * thrown position and an Image's alpha. Each reads its start value in OnBegin, not in the
 * constructor, so it starts from whatever the UI shows when the effect begins. Each OnUpdate then
 * blends that start and its target by k.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fx {
    public class UISliderFx : Effect {
        Slider _slider;
        float _value;
        float _from;

        /// <summary>
        /// A null slider gives the base a null object, and both hooks then do nothing.
        /// </summary>
        public UISliderFx(Slider slider, float time, float value) : base(slider != null ? slider.gameObject : null, time) {
            _slider = slider;
            _value = value;
        }

        protected override void OnBegin() {
            if(_slider != null)
                _from = _slider.value;
        }

        protected override void OnUpdate(float k) {
            if(_slider != null)
                _slider.value = _from + (_value - _from) * k;
        }
    }

    // Counts a Text from the number it shows to value.
    public class UICounterFx : Effect {
        Text _text;
        int _value;
        int _from;

        public UICounterFx(Text text, float time, int value) : base(text != null ? text.gameObject : null, time) {
            _text = text;
            _value = value;
        }

        protected override void OnBegin() {
            // Text that is not a whole number, or a missing Text, counts from 0. Counting from
            // "40" to 100 shows 70 at k 0.5.
            if(_text == null || !int.TryParse(_text.text, out _from))
                _from = 0;
        }

        protected override void OnUpdate(float k) {
            if(_text != null)
                _text.text = Mathf.RoundToInt(_from + (_value - _from) * k).ToString();
        }
    }

    // A throw in UI space: velocity and gravity in units per second, on the world position
    // (local with isLocal).
    public class UIGravityFx : Effect {
        public Vector2 velocity;
        public Vector2 gravity;
        Vector3 _from;

        public UIGravityFx(GameObject target, float time) : base(target, time) {
        }

        protected override void OnBegin() {
            _from = GetPosition();
        }

        protected override void OnUpdate(float k) {
            // k times time gives seconds. With time 1, k 0.5, velocity (0,100) and gravity
            // (0,-200), the object moves 50 - 25 = 25 units up.
            float t = k * time;
            SetPosition(_from + (Vector3)(velocity * t + gravity * (0.5f * t * t)));
        }
    }

    // Fades the Image's alpha from alphaMax to alphaMin.
    public class UIImageFadeFx : Effect {
        public float alphaMin = 0f;
        public float alphaMax = 1f;
        Image _image;

        public UIImageFadeFx(GameObject target, float time) : base(target, time) {
        }

        protected override void OnBegin() {
            _image = obj.GetComponent<Image>();
        }

        protected override void OnUpdate(float k) {
            if(_image == null)
                return;
            var color = _image.color;
            // With the default alphas, k 0.25 gives alpha 0.75.
            color.a = alphaMax + (alphaMin - alphaMax) * k;
            _image.color = color;
        }
    }
}
