// Stand-in for LitJson's JsonData (namespace LitJson): a JSON value (object with ordered keys, array, string,
// int, long, double, boolean). JSON null inside objects and arrays is a C# null, as in LitJson. The string indexer
// throws KeyNotFoundException for a missing key. ToString() gives the value of a scalar and, for objects and
// arrays, their JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace LitJson
{
    public class JsonData : IEnumerable, IEquatable<JsonData>
    {
        JsonType type;
        bool inst_boolean;
        double inst_double;
        int inst_int;
        long inst_long;
        string inst_string;
        List<JsonData> inst_array;
        Dictionary<string, JsonData> inst_object;
        List<KeyValuePair<string, JsonData>> object_list;

        public JsonData() { }
        public JsonData(bool boolean) { type = JsonType.Boolean; inst_boolean = boolean; }
        public JsonData(double number) { type = JsonType.Double; inst_double = number; }
        public JsonData(int number) { type = JsonType.Int; inst_int = number; }
        public JsonData(long number) { type = JsonType.Long; inst_long = number; }
        public JsonData(string str) { type = JsonType.String; inst_string = str; }
        public JsonData(object obj)
        {
            switch (obj)
            {
                case bool b: type = JsonType.Boolean; inst_boolean = b; break;
                case double d: type = JsonType.Double; inst_double = d; break;
                case int i: type = JsonType.Int; inst_int = i; break;
                case long l: type = JsonType.Long; inst_long = l; break;
                case string s: type = JsonType.String; inst_string = s; break;
                default: throw new ArgumentException("Unable to wrap the given object with JsonData");
            }
        }

        public int Count => EnsureCollection().Count;
        public bool IsArray => type == JsonType.Array;
        public bool IsBoolean => type == JsonType.Boolean;
        public bool IsDouble => type == JsonType.Double;
        public bool IsInt => type == JsonType.Int;
        public bool IsLong => type == JsonType.Long;
        public bool IsObject => type == JsonType.Object;
        public bool IsString => type == JsonType.String;
        public ICollection<string> Keys { get { EnsureDictionary(); return inst_object.Keys; } }
        public bool ContainsKey(string key) { EnsureDictionary(); return inst_object.ContainsKey(key); }

        public JsonData this[string prop_name]
        {
            get { EnsureDictionary(); return inst_object[prop_name]; }
            set
            {
                EnsureDictionary();
                var entry = new KeyValuePair<string, JsonData>(prop_name, value);
                if (inst_object.ContainsKey(prop_name))
                {
                    int i = object_list.FindIndex(e => e.Key == prop_name);
                    object_list[i] = entry;
                }
                else object_list.Add(entry);
                inst_object[prop_name] = value;
            }
        }

        public JsonData this[int index]
        {
            get
            {
                EnsureCollection();
                return type == JsonType.Array ? inst_array[index] : object_list[index].Value;
            }
            set
            {
                EnsureCollection();
                if (type == JsonType.Array) inst_array[index] = value;
                else
                {
                    var old = object_list[index];
                    object_list[index] = new KeyValuePair<string, JsonData>(old.Key, value);
                    inst_object[old.Key] = value;
                }
            }
        }

        public int Add(object value)
        {
            var list = EnsureList();
            list.Add(ToJsonData(value));
            return list.Count - 1;
        }
        public bool Remove(object obj)
        {
            if (type == JsonType.Object && obj is string key)
            {
                object_list.RemoveAll(e => e.Key == key);
                return inst_object.Remove(key);
            }
            if (type == JsonType.Array) return inst_array.Remove(ToJsonData(obj));
            throw new InvalidOperationException("Instance of JsonData is not an object or a list.");
        }
        public void Clear()
        {
            if (type == JsonType.Object) { inst_object.Clear(); object_list.Clear(); }
            else if (type == JsonType.Array) inst_array.Clear();
        }

        public JsonType GetJsonType() => type;
        public void SetJsonType(JsonType type)
        {
            if (this.type == type) return;
            switch (type)
            {
                case JsonType.Object: inst_object = new Dictionary<string, JsonData>(); object_list = new List<KeyValuePair<string, JsonData>>(); break;
                case JsonType.Array: inst_array = new List<JsonData>(); break;
                case JsonType.String: inst_string = default; break;
                case JsonType.Int: inst_int = default; break;
                case JsonType.Long: inst_long = default; break;
                case JsonType.Double: inst_double = default; break;
                case JsonType.Boolean: inst_boolean = default; break;
            }
            this.type = type;
        }

        public string ToJson()
        {
            var sb = new StringBuilder();
            JsonMapper.WriteJsonData(this, sb);
            return sb.ToString();
        }

        public override string ToString()
        {
            switch (type)
            {
                case JsonType.Array:
                case JsonType.Object: return ToJson();
                case JsonType.Boolean: return inst_boolean.ToString();
                case JsonType.Double: return inst_double.ToString();
                case JsonType.Int: return inst_int.ToString();
                case JsonType.Long: return inst_long.ToString();
                case JsonType.String: return inst_string;
            }
            return "Uninitialized JsonData";
        }

        public bool Equals(JsonData x)
        {
            if (x == null || x.type != type) return false;
            switch (type)
            {
                case JsonType.None: return true;
                case JsonType.Object: return inst_object.Equals(x.inst_object);
                case JsonType.Array: return inst_array.Equals(x.inst_array);
                case JsonType.String: return inst_string == x.inst_string;
                case JsonType.Int: return inst_int == x.inst_int;
                case JsonType.Long: return inst_long == x.inst_long;
                case JsonType.Double: return inst_double.Equals(x.inst_double);
                case JsonType.Boolean: return inst_boolean == x.inst_boolean;
            }
            return false;
        }
        public override bool Equals(object obj) => obj is JsonData d && Equals(d);
        public override int GetHashCode() => base.GetHashCode();

        IEnumerator IEnumerable.GetEnumerator() =>
            type == JsonType.Object ? (IEnumerator)object_list.GetEnumerator() : EnsureCollection().GetEnumerator();

        // ---------------------------------------------------------------- conversions
        public static implicit operator JsonData(bool data) => new JsonData(data);
        public static implicit operator JsonData(double data) => new JsonData(data);
        public static implicit operator JsonData(int data) => new JsonData(data);
        public static implicit operator JsonData(long data) => new JsonData(data);
        public static implicit operator JsonData(string data) => new JsonData(data);

        public static explicit operator bool(JsonData data)
        {
            if (data.type != JsonType.Boolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return data.inst_boolean;
        }
        public static explicit operator double(JsonData data)
        {
            if (data.type != JsonType.Double) throw new InvalidCastException("Instance of JsonData doesn't hold a double");
            return data.inst_double;
        }
        public static explicit operator int(JsonData data)
        {
            if (data.type != JsonType.Int && data.type != JsonType.Long) throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return data.type == JsonType.Int ? data.inst_int : (int)data.inst_long;
        }
        public static explicit operator long(JsonData data)
        {
            if (data.type != JsonType.Long && data.type != JsonType.Int) throw new InvalidCastException("Instance of JsonData doesn't hold a long");
            return data.type == JsonType.Long ? data.inst_long : data.inst_int;
        }
        public static explicit operator string(JsonData data)
        {
            if (data.type != JsonType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return data.inst_string;
        }

        // ---------------------------------------------------------------- internals
        internal object ScalarValue =>
            type switch
            {
                JsonType.Boolean => inst_boolean,
                JsonType.Double => inst_double,
                JsonType.Int => inst_int,
                JsonType.Long => inst_long,
                JsonType.String => inst_string,
                _ => null,
            };
        internal IEnumerable<KeyValuePair<string, JsonData>> Entries => object_list;
        internal List<JsonData> Items => inst_array;

        /// Makes this instance the same value as `other` (used when a subclass of JsonData is asked for).
        internal void CopyFrom(JsonData other)
        {
            type = other.type; inst_boolean = other.inst_boolean; inst_double = other.inst_double; inst_int = other.inst_int;
            inst_long = other.inst_long; inst_string = other.inst_string; inst_array = other.inst_array;
            inst_object = other.inst_object; object_list = other.object_list;
        }

        static JsonData ToJsonData(object obj) => obj == null ? null : obj as JsonData ?? new JsonData(obj);

        ICollection EnsureCollection()
        {
            if (type == JsonType.Array) return inst_array;
            if (type == JsonType.Object) return object_list;
            throw new InvalidOperationException("The JsonData instance has to be initialized first");
        }
        void EnsureDictionary()
        {
            if (type == JsonType.Object) return;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            SetJsonType(JsonType.Object);
        }
        List<JsonData> EnsureList()
        {
            if (type == JsonType.Array) return inst_array;
            if (type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a list");
            SetJsonType(JsonType.Array);
            return inst_array;
        }
    }
}
