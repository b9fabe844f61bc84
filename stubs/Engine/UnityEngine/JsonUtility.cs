// Stand-in for Unity's JsonUtility, following its rules: public fields and [SerializeField] fields of
// serializable types (no properties, no dictionaries), arrays and lists, enums as numbers, missing keys keep
// the field's default, a top-level array is refused.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj, obj.GetType()).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var token = JToken.Parse(json);
            if (!(token is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            var target = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            return Fill(target, o);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Fill(objectToOverwrite, JObject.Parse(json));
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour) && x != typeof(MonoBehaviour) && x != typeof(ValueType); x = x.BaseType) chain.Insert(0, x);
            foreach (var x in chain)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            if (t == typeof(decimal) || t == typeof(DateTime) || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable || t.Namespace == "UnityEngine";
        }

        static JToken Write(object v, Type t)
        {
            if (v == null)
            {
                if (t == typeof(string)) return new JValue("");
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return new JArray();
                if (typeof(Object).IsAssignableFrom(t)) return new JObject(new JProperty("instanceID", 0));
                return Write(Activator.CreateInstance(t, true), t);
            }
            if (t.IsEnum) return new JValue(Convert.ToInt64(v));
            if (v is float f) return new JValue(f);
            if (t.IsPrimitive || v is string) return new JValue(v);
            if (v is Object uo) return new JObject(new JProperty("instanceID", uo.GetInstanceID()));
            if (v is IList list)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return new JArray(list.Cast<object>().Select(x => Write(x, et)));
            }
            var o = new JObject();
            foreach (var fi in Fields(v.GetType())) o[fi.Name] = Write(fi.GetValue(v), fi.FieldType);
            return o;
        }

        static object Fill(object target, JObject o)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (!o.TryGetValue(f.Name, out var tok)) continue;
                try { f.SetValue(target, Read(tok, f.FieldType, f.GetValue(target))); }
                catch (Exception) { }
            }
            return target;
        }

        static object Read(JToken tok, Type t, object existing)
        {
            if (tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : existing);
            if (t == typeof(string)) return tok.Type == JTokenType.Object || tok.Type == JTokenType.Array ? "" : (string)tok;
            if (t.IsEnum) return Enum.ToObject(t, (long)tok);
            if (t == typeof(bool)) return tok.Type == JTokenType.Boolean ? (bool)tok : (long)tok != 0;
            if (t.IsPrimitive) return Convert.ChangeType(((JValue)tok).Value, t, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            if (t.IsArray)
            {
                if (!(tok is JArray a)) return existing;
                var et = t.GetElementType();
                var arr = Array.CreateInstance(et, a.Count);
                for (int i = 0; i < a.Count; i++) arr.SetValue(Read(a[i], et, null), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (!(tok is JArray a)) return existing;
                var et = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in a) l.Add(Read(x, et, null));
                return l;
            }
            if (!(tok is JObject jo)) return existing;
            var inst = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true));
            return Fill(inst, jo);
        }
    }
}
