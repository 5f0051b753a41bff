/*
 * Plays the Animator state "trigger" whenever the named GameStatistic stat reports a change,
 * subscribed from Start until destroy; the value is ignored.
 */
using UnityEngine;


public class UIStatAnimTrigger : MonoBehaviour
{
    private Animator animator;
    public string statName;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        GameStatistic.inst.RegisterCallback(statName, RefreshLabel);
    }

    public void OnDestroy()
    {
        GameStatistic.inst.UnregisterCallback(statName, RefreshLabel);
    }

    void RefreshLabel(float value)
    {
        animator.Play("trigger");
    }
}
