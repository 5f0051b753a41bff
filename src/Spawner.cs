using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of objects made from the prefabs of its Assets by name; a released object is handed
/// out again for the same name and gets "Reset".
/// </summary>
public class Spawner : MonoBehaviour
{
    public static Spawner inst { get; private set; }

    public Assets assets { get { return GetComponent<Assets>(); } }

    Dictionary<string, Stack<GameObject>> _free = new Dictionary<string, Stack<GameObject>>();
    Dictionary<GameObject, string> _names = new Dictionary<GameObject, string>();

    void Awake()
    {
        inst = this;
    }

    public static GameObject Instantiate(string name, Transform parent)
    {
        return null;
    }

    public static void Release(GameObject go)
    {
    }
}
