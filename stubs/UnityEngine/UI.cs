// Stand-in for the Unity engine (UnityEngine.UI components, holding state only): not Unity's code; written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;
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
    [field: SerializeField] public Sprite sprite { get; set; }
}

public class Selectable : UIBehaviour {
    [field: SerializeField] public bool interactable { get; set; } = true;

    // Host side: a player's touch: runs act if the control is active and interactable; a handler's
    // exception is reported as a script's in a frame, and the game goes on.
    protected bool Touch(Action act) {
        if (!IsActive() || !interactable) return false;
        try {
            act();
        } catch (Exception ex) {
            Engine.Report(ex);
        }
        return true;
    }
}

public class Button : Selectable {
    [field: SerializeField] public UnityEvent onClick { get; set; } = new();

    // Host side: a player's click raises onClick.
    public bool Click() => Touch(onClick.Invoke);
}

// Turning one on turns off the other toggles of its group; isOn raises onValueChanged only on a change.
public class Toggle : Selectable {
    [SerializeField] bool _isOn;
    [SerializeField] ToggleGroup _group;

    [field: SerializeField] public UnityEvent<bool> onValueChanged { get; set; } = new();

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
            onValueChanged.Invoke(value);
        }
    }

    // Host side: a player's tap switches it.
    public bool Click() => Touch(() => isOn = !isOn);
}

public class ToggleGroup : UIBehaviour {
    IEnumerable<Toggle> On => Engine.components.OfType<Toggle>().Where(t => !t._destroyed && ReferenceEquals(t.group, this) && t.isOn);

    public bool AnyTogglesOn() => On.Any(t => t.isActiveAndEnabled);

    internal void TurnOthersOff(Toggle on) {
        foreach (Toggle t in On.Where(t => !ReferenceEquals(t, on)).ToList()) t.isOn = false;
    }
}

public class Slider : Selectable {
    [SerializeField] float _maxValue = 1f, _value;

    [field: SerializeField] public UnityEvent<float> onValueChanged { get; set; } = new();

    public float maxValue {
        get => _maxValue;
        set {
            _maxValue = value;
            this.value = _value;
        }
    }

    // Clamped between 0 and maxValue; raises onValueChanged on a change.
    public float value {
        get => _value;
        set {
            float v = Mathf.Clamp(value, Math.Min(0f, _maxValue), Math.Max(0f, _maxValue));
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }
}

public class InputField : Selectable {
    [SerializeField] string _text = string.Empty;

    public string text { get => _text; set => _text = value ?? string.Empty; }

    [field: SerializeField] public UnityEvent<string> onEndEdit { get; set; } = new();

    // Host side: the player types value and ends the edit.
    public bool EndEdit(string value) => Touch(() => {
        text = value;
        onEndEdit.Invoke(value);
    });
}

public class LayoutElement : UIBehaviour {
    [field: SerializeField] public float minHeight { get; set; } = -1f;
    [field: SerializeField] public float preferredHeight { get; set; } = -1f;
}

// No layout is computed.
public class GridLayoutGroup : UIBehaviour { }
