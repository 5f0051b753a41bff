/*
 * Publishes the most recently awakened instance as current, so other code can reach its handPoint
 * transform.
 */
using UnityEngine;

using Match3;

public class UIIndiaManLogic : MonoBehaviour
{
    public static UIIndiaManLogic current { get; private set; }
    public Transform handPoint;
    // Use this for initialization
    void Awake()
    {
        current = this;
    }
}
