// Stand-in for the Unity engine (UnityEngine.UI components, holding state only): not Unity's code; written from the game's callers.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class UIBehaviour : MonoBehaviour {
    public virtual bool IsActive() => isActiveAndEnabled;
}

public class Graphic : UIBehaviour {
    [SerializeField] Color _color = Color.white;

    public virtual Color color { get => _color; set => _color = value; }
}

public class Text : Graphic {
    [SerializeField] string _text = string.Empty;

    public virtual string text { get => _text; set => _text = value ?? string.Empty; }
}

public class Image : Graphic {
    [SerializeField] Sprite _sprite;
    [SerializeField] float _fillAmount = 1f;

    public Sprite sprite { get => _sprite; set => _sprite = value; }

    public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
}

public class Selectable : UIBehaviour {
    [SerializeField] bool _interactable = true;

    public bool interactable { get => _interactable; set => _interactable = value; }
}

public class Button : Selectable {
    [SerializeField] UnityEvent _onClick = new UnityEvent();

    public UnityEvent onClick { get => _onClick; set => _onClick = value; }

    public bool Click() {
        if (!IsActive() || !interactable) return false;
        _onClick.Invoke();
        return true;
    }
}

public class Toggle : Selectable {
    [SerializeField] bool _isOn;
    [SerializeField] ToggleGroup _group;
    [SerializeField] UnityEvent<bool> _onValueChanged = new UnityEvent<bool>();

    public UnityEvent<bool> onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }

    public ToggleGroup group {
        get => _group;
        set {
            _group = value;
            if (_isOn && _group) _group.TurnOthersOff(this);
        }
    }

    public bool isOn {
        get => _isOn;
        set {
            if (_isOn == value) return;
            _isOn = value;
            if (value && _group) _group.TurnOthersOff(this);
            _onValueChanged.Invoke(value);
        }
    }
}

public class ToggleGroup : UIBehaviour {
    [SerializeField] bool _allowSwitchOff;

    public bool allowSwitchOff { get => _allowSwitchOff; set => _allowSwitchOff = value; }

    public bool AnyTogglesOn() {
        foreach (Component c in Engine.components) if (c is Toggle t && !t._destroyed && ReferenceEquals(t.group, this) && t.isOn && t.isActiveAndEnabled) return true;
        return false;
    }

    internal void TurnOthersOff(Toggle on) {
        var others = new System.Collections.Generic.List<Toggle>();
        foreach (Component c in Engine.components) if (c is Toggle t && !ReferenceEquals(t, on) && !t._destroyed && ReferenceEquals(t.group, this) && t.isOn) others.Add(t);
        foreach (Toggle t in others) t.isOn = false;
    }
}

public class Slider : Selectable {
    [SerializeField] float _minValue;
    [SerializeField] float _maxValue = 1f;
    [SerializeField] float _value;
    [SerializeField] UnityEvent<float> _onValueChanged = new UnityEvent<float>();

    public UnityEvent<float> onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }

    public float minValue {
        get => _minValue;
        set {
            _minValue = value;
            this.value = _value;
        }
    }

    public float maxValue {
        get => _maxValue;
        set {
            _maxValue = value;
            this.value = _value;
        }
    }

    public float value {
        get => _value;
        set {
            float v = Mathf.Clamp(value, Math.Min(_minValue, _maxValue), Math.Max(_minValue, _maxValue));
            if (v == _value) return;
            _value = v;
            _onValueChanged.Invoke(v);
        }
    }
}

public class InputField : Selectable {
    [SerializeField] string _text = string.Empty;

    public string text { get => _text; set => _text = value ?? string.Empty; }
}

public class LayoutElement : UIBehaviour {
    [SerializeField] float _minHeight = -1f;
    [SerializeField] float _preferredHeight = -1f;

    public float minHeight { get => _minHeight; set => _minHeight = value; }

    public float preferredHeight { get => _preferredHeight; set => _preferredHeight = value; }
}

public class GridLayoutGroup : UIBehaviour { }
