/*
 * Loads collider box defaults from a JSON resource once and applies them to BoxColliders by
 * prototype and part. Every public member first calls EnsureLoaded. That parses the text with
 * JsonUtility, validates it into a dictionary keyed "prototype|part", and only then publishes the
 * data, the entries and a short SHA-256 fingerprint together. If loading or validation fails, all
 * three statics are reset and an exception is thrown, so the next access tries again from scratch.
 * Apply throws when no entry matches, rather than leaving the collider as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 黄金档碰撞箱常量表加载器。
///
/// 数据源是 Resources/Config/AircraftColliderDefaults.json，运行时只读加载。
/// 任何运行中的存档都不会写回这份数据；要调整黄金档受击框，需要开发者修改 JSON
/// 并重新构建。
/// </summary>
public static class AircraftColliderDefaults
{
    /// <summary>
    /// The version must match exactly; a file with version 2 is rejected.
    /// </summary>
    private const int ExpectedVersion = 1;
    /// <summary>
    /// Resources paths have no file extension; the ".json" in error messages is added only for
    /// display.
    /// </summary>
    private const string ResourcePath = "Config/AircraftColliderDefaults";

    /// <summary>
    /// JsonUtility needs [Serializable], and these field names must match the JSON keys.
    /// </summary>
    [Serializable]
    private sealed class ConfigData
    {
        public int version;
        public string baseline;
        public ColliderEntry[] items;
    }

    [Serializable]
    private sealed class ColliderEntry
    {
        public string prototype;
        public string part;
        public Vector3Data center;
        public Vector3Data size;
    }

    [Serializable]
    private sealed class Vector3Data
    {
        public float x;
        public float y;
        public float z;

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// A non-null _data is the "loaded" flag. It is assigned last so the other statics are already
    /// set when it becomes visible.
    /// </summary>
    private static ConfigData _data;
    private static Dictionary<string, ColliderEntry> _entries;
    private static string _contentHash;

    /// <summary>
    /// A 16-character uppercase hex prefix of the SHA-256 of the resource text.
    /// </summary>
    public static string ContentHash
    {
        get
        {
            EnsureLoaded();
            return _contentHash;
        }
    }

    public static string Baseline
    {
        get
        {
            EnsureLoaded();
            return _data.baseline;
        }
    }

    public static int Version
    {
        get
        {
            EnsureLoaded();
            return _data.version;
        }
    }

    public static int EntryCount
    {
        get
        {
            EnsureLoaded();
            return _data.items.Length;
        }
    }

    public static void Apply(string prototype, string part, BoxCollider box)
    {
        if (box == null)
        {
            throw new ArgumentNullException("box");
        }

        EnsureLoaded();
        // Lookup is ordinal and case-sensitive. An empty prototype or part throws inside MakeKey
        // before any lookup.
        string key = MakeKey(prototype, part);
        ColliderEntry entry;
        if (!_entries.TryGetValue(key, out entry))
        {
            throw new InvalidOperationException("[ColliderDefaults] Missing entry: " + key);
        }

        // Validate has guaranteed a finite center and a size with every component above zero.
        box.center = entry.center.ToVector3();
        box.size = entry.size.ToVector3();
    }

    private static void EnsureLoaded()
    {
        if (_data != null)
        {
            return;
        }

        TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
        if (asset == null)
        {
            throw new InvalidOperationException(
                "[ColliderDefaults] Missing resource: " + ResourcePath + ".json");
        }

        try
        {
            // Malformed text and every validation failure both land in the catch below.
            ConfigData parsed = JsonUtility.FromJson<ConfigData>(asset.text);
            Dictionary<string, ColliderEntry> entries = Validate(parsed);

            // The hash is computed only after validation has passed, and the fields are assigned
            // after it, so a failure never leaves some statics set and others not.
            _contentHash = ComputeHash(asset.text);
            _entries = entries;
            _data = parsed;
            Debug.Log("[ColliderDefaults] Loaded baseline=" + _data.baseline
                + " version=" + _data.version
                + " entries=" + _data.items.Length
                + " sha256=" + _contentHash);
        }
        catch (Exception exception)
        {
            _data = null;
            _entries = null;
            _contentHash = null;
            // The original exception is kept as the inner exception.
            throw new InvalidOperationException(
                "[ColliderDefaults] Invalid resource: " + ResourcePath + ".json", exception);
        }
    }

    private static Dictionary<string, ColliderEntry> Validate(ConfigData data)
    {
        if (data == null)
        {
            throw new InvalidOperationException("Config is empty or malformed.");
        }
        if (data.version != ExpectedVersion)
        {
            throw new InvalidOperationException(
                "Unsupported config version: " + data.version);
        }
        if (string.IsNullOrEmpty(data.baseline))
        {
            throw new InvalidOperationException("Missing baseline identifier.");
        }
        if (data.items == null || data.items.Length == 0)
        {
            throw new InvalidOperationException("No collider entries.");
        }

        // Keys are compared ordinally, matching the lookup in Apply.
        var entries = new Dictionary<string, ColliderEntry>(StringComparer.Ordinal);
        for (int i = 0; i < data.items.Length; i++)
        {
            ColliderEntry entry = data.items[i];
            if (entry == null)
            {
                throw new InvalidOperationException("Null entry at index " + i);
            }

            // An empty prototype or part makes MakeKey throw, which fails the whole load rather
            // than skipping the entry.
            string key = MakeKey(entry.prototype, entry.part);
            // Duplicates are rejected instead of letting the last one win.
            if (entries.ContainsKey(key))
            {
                throw new InvalidOperationException("Duplicate entry: " + key);
            }
            if (entry.center == null || entry.size == null)
            {
                throw new InvalidOperationException("Missing center/size: " + key);
            }

            ValidateVector(entry.center, false, key + ".center");
            ValidateVector(entry.size, true, key + ".size");
            entries.Add(key, entry);
        }

        return entries;
    }

    private static string MakeKey(string prototype, string part)
    {
        if (string.IsNullOrEmpty(prototype) || string.IsNullOrEmpty(part))
        {
            throw new InvalidOperationException("Prototype and part must not be empty.");
        }

        // For example, prototype "A" and part "wing" give the key "A|wing".
        return prototype + "|" + part;
    }

    private static void ValidateVector(Vector3Data value, bool requirePositive, string fieldName)
    {
        if (!IsFinite(value.x) || !IsFinite(value.y) || !IsFinite(value.z))
        {
            throw new InvalidOperationException("Non-finite value: " + fieldName);
        }
        // Only size must be positive; for example, (1, 0, 2) is rejected, while a center of (0, 0,
        // 0) is allowed.
        if (requirePositive &&
            (value.x <= 0f || value.y <= 0f || value.z <= 0f))
        {
            throw new InvalidOperationException(
                "Collider size must be positive: " + fieldName);
        }
    }

    private static bool IsFinite(float value)
    {
        return !float.IsNaN(value) && !float.IsInfinity(value);
    }

    private static string ComputeHash(string text)
    {
        using (SHA256 sha256 = SHA256.Create())
        {
            byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
            // BitConverter gives "AB-CD-…". Removing the dashes leaves 64 hex characters, of which
            // the first 16 (64 bits) are kept.
            return BitConverter.ToString(hash).Replace("-", string.Empty).Substring(0, 16);
        }
    }
}
