/*
 * Shows the warn object while GameTaskManager reports isNotify. It refreshes once at start,
 * subscribes to RefreshTaskEvent in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class UIGameTaskWarn : MonoBehaviour
{
    public GameObject warn;

	// Use this for initialization
	void Start()
    {
        if (GameTaskManager.inst)
        {
            GameTaskManager.inst.RefreshTaskEvent += Refresh;
        }
        
        Refresh();
    }

    void OnDestroy()
    {
        if (GameTaskManager.inst)
        {
            GameTaskManager.inst.RefreshTaskEvent -= Refresh;
        }
    }

    void Refresh()
    {
        if (warn && GameTaskManager.inst)
        {
            warn.SetActive(GameTaskManager.inst.isNotify);
        }
    }
}
