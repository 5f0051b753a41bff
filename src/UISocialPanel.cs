/*
 * Panel that exposes its most recently awoken instance through the static current.
 */
using UnityEngine;

public class UISocialPanel : UIBasePanel
{
    public static UISocialPanel current { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        current = this;
    }
}
