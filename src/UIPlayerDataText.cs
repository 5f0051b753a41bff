/*
 * Label that shows a named PlayerData value, registered for updates while enabled and refreshed at
 * start and on each later enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerDataText : MonoBehaviour
{
	Text label;
	
	public string text 
	{
		get{ return label != null ? label.text : string.Empty; }
		set{ if(label != null) label.text = value; }
	}
	
	void Awake()
	{
		if(label == null)
			label = GetComponent<Text>();
	}
	
	public string dataName;

    protected bool isStart;
	
	protected virtual void Start() 
	{
		RefreshLabel(Exp.PlayerData.GetFloat(dataName));
        isStart = true;
	}

	void OnDisable()
	{
		Exp.PlayerData.Unregister(dataName, RefreshLabel);
	}
	
	protected virtual void OnEnable() 
	{
		Exp.PlayerData.Register(dataName, RefreshLabel);
        // Start reruns on re-enable because updates were unregistered while the label was
        // disabled.
        if(isStart)
            Start();
	}
	
	protected virtual void RefreshLabel(float value)
	{
		if(text != null)
		{
			text = value.ToString();
		}
	}
}
