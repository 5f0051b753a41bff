using UnityEngine;

/// <summary>
/// The tutorial: one tip per event, shown the first time the event comes ("tut_" + event).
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
        return !GameSave.GetData("tut_" + e, false);
    }

    public void Notify(Event e)
    {
        if (!HaveStepByEvent(e)) return;
        GameSave.SetData("tut_" + e, true);
        UIMsgPanel.inst.ShowMsg("tutorial", "tut_" + e, null);
    }
}
