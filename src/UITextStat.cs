/*
 * Shows a GameStatistic stat as plain text, subscribed while enabled and refreshed on enable and
 * Start. Start, OnEnable and RefreshLabel are virtual for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextStat : MonoBehaviour
{
    private Text label;
    public string statName;

    /// <summary>
    /// Reads return an empty string and writes are dropped when no Text is found.
    /// </summary>
    public string text
    {
        get { return label != null? label.text : string.Empty; }
        set { if (label != null) label.text = value; }
    }

	void Awake ()
	{
        if(label == null)
		    label = GetComponent<Text>();
	}

    protected virtual void Start()
    {
        RefreshLabel(GameStatistic.inst.GetStatValue(statName));
    }

    void OnDisable()
    {
        GameStatistic.inst.UnregisterCallback(statName, RefreshLabel);
    }

    protected virtual void OnEnable()
    {
        GameStatistic.inst.RegisterCallback(statName, RefreshLabel);
        RefreshLabel(GameStatistic.inst.GetStatValue(statName));
    }

    protected virtual void RefreshLabel(float value)
    {
        text = value.ToString();
    }
}
