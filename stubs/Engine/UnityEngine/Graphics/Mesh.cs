// Stand-in for Unity's Mesh, CombineInstance and MeshFilter: a mesh keeps real vertex, index, normal, uv and
// colour arrays (copied in and out, as in Unity), recalculates normals and bounds and combines meshes.
// MeshFilter.mesh gives the filter its own copy of a shared mesh on first use, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
        public Vector4 lightmapScaleOffset { get; set; }
        public Vector4 realtimeLightmapScaleOffset { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector4[] _tangents = new Vector4[0];
        Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
        Color[] _colors = new Color[0];
        int[][] subMeshes = { new int[0] };

        public Mesh() { name = ""; }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
        public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
        public Vector4[] tangents { get => Copy(_tangents); set => _tangents = Copy(value); }
        public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
        public Vector2[] uv2 { get => Copy(_uv2); set => _uv2 = Copy(value); }
        public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
        public Color32[] colors32 { get => _colors.Select(c => (Color32)c).ToArray(); set => _colors = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); }
        public int[] triangles
        {
            get => subMeshes.SelectMany(s => s).ToArray();
            set { subMeshes = new[] { Copy(value) }; RecalculateBounds(); }
        }
        public int vertexCount => _vertices.Length;
        public int subMeshCount
        {
            get => subMeshes.Length;
            set { var n = new int[Math.Max(0, value)][]; for (int i = 0; i < n.Length; i++) n[i] = i < subMeshes.Length ? subMeshes[i] : new int[0]; subMeshes = n; }
        }
        public Bounds bounds { get; set; }
        public bool isReadable => true;
        public Rendering.IndexFormat indexFormat { get; set; }

        internal Vector3[] RawVertices => _vertices;
        internal Vector2[] RawUV => _uv;
        internal int[][] RawSubMeshes => subMeshes;

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0];
            _uv = new Vector2[0]; _uv2 = new Vector2[0]; _colors = new Color[0];
            subMeshes = new[] { new int[0] };
            bounds = default;
        }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
        public void RecalculateTangents() { }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void GetVertices(List<Vector3> list) { list.Clear(); list.AddRange(_vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals?.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void GetNormals(List<Vector3> list) { list.Clear(); list.AddRange(_normals); }
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs?.ToArray(); else if (channel == 1) uv2 = uvs?.ToArray(); }
        public void SetUVs(int channel, Vector2[] uvs) { if (channel == 0) uv = uvs; else if (channel == 1) uv2 = uvs; }
        public void GetUVs(int channel, List<Vector2> list) { list.Clear(); list.AddRange(channel == 0 ? _uv : channel == 1 ? _uv2 : new Vector2[0]); }
        public void SetColors(List<Color> inColors) => colors = inColors?.ToArray();
        public void SetColors(Color[] inColors) => colors = inColors;
        public void SetTriangles(int[] tris, int submesh) => SetTriangles(tris, submesh, true);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds)
        {
            if (submesh < 0 || submesh >= subMeshes.Length) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            var s = (int[][])subMeshes.Clone();
            s[submesh] = Copy(tris);
            subMeshes = s;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(List<int> tris, int submesh) => SetTriangles(tris?.ToArray(), submesh, true);
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds) => SetTriangles(tris?.ToArray(), submesh, calculateBounds);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetTriangles(indices, submesh, true);
        public int[] GetTriangles(int submesh) => Copy(subMeshes[submesh]);
        public int[] GetIndices(int submesh) => GetTriangles(submesh);
        public void GetTriangles(List<int> list, int submesh) { list.Clear(); list.AddRange(subMeshes[submesh]); }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            foreach (var tris in subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    var f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                    n[a] += f; n[b] += f; n[c] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true, false);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true, false);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) => CombineMeshes(combine, mergeSubMeshes, useMatrices, false);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices, bool hasLightmapData)
        {
            var verts = new List<Vector3>(); var norms = new List<Vector3>(); var uvs = new List<Vector2>(); var cols = new List<Color>();
            var subs = new List<List<int>>();
            foreach (var ci in combine)
            {
                var m = ci.mesh;
                if (m == null) continue;
                int baseIndex = verts.Count;
                var mat = useMatrices ? ci.transform : Matrix4x4.identity;
                verts.AddRange(m._vertices.Select(v => mat.MultiplyPoint3x4(v)));
                norms.AddRange(m._normals.Length == m._vertices.Length ? m._normals.Select(v => mat.MultiplyVector(v).normalized) : new Vector3[m._vertices.Length]);
                uvs.AddRange(m._uv.Length == m._vertices.Length ? m._uv : new Vector2[m._vertices.Length]);
                cols.AddRange(m._colors.Length == m._vertices.Length ? m._colors : Enumerable.Repeat(Color.white, m._vertices.Length));
                var src = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.subMeshes.Length ? m.subMeshes[ci.subMeshIndex] : new int[0];
                if (mergeSubMeshes) { if (subs.Count == 0) subs.Add(new List<int>()); subs[0].AddRange(src.Select(i => i + baseIndex)); }
                else subs.Add(src.Select(i => i + baseIndex).ToList());
            }
            Clear();
            _vertices = verts.ToArray(); _normals = norms.ToArray(); _uv = uvs.ToArray();
            _colors = cols.All(c => c == Color.white) ? new Color[0] : cols.ToArray();
            subMeshes = subs.Count == 0 ? new[] { new int[0] } : subs.Select(s => s.ToArray()).ToArray();
            RecalculateBounds();
        }

        internal Mesh Duplicate()
        {
            var m = new Mesh { name = name + " Instance" };
            m._vertices = _vertices; m._normals = _normals; m._tangents = _tangents; m._uv = _uv; m._uv2 = _uv2; m._colors = _colors;
            m.subMeshes = subMeshes.ToArray(); m.bounds = bounds; m.indexFormat = indexFormat;
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _shared;
        bool owned;
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); owned = false; }

        public Mesh sharedMesh { get => _shared; set { _shared = value; owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (_shared == null) { _shared = new Mesh(); owned = true; }
                else if (!owned) { _shared = _shared.Duplicate(); owned = true; }
                return _shared;
            }
            set { _shared = value; owned = true; }
        }
    }
}
