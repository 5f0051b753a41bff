using System;
using UnityEngine;

public enum ScreenOrient
{
    Portrait,
    Landscape,
    iPadPortrait,
    iPadLandscape
}

/// <summary>
/// Follows the screen's shape and tells everyone when it changes.
/// </summary>
public class ScreenOrientationsController : MonoBehaviour
{
    public static ScreenOrient curScreenOrientation = ScreenOrient.Portrait;

    public static bool isPortrait
    {
        get { return curScreenOrientation == ScreenOrient.Portrait || curScreenOrientation == ScreenOrient.iPadPortrait; }
    }

    public static event Action<ScreenOrient> OnChangeOrientation;
}
