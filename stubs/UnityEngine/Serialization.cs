// Stand-in for the Unity engine (Instantiate's cloning and JsonUtility, sharing the serialized-field rules): not Unity's code; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine;

internal static class SerializedFields {
    const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public
        | BindingFlags.NonPublic;

    static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

    internal static FieldInfo[] Of(Type type) {
        if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
        var list = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) {
            foreach (FieldInfo f in t.GetFields(Declared)) {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (IsSerializable(f.FieldType)) list.Add(f);
            }
        }
        fields = list.ToArray();
        cache[type] = fields;
        return fields;
    }

    internal static bool IsSerializable(Type t) {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
        if (typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
        if (t.IsValueType) return true;
        return IsPlainClass(t) && t.IsDefined(typeof(SerializableAttribute), false);
    }

    static bool IsElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

    internal static bool IsPlainClass(Type t) {
        return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal);
    }

    internal static object NewInstance(Type t) {
        if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null) != null) {
            return Activator.CreateInstance(t, true);
        }
        return RuntimeHelpers.GetUninitializedObject(t);
    }
}

internal static class Cloner {
    internal static Object Clone(Object original, Transform parent, bool worldPositionStays) {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
        if ((object)srcRoot == null) {
            Object copy = original.CloneShallow();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(Component src, Component dst)>();
        GameObject root = CloneTree(srcRoot, null, map, pairs);
        root.name = srcRoot.name + "(Clone)";
        foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
        Transform st = srcRoot.transform;
        Transform rt = root.transform;
        if ((object)parent != null) {
            rt.AttachRaw(parent);
            if (worldPositionStays) {
                rt.position = st.position;
                rt._localEuler.z = st.WorldAngle - parent.WorldAngle;
                Vector3 ws = st.lossyScale;
                Vector3 ps = parent.lossyScale;
                rt._localScale = new Vector3(ps.x == 0f ? 0f : ws.x / ps.x, ps.y == 0f ? 0f : ws.y / ps.y,
                    ps.z == 0f ? 0f : ws.z / ps.z);
            }
        } else {
            rt._localPosition = st.position;
            rt._localEuler.z = st.WorldAngle;
        }
        root.SetActive(srcRoot.activeSelf);
        return original is GameObject ? root : map[original];
    }

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map,
        List<(Component, Component)> pairs) {
        Transform st = src.transform;
        var go = new GameObject(src.name, st is RectTransform, (object)parent != null && src.activeSelf);
        Transform t = go.transform;
        t._localPosition = st._localPosition;
        t._localEuler = st._localEuler;
        t._localScale = st._localScale;
        if (st is RectTransform srt) ((RectTransform)t)._sizeDelta = srt._sizeDelta;
        if ((object)parent != null) t.AttachRaw(parent);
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

    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0) {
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
        if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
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

public static class JsonUtility {
    public static T FromJson<T>(string json) {
        object r = FromJson(json, typeof(T));
        return r == null ? default(T) : (T)r;
    }

    public static object FromJson(string json, Type type) {
        if (string.IsNullOrWhiteSpace(json)) return null;
        using (JsonDocument doc = JsonDocument.Parse(json, Options)) return Read(doc.RootElement, type, null, 0);
    }

    public static void FromJsonOverwrite(string json, object objectToOverwrite) {
        if (string.IsNullOrWhiteSpace(json) || objectToOverwrite == null) return;
        using (JsonDocument doc = JsonDocument.Parse(json, Options)) Read(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite, 0);
    }

    public static string ToJson(object obj, bool prettyPrint = false) {
        if (obj == null) return string.Empty;
        using (var stream = new MemoryStream()) {
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint })) Write(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    static readonly JsonDocumentOptions Options = new JsonDocumentOptions {
        AllowTrailingCommas = true,
        CommentHandling = JsonCommentHandling.Skip
    };

    static bool IsJsonField(FieldInfo f) => IsJsonType(f.FieldType);

    static bool IsJsonType(Type t) {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && IsJsonType(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsJsonType(t.GetGenericArguments()[0]);
        if (t.IsValueType) return !t.IsGenericType;
        return SerializedFields.IsPlainClass(t);
    }

    static object Read(JsonElement e, Type t, object existing, int depth) {
        if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
        if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
        if (t.IsEnum) {
            if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
            return Enum.ToObject(t, (long)e.GetDouble());
        }
        if (t.IsPrimitive || t == typeof(decimal)) {
            double d = e.ValueKind == JsonValueKind.String
                ? double.Parse(e.GetString(), CultureInfo.InvariantCulture)
                : e.GetDouble();
            if (t == typeof(long) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l)) return l;
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            return Convert.ChangeType(Math.Round(d), t, CultureInfo.InvariantCulture);
        }
        if (typeof(Object).IsAssignableFrom(t)) return existing;
        if (t.IsArray) {
            Type et = t.GetElementType();
            var items = ReadList(e, et, depth);
            var arr = Array.CreateInstance(et, items.Count);
            items.CopyTo(arr, 0);
            return arr;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
            var list = (IList)Activator.CreateInstance(t);
            foreach (object item in ReadList(e, t.GetGenericArguments()[0], depth)) list.Add(item);
            return list;
        }
        if (e.ValueKind != JsonValueKind.Object || depth > 10) return existing;
        object obj = existing ?? SerializedFields.NewInstance(t);
        foreach (JsonProperty p in e.EnumerateObject()) {
            FieldInfo f = FindField(t, p.Name);
            if (f != null) f.SetValue(obj, Read(p.Value, f.FieldType, null, depth + 1));
        }
        return obj;
    }

    static ArrayList ReadList(JsonElement e, Type elementType, int depth) {
        var items = new ArrayList();
        if (e.ValueKind == JsonValueKind.Array) foreach (JsonElement item in e.EnumerateArray()) items.Add(Read(item, elementType, null, depth + 1));
        return items;
    }

    static FieldInfo FindField(Type t, string name) {
        foreach (FieldInfo f in Fields(t)) if (f.Name == name) return f;
        return null;
    }

    static IEnumerable<FieldInfo> Fields(Type t) {
        for (Type b = t; b != null && b != typeof(object); b = b.BaseType) {
            foreach (FieldInfo f in b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public
                | BindingFlags.NonPublic)) {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsJsonField(f)) continue;
                if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
            }
        }
    }

    static void Write(Utf8JsonWriter w, object v, Type t, int depth) {
        if (t == typeof(string)) {
            w.WriteStringValue((string)v ?? string.Empty);
            return;
        }
        if (t == typeof(bool)) {
            w.WriteBooleanValue((bool)v);
            return;
        }
        if (t.IsEnum) {
            w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            return;
        }
        if (t == typeof(float) || t == typeof(double)) {
            double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (double.IsNaN(d) || double.IsInfinity(d)) {
                w.WriteNumberValue(0);
            } else if (t == typeof(float)) {
                w.WriteNumberValue((float)v);
            } else w.WriteNumberValue(d);
            return;
        }
        if (t == typeof(char)) {
            w.WriteNumberValue((char)v);
            return;
        }
        if (t.IsPrimitive || t == typeof(decimal)) {
            w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            return;
        }
        if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) {
            Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            w.WriteStartArray();
            if (v != null) foreach (object item in (IEnumerable)v) Write(w, item, et, depth + 1);
            w.WriteEndArray();
            return;
        }
        w.WriteStartObject();
        if (depth <= 10) {
            object obj = v ?? SerializedFields.NewInstance(t);
            foreach (FieldInfo f in Fields(obj.GetType())) {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
        }
        w.WriteEndObject();
    }
}
