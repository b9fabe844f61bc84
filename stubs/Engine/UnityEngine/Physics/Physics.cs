// Stand-in for Unity's Physics, RaycastHit and QueryTriggerInteraction: gravity and settings, the step that
// moves rigid bodies (called by EngineLoop once a frame), ray queries against the colliders' shapes (see
// Collider), and the player's hand for contacts: ReportContact delivers a contact as Unity would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal int m_FaceID;
        internal Vector3 m_Bary;
        internal Vector2 m_UV;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
        public Vector2 textureCoord => m_UV;
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static int defaultSolverIterations { get; set; } = 6;
        public static int defaultSolverVelocityIterations { get; set; } = 1;

        // ------------------------------------------------------------ the step
        internal static void Step(float dt)
        {
            if (Time.timeScale <= 0f) return;
            foreach (Rigidbody rb in Object.FindAll(typeof(Rigidbody), false).ToList())
                if (!rb.destroyed) rb.Step(dt * Time.timeScale, gravity);
        }

        // ------------------------------------------------------------ queries
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q != QueryTriggerInteraction.Ignore;
            foreach (Collider c in Object.FindAll(typeof(Collider), false))
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return c;
        }
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0) return hits;
            var d = direction.normalized;
            foreach (var c in Candidates(layerMask, q))
            {
                var h = default(RaycastHit);
                if (c.RayTest(origin, d, maxDistance, ref h)) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        // ------------------------------------------------------------ contacts reported by the player
        // The contact between A and B starts: if either collider is a trigger, OnTriggerEnter(other collider) on both
        // sides, otherwise OnCollisionEnter(Collision describing the other side) on both sides. A side's scripts are
        // those on its collider's object and, when different, on its rigid body's object; disabled scripts get the
        // message too, as in Unity.
        public static void ReportContact(GameObject a, GameObject b) => Deliver(a, b, "Enter");

        static Collider ColliderOf(GameObject go) =>
            go.GetComponents<Collider>().FirstOrDefault(c => c.enabled) ?? go.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled);

        static void Deliver(GameObject a, GameObject b, string phase)
        {
            if (a == null || b == null) return;
            Collider ca = ColliderOf(a), cb = ColliderOf(b);
            if (ca == null || cb == null) { Debug.LogWarning($"No contact: {(ca == null ? a.name : b.name)} has no enabled collider"); return; }
            if (ca.isTrigger || cb.isTrigger)
            {
                Send(ca, "OnTrigger" + phase, cb);
                Send(cb, "OnTrigger" + phase, ca);
            }
            else
            {
                Send(ca, "OnCollision" + phase, MakeCollision(ca, cb));
                Send(cb, "OnCollision" + phase, MakeCollision(cb, ca));
            }
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            rs?.WakeUp(); ro?.WakeUp();
            var selfCenter = self.bounds.center;
            var point = other.ClosestPoint(selfCenter);
            var n = selfCenter - point;
            var contact = new ContactPoint(point, n.sqrMagnitude > 0 ? n.normalized : Vector3.up, self, other, 0f);
            var rel = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
            return new Collision(other, ro, rel, new[] { contact });
        }

        static void Send(Collider c, string message, object value)
        {
            var targets = new List<GameObject> { c.gameObject };
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var m in go.GetComponents<MonoBehaviour>()) if (!m.destroyed) EngineLoop.CallMessage(m, message, value);
            }
        }
    }
}
