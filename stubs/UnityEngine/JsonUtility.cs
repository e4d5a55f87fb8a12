// Stand-in for Unity's UnityEngine.JsonUtility: fills the fields Unity serializes (public, or
// [SerializeField]; not [NonSerialized]) of the given type: numbers, strings, bools, enums, arrays and
// List<> of them, and nested classes only when [Serializable], as Unity does. Missing keys keep their
// defaults; a value of the wrong kind is skipped.
#pragma warning disable SYSLIB0050 // FieldInfo.IsNotSerialized: Unity's [NonSerialized] rule
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// FromJson creates the target even through a non-public constructor and parses the text with
    /// System.Text.Json. Fill walks the type's fields up through its base classes, and Convert maps
    /// each JSON value recursively. A failed conversion leaves that field untouched, but an array
    /// element that fails becomes its type's default. Numbers going into integer types are
    /// truncated, so 2.9 gives 2.
    /// </summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object target = Activator.CreateInstance(type, true);
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                Fill(target, doc.RootElement, 0);
            }
            return target;
        }

        static IEnumerable<FieldInfo> FieldsOf(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static void Fill(object target, JsonElement obj, int depth)
        {
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                if (!obj.TryGetProperty(f.Name, out JsonElement v)) continue;
                if (Convert(v, f.FieldType, depth, out object value)) f.SetValue(target, value);
            }
        }

        static bool Convert(JsonElement v, Type t, int depth, out object value)
        {
            value = null;
            try
            {
                if (t == typeof(string))
                {
                    value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
                    return v.ValueKind != JsonValueKind.Object && v.ValueKind != JsonValueKind.Array;
                }
                if (t == typeof(bool))
                {
                    if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) { value = v.GetBoolean(); return true; }
                    if (v.ValueKind == JsonValueKind.Number) { value = v.GetDouble() != 0; return true; }
                    return false;
                }
                if (t.IsPrimitive || t == typeof(decimal) || t.IsEnum)
                {
                    string s = v.ValueKind == JsonValueKind.Number ? v.GetRawText() : v.ValueKind == JsonValueKind.String ? v.GetString() : null;
                    if (s == null || !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return false;
                    if (t.IsEnum) { value = Enum.ToObject(t, (long)d); return true; }
                    value = t == typeof(float) || t == typeof(double) || t == typeof(decimal)
                        ? System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture)
                        : System.Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
                    return true;
                }
                if (depth > 10) return false;
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (v.ValueKind != JsonValueKind.Array) return false;
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = new List<object>();
                    foreach (JsonElement e in v.EnumerateArray())
                        items.Add(Convert(e, et, depth + 1, out object x) ? x : et.IsValueType ? Activator.CreateInstance(et) : null);
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        value = a;
                    }
                    else
                    {
                        var l = (IList)Activator.CreateInstance(t);
                        foreach (object x in items) l.Add(x);
                        value = l;
                    }
                    return true;
                }
                // Nested objects: only [Serializable] classes and structs, as Unity.
                if (v.ValueKind != JsonValueKind.Object || !t.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(t)) return false;
                object nested = Activator.CreateInstance(t, true);
                Fill(nested, v, depth + 1);
                value = nested;
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
