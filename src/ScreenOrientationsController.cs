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
/// Follows the screen's shape and tells everyone when it changes: through the event and the
/// "OnChangeOrientation" message to every object.
/// </summary>
public class ScreenOrientationsController : MonoBehaviour
{
    public static ScreenOrient curScreenOrientation = ScreenOrient.Portrait;

    public static bool isPortrait
    {
        get { return curScreenOrientation == ScreenOrient.Portrait || curScreenOrientation == ScreenOrient.iPadPortrait; }
    }

    public static event Action<ScreenOrient> OnChangeOrientation;

    static ScreenOrient current
    {
        get
        {
            float w = Screen.width, h = Screen.height;
            // Shapes closer to square than 3:2 are the tablet's.
            bool pad = Mathf.Max(w, h) < 1.5f * Mathf.Min(w, h);
            if (h > w) return pad ? ScreenOrient.iPadPortrait : ScreenOrient.Portrait;
            return pad ? ScreenOrient.iPadLandscape : ScreenOrient.Landscape;
        }
    }

    void Awake()
    {
        curScreenOrientation = current;
    }

    void Update()
    {
        var orient = current;
        if (orient == curScreenOrientation) return;
        curScreenOrientation = orient;
        if (OnChangeOrientation != null) OnChangeOrientation(orient);
        foreach (var go in FindObjectsOfType<GameObject>()) go.SendMessage("OnChangeOrientation", orient, SendMessageOptions.DontRequireReceiver);
    }
}
