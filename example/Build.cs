using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small builders for the scenes' objects.
/// </summary>
public static partial class Host
{
    /// <summary>
    /// An object with the given components under parent (null: the scene's root).
    /// </summary>
    public static GameObject Add(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Add(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// A scene root built inactive, so its scripts wake once the whole scene is in place.
    /// </summary>
    public static GameObject Root(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Sets a serialized field, private ones too, as the scene file would.
    /// </summary>
    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// A Text; with a term, an I2 Localize shows that term's translation on it.
    /// </summary>
    public static Text AddText(string name, Transform parent, string term = null)
    {
        var text = Add<Text>(name, parent);
        if (term != null) text.gameObject.AddComponent<I2.Loc.Localize>().Term = term;
        return text;
    }

    /// <summary>
    /// A Button whose click calls onClick, as the scene's wiring would.
    /// </summary>
    public static Button AddButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    public static Toggle AddToggle(string name, Transform parent, UnityEngine.Events.UnityAction<bool> onChange)
    {
        var toggle = Add<Toggle>(name, parent);
        toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }
}
