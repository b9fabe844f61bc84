// Stand-in for Easy Save 3 (ES3, ES3Settings, namespace ES3Internal): keys and values saved for real to a JSON
// file under Application.persistentDataPath ("SaveFile.es3" unless a path is given; a relative path is taken
// from persistentDataPath). Each key holds {"__type": type name, "value": value}. Unity structs (Vector3,
// Color, Quaternion...) are written by their public fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ES3Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class ES3Settings
{
    public const string DefaultPath = "SaveFile.es3";
    public string path = DefaultPath;
    public ES3.Location location = ES3.Location.File;
    public ES3.Directory directory = ES3.Directory.PersistentDataPath;
    public ES3.EncryptionType encryptionType = ES3.EncryptionType.None;
    public string encryptionPassword = "";
    public ES3Settings() { }
    public ES3Settings(string path) { this.path = string.IsNullOrEmpty(path) ? DefaultPath : path; }
    public ES3Settings(string path, ES3Settings settings) : this(path) { if (settings != null) { location = settings.location; directory = settings.directory; } }
    public ES3Settings(ES3.Location location) { this.location = location; }
    public string FullPath => directory == ES3.Directory.DataPath
        ? Path.Combine(Application.dataPath, path)
        : Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
}

public static class ES3
{
    public enum Location { File, PlayerPrefs, InternalMS, Resources, Cache }
    public enum Directory { PersistentDataPath, DataPath }
    public enum EncryptionType { None, AES }
    public enum CompressionType { None, Gzip }
    public enum Format { JSON }

    static ES3Settings S(string filePath) => new ES3Settings(filePath);

    public static void Save<T>(string key, T value) => Save(key, value, new ES3Settings());
    public static void Save<T>(string key, T value, string filePath) => Save(key, value, S(filePath));
    public static void Save<T>(string key, T value, ES3Settings settings) => ES3File.Write(settings ?? new ES3Settings(), key, typeof(T), value);
    public static void Save(string key, object value) => Save<object>(key, value);
    public static void Save(string key, object value, string filePath) => Save<object>(key, value, filePath);

    public static T Load<T>(string key) => Load<T>(key, new ES3Settings());
    public static T Load<T>(string key, string filePath) => Load<T>(key, S(filePath));
    public static T Load<T>(string key, ES3Settings settings)
    {
        if (!ES3File.TryRead(settings ?? new ES3Settings(), key, typeof(T), out var v))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + (settings ?? new ES3Settings()).path + "\". Use Load<T>(key, defaultValue) if you want to return a default value if the key does not exist.");
        return (T)v;
    }
    public static T Load<T>(string key, T defaultValue) => Load(key, defaultValue, new ES3Settings());
    public static T Load<T>(string key, string filePath, T defaultValue) => Load(key, defaultValue, S(filePath));
    public static T Load<T>(string key, T defaultValue, ES3Settings settings) => ES3File.TryRead(settings ?? new ES3Settings(), key, typeof(T), out var v) ? (T)v : defaultValue;
    public static object Load(string key) => Load<object>(key);
    public static object Load(string key, string filePath) => Load<object>(key, filePath);

    public static bool KeyExists(string key) => KeyExists(key, new ES3Settings());
    public static bool KeyExists(string key, string filePath) => KeyExists(key, S(filePath));
    public static bool KeyExists(string key, ES3Settings settings) => ES3File.Read(settings ?? new ES3Settings()).ContainsKey(key);
    public static void DeleteKey(string key) => DeleteKey(key, new ES3Settings());
    public static void DeleteKey(string key, string filePath) => DeleteKey(key, S(filePath));
    public static void DeleteKey(string key, ES3Settings settings)
    {
        settings ??= new ES3Settings();
        var data = ES3File.Read(settings);
        if (data.Remove(key)) ES3File.WriteAll(settings, data);
    }
    public static string[] GetKeys() => GetKeys(new ES3Settings());
    public static string[] GetKeys(string filePath) => GetKeys(S(filePath));
    public static string[] GetKeys(ES3Settings settings) => ES3File.Read(settings ?? new ES3Settings()).Properties().Select(p => p.Name).ToArray();

    public static bool FileExists() => FileExists(new ES3Settings());
    public static bool FileExists(string filePath) => FileExists(S(filePath));
    public static bool FileExists(ES3Settings settings) => File.Exists((settings ?? new ES3Settings()).FullPath);
    public static void DeleteFile() => DeleteFile(new ES3Settings());
    public static void DeleteFile(string filePath) => DeleteFile(S(filePath));
    public static void DeleteFile(ES3Settings settings) { var p = (settings ?? new ES3Settings()).FullPath; if (File.Exists(p)) File.Delete(p); }
    public static void CopyFile(string oldFilePath, string newFilePath) => File.Copy(S(oldFilePath).FullPath, S(newFilePath).FullPath, true);
    public static void RenameFile(string oldFilePath, string newFilePath) => File.Move(S(oldFilePath).FullPath, S(newFilePath).FullPath, true);
    public static bool DirectoryExists(string folderPath) => System.IO.Directory.Exists(S(folderPath).FullPath);
    public static void DeleteDirectory(string directoryPath) { var p = S(directoryPath).FullPath; if (System.IO.Directory.Exists(p)) System.IO.Directory.Delete(p, true); }
    public static string[] GetFiles(string directoryPath) { var p = S(directoryPath).FullPath; return System.IO.Directory.Exists(p) ? System.IO.Directory.GetFiles(p).Select(Path.GetFileName).ToArray() : new string[0]; }
    public static DateTime GetTimestamp() => GetTimestamp(new ES3Settings());
    public static DateTime GetTimestamp(string filePath) => GetTimestamp(S(filePath));
    public static DateTime GetTimestamp(ES3Settings settings) { var p = (settings ?? new ES3Settings()).FullPath; return File.Exists(p) ? File.GetLastWriteTimeUtc(p) : new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); }

    public static void SaveRaw(string str) => SaveRaw(str, new ES3Settings());
    public static void SaveRaw(string str, string filePath) => SaveRaw(str, S(filePath));
    public static void SaveRaw(string str, ES3Settings settings) { var p = (settings ?? new ES3Settings()).FullPath; System.IO.Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllText(p, str); }
    public static void SaveRaw(byte[] bytes, string filePath) { var p = S(filePath).FullPath; System.IO.Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllBytes(p, bytes); }
    public static string LoadRawString() => LoadRawString(new ES3Settings());
    public static string LoadRawString(string filePath) => LoadRawString(S(filePath));
    public static string LoadRawString(ES3Settings settings) { var p = (settings ?? new ES3Settings()).FullPath; if (!File.Exists(p)) throw new FileNotFoundException("File \"" + p + "\" could not be found."); return File.ReadAllText(p); }
    public static byte[] LoadRawBytes(string filePath) { var p = S(filePath).FullPath; if (!File.Exists(p)) throw new FileNotFoundException("File \"" + p + "\" could not be found."); return File.ReadAllBytes(p); }

    public static void StoreCachedFile() { }
    public static void StoreCachedFile(string filePath) { }
    public static void CacheFile() { }
    public static void CacheFile(string filePath) { }
}

namespace ES3Internal
{
    // The JSON file behind ES3: read whole, changed, written whole.
    public static class ES3File
    {
        sealed class UnityStructResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var all = base.CreateProperties(type, MemberSerialization.Fields);
                if (type.IsValueType && type.Namespace != null && type.Namespace.StartsWith("UnityEngine"))
                    return all.Where(p => type.GetField(p.UnderlyingName, BindingFlags.Public | BindingFlags.Instance) != null).ToList();
                return base.CreateProperties(type, memberSerialization);
            }
        }
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityStructResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto
        });

        public static JObject Read(ES3Settings settings)
        {
            var p = settings.FullPath;
            if (!File.Exists(p)) return new JObject();
            try { return JObject.Parse(File.ReadAllText(p)); }
            catch (JsonException e) { throw new FormatException("ES3: the file \"" + p + "\" is not an Easy Save file: " + e.Message); }
        }

        public static void WriteAll(ES3Settings settings, JObject data)
        {
            var p = settings.FullPath;
            var dir = Path.GetDirectoryName(p);
            if (!string.IsNullOrEmpty(dir)) System.IO.Directory.CreateDirectory(dir);
            File.WriteAllText(p, data.ToString(Formatting.Indented));
        }

        public static void Write(ES3Settings settings, string key, Type declared, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (value is UnityEngine.Object uo && !(uo is ScriptableObject))
                throw new NotSupportedException("ES3 stand-in: saving a scene object (" + uo.GetType().Name + ") by reference is not supported.");
            var type = value?.GetType() ?? declared;
            var data = Read(settings);
            data[key] = new JObject
            {
                ["__type"] = type.AssemblyQualifiedName,
                ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer)
            };
            WriteAll(settings, data);
        }

        public static bool TryRead(ES3Settings settings, string key, Type wanted, out object value)
        {
            value = null;
            var data = Read(settings);
            if (!(data[key] is JObject entry)) return false;
            var token = entry["value"];
            var type = wanted;
            if (wanted == typeof(object) && entry["__type"]?.ToString() is string tn) type = Type.GetType(tn) ?? typeof(object);
            value = token == null || token.Type == JTokenType.Null ? (type.IsValueType ? Activator.CreateInstance(type) : null) : token.ToObject(type, serializer);
            return true;
        }
    }
}
