// Stand-in for Unity's Material and Shader: a material keeps its shader, colours, textures, numbers and keywords
// by property id; nothing is drawn. Shader.Find gives a placeholder shader of that name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        public bool isSupported => true;
        public int renderQueue => 2000;
        public int maximumLOD { get; set; } = -1;
    }

    public sealed class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
        static readonly HashSet<string> standardProps = new HashSet<string> { "_Color", "_MainTex", "_Cutoff", "_Glossiness", "_GlossMapScale", "_Metallic", "_MetallicGlossMap", "_BumpScale", "_BumpMap", "_Parallax", "_OcclusionStrength", "_OcclusionMap", "_EmissionColor", "_EmissionMap", "_Mode", "_SrcBlend", "_DstBlend", "_ZWrite" };
        Dictionary<int, object> props = new Dictionary<int, object>();
        Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>(), scales = new Dictionary<int, Vector2>();
        HashSet<string> keywords = new HashSet<string>();
        int queue = -1;

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            if (source == null) throw new System.ArgumentNullException(nameof(source));
            shader = source.shader; name = source.name;
            CopyPropertiesFromMaterial(source);
        }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            props = new Dictionary<int, object>(mat.props);
            offsets = new Dictionary<int, Vector2>(mat.offsets);
            scales = new Dictionary<int, Vector2>(mat.scales);
            keywords = new HashSet<string>(mat.keywords);
            queue = mat.queue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get => queue < 0 ? (shader != null ? shader.renderQueue : 2000) : queue; set => queue = value; }
        public int passCount => 1;
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }
        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset(MainTexId); set => SetTextureOffset(MainTexId, value); }
        public Vector2 mainTextureScale { get => GetTextureScale(MainTexId); set => SetTextureScale(MainTexId, value); }

        // Collections are replaced, never changed in place, so an Instantiate'd copy (a memberwise clone) stays separate.
        static void Put<TV>(ref Dictionary<int, TV> d, int id, TV v) => d = new Dictionary<int, TV>(d) { [id] = v };
        T Get<T>(int id, T fallback) => props.TryGetValue(id, out var v) && v is T t ? t : fallback;
        public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name)) || standardProps.Contains(name);
        public bool HasProperty(int nameID) => props.ContainsKey(nameID) || standardProps.Any(p => Shader.PropertyToID(p) == nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Put(ref props, nameID, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get(nameID, nameID == ColorId ? Color.white : new Color(0, 0, 0, 0));
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Put(ref props, nameID, value);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID, null);
        public void SetTextureOffset(string name, Vector2 value) => Put(ref offsets, Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) => Put(ref offsets, nameID, value);
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => offsets.TryGetValue(nameID, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => Put(ref scales, Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value) => Put(ref scales, nameID, value);
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID) => scales.TryGetValue(nameID, out var v) ? v : Vector2.one;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Put(ref props, nameID, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => props.TryGetValue(nameID, out var v) ? v switch { float f => f, int i => i, _ => 0f } : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInteger(string name, int value) => Put(ref props, Shader.PropertyToID(name), value);
        public void SetInteger(int nameID, int value) => Put(ref props, nameID, value);
        public int GetInteger(string name) => (int)GetFloat(name);
        public int GetInteger(int nameID) => (int)GetFloat(nameID);
        public void SetVector(string name, Vector4 value) => Put(ref props, Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Put(ref props, nameID, value);
        public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), Vector4.zero);
        public Vector4 GetVector(int nameID) => Get(nameID, Vector4.zero);

        public void SetVectorArray(string name, Vector4[] values) => SetVectorArray(Shader.PropertyToID(name), values);
        public void SetVectorArray(int nameID, Vector4[] values) => Put(ref props, nameID, (object)(Vector4[])values?.Clone());
        public void SetVectorArray(string name, List<Vector4> values) => SetVectorArray(name, values?.ToArray());
        public Vector4[] GetVectorArray(string name) => (Get<Vector4[]>(Shader.PropertyToID(name), null))?.Clone() as Vector4[];
        public void SetFloatArray(string name, float[] values) => Put(ref props, Shader.PropertyToID(name), (object)(float[])values?.Clone());

        public void EnableKeyword(string keyword) => keywords = new HashSet<string>(keywords) { keyword };
        public void DisableKeyword(string keyword) { var k = new HashSet<string>(keywords); k.Remove(keyword); keywords = k; }
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public string[] shaderKeywords { get => keywords.ToArray(); set => keywords = new HashSet<string>(value ?? new string[0]); }
        public void SetOverrideTag(string tag, string val) { }
    }

    [System.Flags] public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }
}
