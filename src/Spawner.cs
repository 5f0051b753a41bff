using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of objects made from the prefabs of its Assets by name; a released object is handed
/// out again for the same name. Every object handed out gets "Reset".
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
        Stack<GameObject> free;
        GameObject go = null;
        if (inst._free.TryGetValue(name, out free))
            while (go == null && free.Count > 0) go = free.Pop();
        if (go != null)
        {
            go.transform.SetParent(parent, false);
            go.SetActive(true);
        }
        else
        {
            var prefab = inst.assets.GetPrefab(name);
            if (prefab == null) return null;
            go = Instantiate(prefab, parent, false);
            inst._names[go] = name;
        }
        // A new object starts afresh as much as a reused one.
        go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        return go;
    }

    /// <summary>
    /// Deactivates the object and keeps it for the next Instantiate of its name; an object the
    /// pool did not make is destroyed.
    /// </summary>
    public static void Release(GameObject go)
    {
        string name;
        if (go == null) return;
        if (!inst || !inst._names.TryGetValue(go, out name))
        {
            Destroy(go);
            return;
        }
        go.SetActive(false);
        go.transform.SetParent(inst.transform, false);
        Stack<GameObject> free;
        if (!inst._free.TryGetValue(name, out free)) inst._free[name] = free = new Stack<GameObject>();
        if (!free.Contains(go)) free.Push(go);
    }
}
