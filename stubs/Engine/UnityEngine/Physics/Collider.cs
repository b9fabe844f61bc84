// Stand-in for Unity's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider) and
// PhysicMaterial: shapes for ray queries (a box or capsule is tested as an oriented box, a sphere as a sphere,
// a mesh by its triangles with the hit's uv, or by its bounds when it has none), bounds, closest points and volumes.
// There is no automatic contact detection: see Physics.ReportContact.
using System;

namespace UnityEngine
{
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        bool _enabled = true;
        PhysicMaterial _material;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public bool providesContacts { get; set; }
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>(true);
        public PhysicMaterial sharedMaterial { get => _material; set => _material = value; }
        public PhysicMaterial material
        {
            get => _material ??= new PhysicMaterial(name + " (Instance)");
            set => _material = value;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        // The shape's volume at the object's scale (a capsule or a mesh by its box): what a rigid body's centre of mass weighs it by.
        internal virtual float Volume => 0f;
        internal float BoxVolume(Vector3 size) { var s = Vector3.Scale(size, transform.lossyScale); return Math.Abs(s.x * s.y * s.z); }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return RayTest(ray.origin, ray.direction.normalized, maxDistance, ref hitInfo);
        }

        // A hit is filled in when the ray (unit direction) enters the shape within maxDistance; a ray that starts
        // inside a shape does not hit it, as in Unity.
        internal virtual bool RayTest(Vector3 o, Vector3 d, float max, ref RaycastHit hit) => RayLocalBox(Vector3.zero, Vector3.zero, o, d, max, ref hit);

        internal bool RayLocalBox(Vector3 center, Vector3 size, Vector3 o, Vector3 d, float max, ref RaycastHit hit)
        {
            var t = transform;
            Vector3 lo = t.InverseTransformPoint(o) - center, ld = t.InverseTransformVector(d);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float e = Math.Abs(size[i]) * 0.5f;
                if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < -e || lo[i] > e) return false; continue; }
                float t1 = (-e - lo[i]) / ld[i], t2 = (e - lo[i]) / ld[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0 || tmin > max) return false;
            var n = Vector3.zero;
            n[axis] = ld[axis] > 0 ? -1f : 1f;
            Fill(ref hit, o + d * tmin, (t.rotation * n).normalized, tmin);
            return true;
        }

        internal void Fill(ref RaycastHit hit, Vector3 point, Vector3 normal, float distance)
        {
            hit = new RaycastHit { point = point, normal = normal, distance = distance, m_Collider = this };
        }

        internal Bounds LocalBoxBounds(Vector3 center, Vector3 size) => Renderer.TransformBounds(new Bounds(center, size), transform);
        internal Vector3 LocalBoxClosest(Vector3 center, Vector3 size, Vector3 p)
        {
            var l = transform.InverseTransformPoint(p) - center;
            var e = size * 0.5f;
            var c = new Vector3(Math.Clamp(l.x, -Math.Abs(e.x), Math.Abs(e.x)), Math.Clamp(l.y, -Math.Abs(e.y), Math.Abs(e.y)), Math.Clamp(l.z, -Math.Abs(e.z), Math.Abs(e.z)));
            return transform.TransformPoint(c + center);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => LocalBoxBounds(center, size);
        internal override float Volume => BoxVolume(size);
        public override Vector3 ClosestPoint(Vector3 position) => LocalBoxClosest(center, size, position);
        internal override bool RayTest(Vector3 o, Vector3 d, float max, ref RaycastHit hit) => RayLocalBox(center, size, o, d, max, ref hit);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        Vector3 WorldCenter => transform.TransformPoint(center);
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));
        internal override float Volume => 4f / 3f * Mathf.PI * WorldRadius * WorldRadius * WorldRadius;
        public override Vector3 ClosestPoint(Vector3 position)
        {
            var c = WorldCenter; var v = position - c; float r = WorldRadius;
            return v.magnitude <= r ? position : c + v.normalized * r;
        }
        internal override bool RayTest(Vector3 o, Vector3 d, float max, ref RaycastHit hit)
        {
            var c = WorldCenter; float r = WorldRadius;
            var m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0) return false;
            float disc = b * b - cc;
            if (b > 0 || disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > max) return false;
            var p = o + d * t;
            Fill(ref hit, p, (p - c).normalized, t);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        Vector3 BoxSize { get { var s = Vector3.one * (2f * radius); s[direction] = Math.Max(height, 2f * radius); return s; } }
        public override Bounds bounds => LocalBoxBounds(center, BoxSize);
        internal override float Volume => BoxVolume(BoxSize);
        public override Vector3 ClosestPoint(Vector3 position) => LocalBoxClosest(center, BoxSize, position);
        internal override bool RayTest(Vector3 o, Vector3 d, float max, ref RaycastHit hit) => RayLocalBox(center, BoxSize, o, d, max, ref hit);
    }

    public enum MeshColliderCookingOptions { None = 0, CookForFasterSimulation = 2, EnableMeshCleaning = 4, WeldColocatedVertices = 8, UseFastMidphase = 16 }

    public class MeshCollider : Collider
    {
        Mesh _mesh;
        bool meshSet;
        public static bool queriesHitBackfaces = false;
        // Added at run time, a mesh collider takes the mesh of the object's MeshFilter.
        public Mesh sharedMesh
        {
            get => meshSet ? _mesh : GetComponent<MeshFilter>()?.sharedMesh;
            set { _mesh = value; meshSet = true; }
        }
        public bool convex { get; set; }
        public MeshColliderCookingOptions cookingOptions { get; set; } = (MeshColliderCookingOptions)30;
        public override Bounds bounds { get { var m = sharedMesh; return m == null ? base.bounds : LocalBoxBounds(m.bounds.center, m.bounds.size); } }
        internal override float Volume => sharedMesh == null ? 0f : BoxVolume(sharedMesh.bounds.size);

        internal override bool RayTest(Vector3 o, Vector3 d, float max, ref RaycastHit hit)
        {
            var m = sharedMesh;
            if (m == null) return false;
            var verts = m.RawVertices;
            bool anyTriangles = false;
            foreach (var s in m.RawSubMeshes) if (s.Length >= 3) anyTriangles = true;
            if (!anyTriangles || convex) return RayLocalBox(m.bounds.center, m.bounds.size, o, d, max, ref hit);
            var t = transform;
            Vector3 lo = t.InverseTransformPoint(o), ld = t.InverseTransformVector(d);
            float best = float.PositiveInfinity, bu = 0, bv = 0;
            int bestTri = -1, triBase = 0, a0 = 0, a1 = 0, a2 = 0;
            foreach (var tris in m.RawSubMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int i0 = tris[i], i1 = tris[i + 1], i2 = tris[i + 2];
                    if (i0 >= verts.Length || i1 >= verts.Length || i2 >= verts.Length) continue;
                    Vector3 e1 = verts[i1] - verts[i0], e2 = verts[i2] - verts[i0];
                    var pv = Vector3.Cross(ld, e2);
                    float det = Vector3.Dot(e1, pv);
                    if (queriesHitBackfaces ? Math.Abs(det) < 1e-12f : det < 1e-12f) continue;
                    float inv = 1f / det;
                    var tv = lo - verts[i0];
                    float u = Vector3.Dot(tv, pv) * inv;
                    if (u < 0 || u > 1) continue;
                    var qv = Vector3.Cross(tv, e1);
                    float v = Vector3.Dot(ld, qv) * inv;
                    if (v < 0 || u + v > 1) continue;
                    float dist = Vector3.Dot(e2, qv) * inv;
                    if (dist < 0 || dist > max || dist >= best) continue;
                    best = dist; bu = u; bv = v; bestTri = (triBase + i) / 3; a0 = i0; a1 = i1; a2 = i2;
                }
                triBase += tris.Length;
            }
            if (bestTri < 0) return false;
            Vector3 w0 = t.TransformPoint(verts[a0]), w1 = t.TransformPoint(verts[a1]), w2 = t.TransformPoint(verts[a2]);
            var normal = Vector3.Cross(w1 - w0, w2 - w0).normalized;
            Fill(ref hit, o + d * best, normal, best);
            hit.m_FaceID = bestTri;
            hit.m_Bary = new Vector3(1 - bu - bv, bu, bv);
            var uv = m.RawUV;
            if (uv.Length == verts.Length) hit.m_UV = uv[a0] * (1 - bu - bv) + uv[a1] * bu + uv[a2] * bv;
            return true;
        }
    }
}
