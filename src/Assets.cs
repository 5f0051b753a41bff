using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites and prefabs by name, filled from the scene's data.
/// </summary>
public class Assets : MonoBehaviour
{
    public List<Object> items = new List<Object>();

    Dictionary<string, Object> _byName;

    Dictionary<string, Object> byName
    {
        get
        {
            if (_byName == null)
            {
                _byName = new Dictionary<string, Object>();
                foreach (var item in items)
                    if (item != null) _byName[item.name] = item;
            }
            return _byName;
        }
    }

    public Object Get(string name)
    {
        Object res;
        byName.TryGetValue(name, out res);
        return res;
    }

    public GameObject GetPrefab(string name)
    {
        return Get(name) as GameObject;
    }

    public Sprite GetSprite(string name)
    {
        return Get(name) as Sprite;
    }

    /// <summary>
    /// Swaps what the two names give; the same call again swaps them back.
    /// </summary>
    public void SwapData(string name, string otherName)
    {
        Object a = Get(name), b = Get(otherName);
        byName[name] = b;
        byName[otherName] = a;
    }
}
