/*
 * Animates a Text toward a GameStatistic stat's value. Callbacks only store the new value; the
 * next Update starts a UICounterFx toward it over timeFx seconds with ease-out, replacing any
 * running one.
 */
using UnityEngine;
using UnityEngine.UI;
using Fx;

public class UITextCounter : MonoBehaviour
{
    private Text label;
    public string statName;
    public bool playOnStart;
    public float timeFx = 0.2f;
    private int curValue;
    private EffectProc effects;
    private bool isStarted;

    void Awake()
    {
        if (label == null)
            label = GetComponent<Text>();
        effects = GetComponent<EffectProc>();
        if (effects == null)
        {
            effects = gameObject.AddComponent<EffectProc>();
        }
    }

    void Start()
    {
        // With playOnStart, the label starts at "0" and counts up to the current value; otherwise
        // the value is written directly.
        if (playOnStart)
        {
            label.text = "0";
            RefreshLabel(GameStatistic.inst.GetStatValue(statName));
        }
        else
            label.text = GameStatistic.inst.GetStatValue(statName).ToString();
        isStarted = true;
    }

    void OnDisable()
    {
        GameStatistic.inst.UnregisterCallback(statName, RefreshLabel);
    }

    void OnEnable()
    {
        GameStatistic.inst.RegisterCallback(statName, RefreshLabel);
        // Later enables rerun Start to resync the label with the stat.
        if (isStarted)
            Start();
    }

    void Update()
    {
        // Only positive values animate; a change to 0 or below leaves the label as is.
        if (curValue > 0)
        {
            effects.ClearEffects();

            UICounterFx fx = new UICounterFx(label, timeFx, curValue);
            fx.transitionFunction = Transitions.easeOut;
            effects.AddEffect(fx);
            curValue = 0;
        }
    }

    void RefreshLabel(float value)
    {
        // Truncated to int: 2.9 becomes 2.
        curValue = (int)value;
    }
}
