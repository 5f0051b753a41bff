using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stat name is set in the inspector, but this component does nothing with it.
/// </summary>
public class UISliderStat : MonoBehaviour
{
    public string statName = string.Empty;

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
