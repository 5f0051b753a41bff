using UnityEngine;
using UnityEngine.UI;

public class UITestSyncSlider : MonoBehaviour
{
    public Text text;
    public Slider slider;

    // Update is called once per frame
    void Update ()
    {
        text.text = slider.value.ToString();
    }
}
