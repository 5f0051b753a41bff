// Stand-in for the Unity engine (Instantiate's cloning and JsonUtility, sharing the serialized-field rules): not Unity's code; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine;

// Serialized fields: public or [SerializeField], not static, readonly or [NonSerialized], of a type that fits
// (Instantiate: also Unity objects and [Serializable] classes; JSON: no Unity objects, any plain class).
static class SerializedFields {
    const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new();

    internal static FieldInfo[] Of(Type type, bool json = false) {
        if (cache.TryGetValue((type, json), out FieldInfo[] fields)) return fields;
        var list = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Declared))
                if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Fits(f.FieldType, json)) list.Add(f);
        return cache[(type, json)] = list.ToArray();
    }

    static bool Fits(Type t, bool json) {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
        if (typeof(Object).IsAssignableFrom(t)) return !json;
        if (t.IsArray || IsList(t)) {
            Type e = Element(t);
            return (!t.IsArray || t.GetArrayRank() == 1) && (json || !e.IsArray && !IsList(e)) && Fits(e, json);
        }
        // Custom structs pass this check without [Serializable], and for JSON, plain classes pass
        // the next check without it too. Unity serializes a field of a custom struct or class type
        // only when that type is marked [Serializable].
        if (t.IsValueType) return !json || !t.IsGenericType;
        return IsPlainClass(t) && (json || t.IsDefined(typeof(SerializableAttribute), false));
    }

    internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    internal static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

    internal static bool IsPlainClass(Type t) => t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
        && !(t.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal);

    internal static object NewInstance(Type t) => t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
}

// Instantiate: clones a hierarchy, copies serialized fields and points references inside it at the clones.
static class Cloner {
    internal static Object Clone(Object original, Transform parent, bool worldPositionStays) {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
        if (srcRoot is null) {
            Object copy = original.CloneShallow();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(Component src, Component dst)>();
        GameObject root = CloneTree(srcRoot, null, map, pairs);
        root.name = srcRoot.name + "(Clone)";
        foreach (var (src, dst) in pairs) CopyFields(src, dst, map, 0);
        Transform st = srcRoot.transform, rt = root.transform;
        if (parent is not null) {
            rt.AttachRaw(parent);
            if (worldPositionStays) rt.Keep(st.position, st.WorldAngle, st.lossyScale);
        } else {
            rt._localPosition = st.position;
            rt._localEuler.z = st.WorldAngle;
        }
        root.SetActive(srcRoot.activeSelf);
        return original is GameObject ? root : map[original];
    }

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
        Transform st = src.transform;
        var go = new GameObject(src.name, st is RectTransform, parent is not null && src.activeSelf);
        Transform t = go.transform;
        t._localPosition = st._localPosition;
        t._localEuler = st._localEuler;
        t._localScale = st._localScale;
        if (st is RectTransform srt) ((RectTransform)t)._sizeDelta = srt._sizeDelta;
        if (parent is not null) t.AttachRaw(parent);
        map[src] = go;
        map[st] = t;
        foreach (Component c in src._components) {
            if (c is Transform || c._destroyed) continue;
            Component cc = Engine.CreateComponent(c.GetType(), go);
            map[c] = cc;
            pairs.Add((c, cc));
        }
        foreach (Transform child in st._children) CloneTree(child.gameObject, t, map, pairs);
        return go;
    }

    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
        foreach (FieldInfo f in SerializedFields.Of(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
    }

    static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
        Type t = v.GetType();
        if (t.IsValueType || v is string) return v;
        if (v is Array arr) {
            var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
            for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth), i);
            return copy;
        }
        if (v is IList list && SerializedFields.IsList(t)) {
            var copy = (IList)Activator.CreateInstance(t);
            foreach (object item in list) copy.Add(CopyValue(item, map, depth));
            return copy;
        }
        if (depth >= 10 || !SerializedFields.IsPlainClass(t)) return null;
        object inst = SerializedFields.NewInstance(t);
        CopyFields(v, inst, map, depth + 1);
        return inst;
    }
}

// Reads public and [SerializeField] fields (no properties); enums as numbers or names; Unity object references are skipped.
public static class JsonUtility {
    public static T FromJson<T>(string json) {
        if (string.IsNullOrWhiteSpace(json)) return default;
        using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
        return Read(doc.RootElement, typeof(T), null, 0) is { } r ? (T)r : default;
    }

    static object Read(JsonElement e, Type t, object existing, int depth) {
        JsonValueKind k = e.ValueKind;
        if (k == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
        if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : e.GetRawText();
        if (t == typeof(bool)) return k == JsonValueKind.True || (k == JsonValueKind.Number && e.GetDouble() != 0);
        if (t.IsEnum) return k == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, (long)e.GetDouble());
        if (t.IsPrimitive || t == typeof(decimal)) {
            double d = k == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
            if (t == typeof(long) && k == JsonValueKind.Number && e.TryGetInt64(out long l)) return l;
            return Convert.ChangeType(t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? d : Math.Round(d), t, CultureInfo.InvariantCulture);
        }
        if (typeof(Object).IsAssignableFrom(t)) return existing;
        if (t.IsArray || SerializedFields.IsList(t)) {
            Type et = SerializedFields.Element(t);
            var items = new ArrayList();
            if (k == JsonValueKind.Array) foreach (JsonElement item in e.EnumerateArray()) items.Add(Read(item, et, null, depth + 1));
            if (t.IsArray) return items.ToArray(et);
            var list = (IList)Activator.CreateInstance(t);
            foreach (object item in items) list.Add(item);
            return list;
        }
        // In this stub, top-level JSON that is not an object gives default for a class or struct
        // type, unlike Unity, which throws an ArgumentException.
        if (k != JsonValueKind.Object || depth > 10) return existing;
        object obj = existing ?? SerializedFields.NewInstance(t);
        FieldInfo[] fields = SerializedFields.Of(t, true);
        foreach (JsonProperty p in e.EnumerateObject()) {
            FieldInfo f = Array.Find(fields, f => f.Name == p.Name);
            f?.SetValue(obj, Read(p.Value, f.FieldType, null, depth + 1));
        }
        return obj;
    }
}
