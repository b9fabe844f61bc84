// Stand-in for Unity's Renderer family (Renderer, MeshRenderer, SkinnedMeshRenderer): materials (the
// .material getter gives the renderer its own copy of a shared material on first use, as Unity does),
// world bounds from the mesh, shadow settings. Nothing is drawn.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        static Material defaultMaterial;
        Material[] shared = { defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" } };
        bool[] owned = { false };
        bool _enabled = true;

        internal override void ResetRuntimeState() { base.ResetRuntimeState(); owned = new bool[shared.Length]; }

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isVisible => _enabled && gameObject != null && gameObject.activeInHierarchy;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => sharedMaterials = Replace0(shared, value); }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); owned = new bool[shared.Length]; }
        }
        public Material material
        {
            get => shared.Length == 0 ? null : Instance(0);
            set { if (shared.Length == 0) { shared = new[] { value }; owned = new[] { true }; } else { shared = Replace0(shared, value); owned = (bool[])owned.Clone(); owned[0] = true; } }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < shared.Length; i++) Instance(i); return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); owned = Enumerable.Repeat(true, shared.Length).ToArray(); }
        }
        static Material[] Replace0(Material[] a, Material m) { var c = a.Length == 0 ? new Material[1] : (Material[])a.Clone(); c[0] = m; return c; }
        Material Instance(int i)
        {
            if (!owned[i] && shared[i] != null)
            {
                var copy = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                shared = (Material[])shared.Clone(); shared[i] = copy;
                owned = (bool[])owned.Clone(); owned[i] = true;
            }
            return shared[i];
        }
        public void GetMaterials(System.Collections.Generic.List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void GetSharedMaterials(System.Collections.Generic.List<Material> m) { m.Clear(); m.AddRange(shared); }

        internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
        public Bounds localBounds { get => BoundsMesh != null ? BoundsMesh.bounds : default; set { } }
        public Bounds bounds
        {
            get
            {
                var t = transform;
                var mesh = BoundsMesh;
                if (mesh == null) return new Bounds(t.position, Vector3.zero);
                return TransformBounds(mesh.bounds, t);
            }
        }
        internal static Bounds TransformBounds(Bounds local, Transform t)
        {
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        internal override Mesh BoundsMesh => sharedMesh;
        public void BakeMesh(Mesh mesh) { if (mesh != null && sharedMesh != null) mesh.CombineMeshes(new[] { new CombineInstance { mesh = sharedMesh, transform = Matrix4x4.identity } }); }
        public float GetBlendShapeWeight(int index) => 0f;
        public void SetBlendShapeWeight(int index, float value) { }
    }
}
