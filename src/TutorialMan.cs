using UnityEngine;

/// <summary>
/// The tutorial: steps that wait for game events.
/// </summary>
public class TutorialMan : MonoBehaviour
{
    public static TutorialMan inst { get; private set; }

    public enum Event
    {
        ShowLevelPanel,
        ShowTasks
    }

    void Awake()
    {
        inst = this;
    }

    public bool HaveStepByEvent(Event e)
    {
        return false;
    }

    public void Notify(Event e)
    {
    }
}
