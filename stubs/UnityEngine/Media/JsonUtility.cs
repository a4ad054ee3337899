// Stand-in for the Unity engine (JsonUtility): written from the scripts' calls and Unity's public documentation. JSON itself is System.Text.Json's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // As Unity's: the fields that are public or [SerializeField] (not static, const, readonly or [NonSerialized])
    // of the object and of nested [Serializable] classes and structs, lists and arrays; no properties and no
    // dictionaries. A null string is written as "", a null list or array as [], a null nested object as its
    // defaults. Reading ignores unknown keys and keeps the object's defaults for missing ones.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true, IndentSize = 4 };
        static readonly JsonDocumentOptions reading = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList) throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            return Write(obj, t, 0).ToJsonString(prettyPrint ? pretty : plain);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            // Any type is built here, including MonoBehaviour and ScriptableObject types; Unity's
            // FromJson throws an ArgumentException for those and leaves them to FromJsonOverwrite.
            var obj = New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json) || objectToOverwrite == null) return;
            JsonNode node;
            try { node = JsonNode.Parse(json, null, reading); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (!(node is JsonObject o)) throw new ArgumentException("JSON must represent an object type.");
            Fill(o, objectToOverwrite, 0);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !(typeof(Object).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine")); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Supported(f.FieldType, true))
                        yield return f;
        }

        static Type Element(Type t) => t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Supported(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            var e = Element(t);
            if (e != null) return allowList && Supported(e, false);
            if (t.IsArray || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || typeof(IEnumerable).IsAssignableFrom(t)
                || typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static JsonNode Write(object v, Type t, int depth)
        {
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (t == typeof(bool)) return JsonValue.Create((bool)v);
            if (t == typeof(char)) return JsonValue.Create((int)(char)v);
            if (t == typeof(float)) return JsonValue.Create((float)v);
            if (t == typeof(double)) return JsonValue.Create((double)v);
            if (t == typeof(ulong)) return JsonValue.Create((ulong)v);
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(v));
            var e = Element(t);
            if (e != null)
            {
                var a = new JsonArray();
                if (v != null) foreach (var x in (IEnumerable)v) a.Add(Write(x, e, depth + 1));
                return a;
            }
            if (v == null) { if (depth > 7) return new JsonObject(); v = New(t); }
            var o = new JsonObject();
            foreach (var f in Fields(t)) o[f.Name] = Write(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static void Fill(JsonObject o, object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (!o.TryGetPropertyValue(f.Name, out var n) || n == null) continue;
                try { f.SetValue(target, Read(n, f.FieldType, f.GetValue(target), depth)); }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is OverflowException || e is InvalidCastException) { }
            }
        }

        static object Read(JsonNode n, Type t, object current, int depth)
        {
            if (t == typeof(string)) return n is JsonValue sv && sv.TryGetValue<string>(out var s) ? s : n.ToJsonString();
            if (t == typeof(bool)) return n.GetValue<bool>();
            if (t.IsPrimitive || t.IsEnum)
            {
                double d = n.GetValue<double>();
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(d, t);
                if (t.IsEnum) return Enum.ToObject(t, (long)d);
                return Convert.ChangeType(t == typeof(long) || t == typeof(ulong) ? n.GetValue<decimal>() : (decimal)Math.Truncate(d), t);
            }
            var e = Element(t);
            if (e != null)
            {
                var items = new List<object>();
                if (n is JsonArray a) foreach (var x in a) items.Add(x == null ? Default(e) : Read(x, e, null, depth + 1));
                if (t.IsArray) { var arr = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i); return arr; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            var obj = current ?? New(t);
            if (n is JsonObject jo && depth < 8) Fill(jo, obj, depth + 1);
            return obj;
        }

        static object Default(Type t) => t == typeof(string) ? "" : New(t);
        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
