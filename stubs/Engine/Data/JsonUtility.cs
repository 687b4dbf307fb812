// Stands in for UnityEngine.JsonUtility: Unity's field-based JSON (de)serializer, mapped here by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            CheckTopLevel(typeof(T));
            object obj = Activator.CreateInstance(typeof(T), nonPublic: true);
            Populate(json, obj);
            return (T)obj;
        }

        /// <summary>
        /// Only the compact form exists in this stub; Unity also offers ToJson(obj, prettyPrint)
        /// and FromJsonOverwrite, which are not provided here.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || IsList(t))
                return "{}"; // Unity only serializes objects at the top level
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        static void CheckTopLevel(Type type)
        {
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || IsList(type) || type.IsAbstract)
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
        }

        static void Populate(string json, object obj)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                ReadInto(doc.RootElement, obj, 0);
            }
        }

        static void ReadInto(JsonElement el, object obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (!el.TryGetProperty(f.Name, out JsonElement v)) continue;
                object current = f.GetValue(obj);
                try { if (TryRead(v, f.FieldType, current, depth, out object value)) f.SetValue(obj, value); }
                catch (OverflowException) { } // out-of-range numbers keep the field's value
            }
        }

        static bool TryRead(JsonElement v, Type t, object current, int depth, out object value)
        {
            value = null;
            if (t == typeof(string))
            {
                if (v.ValueKind == JsonValueKind.String) value = v.GetString();
                else if (v.ValueKind == JsonValueKind.Null) value = null;
                else if (v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) value = v.GetRawText();
                else return false;
                return true;
            }
            if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) { value = v.GetBoolean(); return true; }
                if (v.ValueKind == JsonValueKind.Number) { value = v.GetDouble() != 0; return true; }
                return false;
            }
            if (t.IsEnum || IsNumber(t))
            {
                double d;
                if (v.ValueKind == JsonValueKind.Number)
                {
                    if ((t.IsEnum || IsInteger(t)) && v.TryGetInt64(out long l))
                    {
                        value = t.IsEnum ? Enum.ToObject(t, l) : Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                        return true;
                    }
                    d = v.GetDouble();
                }
                else if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { }
                else return false;
                if (t.IsEnum) value = Enum.ToObject(t, (long)d);
                else if (t == typeof(float)) value = (float)d;
                else if (t == typeof(double)) value = d;
                else value = Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
                return true;
            }
            if (t.IsArray || IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (!IsSerializableElement(et)) return false;
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in v.EnumerateArray())
                        items.Add(TryRead(item, et, null, depth + 1, out object iv) ? iv : DefaultElement(et));
                }
                else if (v.ValueKind != JsonValueKind.Null) return false;
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    value = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (object o in items) list.Add(o);
                    value = list;
                }
                return true;
            }
            if (IsSerializableClass(t))
            {
                if (depth >= MaxDepth) return false;
                object target = current ?? Activator.CreateInstance(t, nonPublic: true);
                if (v.ValueKind == JsonValueKind.Object) ReadInto(v, target, depth + 1);
                else if (v.ValueKind != JsonValueKind.Null) return false;
                value = target;
                return true;
            }
            return false;
        }

        static object DefaultElement(Type et)
        {
            if (et == typeof(string)) return "";
            if (et.IsValueType || IsSerializableClass(et)) return Activator.CreateInstance(et, nonPublic: true);
            return null;
        }

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type ft = f.FieldType;
                if (!IsSerializableValue(ft)) continue;
                if (IsSerializableClass(ft) && depth + 1 >= MaxDepth) continue;
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), ft, depth + 1);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, int depth)
        {
            if (t == typeof(string)) WriteString(sb, (string)v ?? "");
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float)) sb.Append(FormatReal(((float)v).ToString("R", CultureInfo.InvariantCulture)));
            else if (t == typeof(double)) sb.Append(FormatReal(((double)v).ToString("R", CultureInfo.InvariantCulture)));
            else if (IsNumber(t)) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (t.IsArray || IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                int n = 0;
                if (v != null)
                    foreach (object item in (IEnumerable)v)
                    {
                        if (n++ > 0) sb.Append(',');
                        WriteValue(sb, item, et, depth + 1);
                    }
                sb.Append(']');
            }
            else WriteObject(sb, v ?? Activator.CreateInstance(t, nonPublic: true), depth); // Unity writes a null class as its defaults
        }

        static string FormatReal(string s)
        {
            if (s.IndexOf('.') >= 0 || s.IndexOf('E') >= 0 || s.IndexOf('N') >= 0 || s.IndexOf('I') >= 0) return s;
            return s + ".0";
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // Public or [SerializeField] instance fields, base class first, not [NonSerialized], not readonly.
        static List<FieldInfo> SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializableValue(f.FieldType)) continue;
                        list.Add(f);
                    }
                fieldCache[type] = list;
                return list;
            }
        }

        static bool IsSerializableValue(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            return t == typeof(string) || t == typeof(bool) || t.IsEnum || IsNumber(t) || IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsAbstract || t.IsInterface) return false;
            // In this stub, fields typed as a UnityEngine.Object are left out entirely, whereas
            // Unity writes such a reference as an object holding its instance ID.
            if (t.IsGenericTypeDefinition || typeof(Object).IsAssignableFrom(t) || IsList(t)) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false; // e.g. Dictionary
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsInteger(Type t)
        {
            return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(sbyte)
                || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort);
        }

        static bool IsNumber(Type t) { return IsInteger(t) || t == typeof(float) || t == typeof(double); }
    }
}
