// Stand-in for LitJson's JsonMapper (namespace LitJson): ToObject (to JsonData, or to a type through its public
// fields and properties, LitJson's rules: unknown keys skipped, no conversion between strings and numbers),
// and ToJson (public properties then public fields; non-ASCII characters written as \uXXXX, as LitJson's writer does).
// Parsing goes through Newtonsoft's JsonTextReader; the mapping is LitJson's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        const int MaxNestingDepth = 100;
        static readonly Dictionary<Type, Dictionary<string, MemberInfo>> importMembers = new Dictionary<Type, Dictionary<string, MemberInfo>>();
        static readonly Dictionary<Type, List<MemberInfo>> exportMembers = new Dictionary<Type, List<MemberInfo>>();

        // ---------------------------------------------------------------- reading
        public static JsonData ToObject(string json) => Parse(json);
        public static JsonData ToObject(TextReader reader) => Parse(reader.ReadToEnd());
        public static T ToObject<T>(string json) => (T)ReadValue(typeof(T), Parse(json));
        public static T ToObject<T>(TextReader reader) => ToObject<T>(reader.ReadToEnd());
        public static object ToObject(string json, Type convertType) => ReadValue(convertType, Parse(json));

        static JsonData Parse(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            try
            {
                using var r = new JsonTextReader(new StringReader(json))
                {
                    DateParseHandling = DateParseHandling.None,
                    FloatParseHandling = FloatParseHandling.Double,
                    MaxDepth = null,
                };
                if (!Next(r)) throw new JsonException("Input doesn't evaluate to proper JSON text");
                return ReadNode(r);
            }
            catch (JsonReaderException e) { throw new JsonException(e.Message, e); }
        }

        static bool Next(JsonTextReader r)
        {
            while (r.Read()) if (r.TokenType != JsonToken.Comment) return true;
            return false;
        }

        static JsonData ReadNode(JsonTextReader r)
        {
            switch (r.TokenType)
            {
                case JsonToken.StartObject:
                {
                    var d = new JsonData();
                    d.SetJsonType(JsonType.Object);
                    while (true)
                    {
                        if (!Next(r)) throw new JsonException("Input doesn't evaluate to proper JSON text");
                        if (r.TokenType == JsonToken.EndObject) return d;
                        string name = (string)r.Value;
                        if (!Next(r)) throw new JsonException("Input doesn't evaluate to proper JSON text");
                        d[name] = ReadNode(r);
                    }
                }
                case JsonToken.StartArray:
                {
                    var d = new JsonData();
                    d.SetJsonType(JsonType.Array);
                    while (true)
                    {
                        if (!Next(r)) throw new JsonException("Input doesn't evaluate to proper JSON text");
                        if (r.TokenType == JsonToken.EndArray) return d;
                        d.Add(ReadNode(r));
                    }
                }
                case JsonToken.Integer:
                    if (r.Value is long l) return l >= int.MinValue && l <= int.MaxValue ? new JsonData((int)l) : new JsonData(l);
                    return new JsonData(r.Value is System.Numerics.BigInteger big ? (double)big : Convert.ToDouble(r.Value, CultureInfo.InvariantCulture));
                case JsonToken.Float: return new JsonData(Convert.ToDouble(r.Value, CultureInfo.InvariantCulture));
                case JsonToken.String: return new JsonData((string)r.Value);
                case JsonToken.Boolean: return new JsonData((bool)r.Value);
                case JsonToken.Null:
                case JsonToken.Undefined: return null;
                default: throw new JsonException("Invalid token '" + r.TokenType + "' in input string");
            }
        }

        static object ReadValue(Type instType, JsonData node)
        {
            Type underlying = Nullable.GetUnderlyingType(instType);
            Type valueType = underlying ?? instType;
            if (node == null)
            {
                if (!instType.IsValueType || underlying != null) return null;
                throw new JsonException($"Can't assign null to an instance of type {instType}");
            }
            if (typeof(JsonData).IsAssignableFrom(valueType))
            {
                if (valueType == typeof(JsonData)) return node;
                var wrapped = (JsonData)Activator.CreateInstance(valueType);
                wrapped.CopyFrom(node);
                return wrapped;
            }

            switch (node.GetJsonType())
            {
                case JsonType.Array: return ReadArray(instType, node);
                case JsonType.Object: return ReadObject(valueType, node);
            }

            object value = node.ScalarValue;
            Type jsonType = value.GetType();
            if (valueType.IsAssignableFrom(jsonType)) return value;
            try
            {
                if (TryImport(jsonType, valueType, value, out object imported)) return imported;
            }
            catch (Exception e) when (e is OverflowException || e is FormatException)
            {
                throw new JsonException($"Can't assign value '{value}' (type {jsonType}) to type {instType}", e);
            }
            if (valueType.IsEnum && (value is int || value is long)) return Enum.ToObject(valueType, value);
            var op = valueType.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, null, new[] { jsonType }, null);
            if (op != null && op.ReturnType == valueType) return op.Invoke(null, new[] { value });
            throw new JsonException($"Can't assign value '{value}' (type {jsonType}) to type {instType}");
        }

        static bool TryImport(Type jsonType, Type target, object value, out object result)
        {
            result = null;
            bool integral = jsonType == typeof(int) || jsonType == typeof(long);
            if (integral && IsNumeric(target)) { result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture); return true; }
            if (jsonType == typeof(double) && (target == typeof(float) || target == typeof(decimal)))
            { result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture); return true; }
            if (jsonType == typeof(string))
            {
                if (target == typeof(char)) { result = Convert.ToChar((string)value); return true; }
                if (target == typeof(DateTime)) { result = Convert.ToDateTime((string)value, DateTimeFormatInfo.InvariantInfo); return true; }
                if (target == typeof(DateTimeOffset)) { result = DateTimeOffset.Parse((string)value, DateTimeFormatInfo.InvariantInfo); return true; }
            }
            return false;
        }

        static bool IsNumeric(Type t) =>
            t == typeof(byte) || t == typeof(sbyte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int) || t == typeof(uint)
            || t == typeof(long) || t == typeof(ulong) || t == typeof(float) || t == typeof(double) || t == typeof(decimal);

        static object ReadArray(Type instType, JsonData node)
        {
            Type elementType;
            IList list;
            if (instType.IsArray)
            {
                elementType = instType.GetElementType();
                list = new ArrayList();
            }
            else if (typeof(IList).IsAssignableFrom(instType) && !instType.IsAbstract)
            {
                list = (IList)Activator.CreateInstance(instType);
                elementType = instType.IsGenericType ? instType.GetGenericArguments()[0]
                    : instType.GetProperty("Item", new[] { typeof(int) })?.PropertyType ?? typeof(object);
            }
            else throw new JsonException($"Type {instType} can't act as an array");

            foreach (var item in node.Items) list.Add(ReadValue(elementType, item));
            if (!instType.IsArray) return list;
            var array = Array.CreateInstance(elementType, list.Count);
            for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
            return array;
        }

        static object ReadObject(Type valueType, JsonData node)
        {
            if (valueType.IsArray || valueType.IsAbstract || valueType.IsInterface || valueType == typeof(string) || valueType.IsPrimitive)
                throw new JsonException($"Type {valueType} can't act as an object");
            object instance = Activator.CreateInstance(valueType);
            if (instance is IDictionary dict)
            {
                Type[] args = valueType.IsGenericType ? valueType.GetGenericArguments() : null;
                Type keyType = args != null && args.Length == 2 ? args[0] : typeof(string);
                Type elementType = args != null && args.Length == 2 ? args[1] : typeof(object);
                foreach (var e in node.Entries)
                {
                    object key = keyType == typeof(string) || keyType == typeof(object) ? e.Key : Convert.ChangeType(e.Key, keyType, CultureInfo.InvariantCulture);
                    dict[key] = elementType == typeof(object) ? (object)e.Value : ReadValue(elementType, e.Value);
                }
                return instance;
            }

            var members = ImportMembers(valueType);
            foreach (var e in node.Entries)
            {
                if (!members.TryGetValue(e.Key, out var m)) continue;
                if (m is FieldInfo f)
                {
                    object v = ReadValue(f.FieldType, e.Value);
                    if (!f.IsLiteral && !(f.IsStatic && f.IsInitOnly)) f.SetValue(instance, v);
                }
                else if (m is PropertyInfo p)
                {
                    object v = ReadValue(p.PropertyType, e.Value);
                    if (p.CanWrite && p.GetSetMethod() != null) p.SetValue(instance, v, null);
                }
            }
            return instance;
        }

        static Dictionary<string, MemberInfo> ImportMembers(Type type)
        {
            lock (importMembers)
            {
                if (importMembers.TryGetValue(type, out var m)) return m;
                m = new Dictionary<string, MemberInfo>();
                foreach (var p in type.GetProperties()) if (p.GetIndexParameters().Length == 0) m[p.Name] = p;
                foreach (var f in type.GetFields()) m[f.Name] = f;
                importMembers[type] = m;
                return m;
            }
        }

        // ---------------------------------------------------------------- writing
        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            WriteValue(obj, sb, 0);
            return sb.ToString();
        }

        internal static void WriteJsonData(JsonData d, StringBuilder sb)
        {
            if (d == null) { sb.Append("null"); return; }
            switch (d.GetJsonType())
            {
                case JsonType.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (var e in d.Entries)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(e.Key, sb);
                        sb.Append(':');
                        WriteJsonData(e.Value, sb);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < d.Items.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        WriteJsonData(d.Items[i], sb);
                    }
                    sb.Append(']');
                    break;
                case JsonType.None: sb.Append("null"); break;
                default: WriteValue(d.ScalarValue, sb, 0); break;
            }
        }

        static void WriteValue(object obj, StringBuilder sb, int depth)
        {
            if (depth > MaxNestingDepth)
                throw new JsonException($"Max allowed object depth reached while trying to export from type {obj?.GetType()}");
            switch (obj)
            {
                case null: sb.Append("null"); return;
                case JsonData d: WriteJsonData(d, sb); return;
                case string s: WriteString(s, sb); return;
                case char c: WriteString(c.ToString(), sb); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case double dbl: WriteDouble(dbl, sb); return;
                case float f: sb.Append(Convert.ToString(f, CultureInfo.InvariantCulture)); return;
                case decimal m: sb.Append(Convert.ToString(m, CultureInfo.InvariantCulture)); return;
                case DateTime dt: WriteString(Convert.ToString(dt, DateTimeFormatInfo.InvariantInfo), sb); return;
                case DateTimeOffset dto: WriteString(dto.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", DateTimeFormatInfo.InvariantInfo), sb); return;
                case Enum e:
                    sb.Append(Convert.ToString(Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType())), CultureInfo.InvariantCulture));
                    return;
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _: case long _: case ulong _:
                    sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture)); return;
                case Array array:
                    sb.Append('[');
                    int n = 0;
                    foreach (var item in array) { if (n++ > 0) sb.Append(','); WriteValue(item, sb, depth + 1); }
                    sb.Append(']');
                    return;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); WriteValue(list[i], sb, depth + 1); }
                    sb.Append(']');
                    return;
                case IDictionary dict:
                    sb.Append('{');
                    bool firstEntry = true;
                    foreach (DictionaryEntry entry in dict)
                    {
                        if (!firstEntry) sb.Append(',');
                        firstEntry = false;
                        WriteString(entry.Key as string ?? Convert.ToString(entry.Key, CultureInfo.InvariantCulture), sb);
                        sb.Append(':');
                        WriteValue(entry.Value, sb, depth + 1);
                    }
                    sb.Append('}');
                    return;
            }

            sb.Append('{');
            bool firstMember = true;
            foreach (var m in ExportMembers(obj.GetType()))
            {
                object v;
                if (m is FieldInfo f) v = f.GetValue(obj);
                else { var p = (PropertyInfo)m; if (!p.CanRead || p.GetGetMethod() == null) continue; v = p.GetValue(obj, null); }
                if (!firstMember) sb.Append(',');
                firstMember = false;
                WriteString(m.Name, sb);
                sb.Append(':');
                WriteValue(v, sb, depth + 1);
            }
            sb.Append('}');
        }

        static List<MemberInfo> ExportMembers(Type type)
        {
            lock (exportMembers)
            {
                if (exportMembers.TryGetValue(type, out var list)) return list;
                list = new List<MemberInfo>();
                foreach (var p in type.GetProperties()) if (p.GetIndexParameters().Length == 0) list.Add(p);
                foreach (var f in type.GetFields()) list.Add(f);
                exportMembers[type] = list;
                return list;
            }
        }

        static void WriteDouble(double number, StringBuilder sb)
        {
            string str = Convert.ToString(number, CultureInfo.InvariantCulture);
            sb.Append(str);
            if (str.IndexOf('.') == -1 && str.IndexOf('E') == -1 && !double.IsNaN(number) && !double.IsInfinity(number)) sb.Append(".0");
        }

        static void WriteString(string str, StringBuilder sb)
        {
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '\n': sb.Append("\\n"); continue;
                    case '\r': sb.Append("\\r"); continue;
                    case '\t': sb.Append("\\t"); continue;
                    case '"':
                    case '\\': sb.Append('\\').Append(c); continue;
                    case '\f': sb.Append("\\f"); continue;
                    case '\b': sb.Append("\\b"); continue;
                }
                if (c >= 32 && c <= 126) sb.Append(c);
                else sb.Append("\\u").Append(((int)c).ToString("X4"));
            }
            sb.Append('"');
        }
    }
}
