// Stand-in for Unity's Rigidbody: plain rigid-body motion. Each Physics step a non-kinematic, awake body adds
// gravity and the forces, torques and impulses given since the last step, applies drag, constraints and the
// angular speed limit, moves its centre of mass and turns about it, and writes the transform. No contacts. The centre
// of mass, unless set, comes from the attached colliders.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        Vector3 force, accel, dv, torque, angAccel, dw;
        Vector3? movePos, customCom, customTensor;
        Quaternion? moveRot;
        float _mass = 1f;
        bool sleeping;

        public float mass { get => _mass; set => _mass = Math.Max(1e-7f, value); }
        Vector3 _v, _w;
        public Vector3 velocity { get => _v; set { _v = value; sleeping = false; } }
        public Vector3 linearVelocity { get => velocity; set => velocity = value; }
        public Vector3 angularVelocity { get => _w; set { _w = value; sleeping = false; } }
        public float drag { get; set; }
        public float linearDamping { get => drag; set => drag = value; }
        public float angularDrag { get; set; } = 0.05f;
        public float angularDamping { get => angularDrag; set => angularDrag = value; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float sleepThreshold { get; set; } = 0.005f;
        public int solverIterations { get; set; } = 6;
        public int solverVelocityIterations { get; set; } = 1;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        // Unless set: from the attached colliders (enabled, not triggers), their centres weighted by their volumes.
        public Vector3 centerOfMass { get => customCom ?? Quaternion.Inverse(rotation) * (CollidersCentre() - position); set => customCom = value; }
        Vector3 CollidersCentre()
        {
            Vector3 sum = Vector3.zero;
            float volume = 0f;
            foreach (var c in GetComponentsInChildren<Collider>())
                if (c.enabled && !c.isTrigger && c.attachedRigidbody == this) { sum += c.bounds.center * c.Volume; volume += c.Volume; }
            return volume > 0f ? sum / volume : position;
        }
        public void ResetCenterOfMass() => customCom = null;
        public Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        // Without a set tensor: a box collider's box, otherwise a sphere of radius 0.5, at the body's scale.
        public Vector3 inertiaTensor
        {
            get
            {
                if (customTensor.HasValue) return customTensor.Value;
                var box = GetComponent<BoxCollider>();
                if (box != null)
                {
                    var s = Vector3.Scale(box.size, transform.lossyScale);
                    return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
                }
                var ls = transform.lossyScale;
                float r = 0.5f * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
                return Vector3.one * (0.4f * mass * r * r);
            }
            set => customTensor = value;
        }
        public void ResetInertiaTensor() => customTensor = null;

        public void Sleep() { _v = _w = Vector3.zero; sleeping = true; force = accel = dv = torque = angAccel = dw = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: accel += f; break;
                case ForceMode.Impulse: dv += f / mass; break;
                default: dv += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);

        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: angAccel += t; break;
                case ForceMode.Impulse: dw += InverseInertia(t); break;
                default: dw += t; break;
            }
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);

        public void AddForceAtPosition(Vector3 f, Vector3 position) => AddForceAtPosition(f, position, ForceMode.Force);
        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, f), mode);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var d = worldCenterOfMass - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            var dir = (d + Vector3.up * upwardsModifier).normalized;
            AddForce(dir * (explosionForce * k), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) => GetPointVelocity(transform.TransformPoint(relativePoint));

        public void MovePosition(Vector3 p) => movePos = p;
        public void MoveRotation(Quaternion r) => moveRot = r;

        // World angular acceleration from a world torque, through the principal inertia in the body's frame.
        Vector3 InverseInertia(Vector3 t)
        {
            var q = transform.rotation * inertiaTensorRotation;
            var l = Quaternion.Inverse(q) * t;
            var I = inertiaTensor;
            return q * new Vector3(I.x > 0 ? l.x / I.x : 0, I.y > 0 ? l.y / I.y : 0, I.z > 0 ? l.z / I.z : 0);
        }

        internal void Step(float dt, Vector3 gravity)
        {
            var t = transform;
            if (isKinematic || sleeping)
            {
                if (movePos.HasValue) t.position = movePos.Value;
                if (moveRot.HasValue) t.rotation = moveRot.Value;
                movePos = null; moveRot = null;
                force = accel = dv = torque = angAccel = dw = Vector3.zero;
                return;
            }
            if (movePos.HasValue) { t.position = movePos.Value; movePos = null; }
            if (moveRot.HasValue) { t.rotation = moveRot.Value; moveRot = null; }

            var v = velocity + (force / mass + accel + (useGravity ? gravity : Vector3.zero)) * dt + dv;
            var w = angularVelocity + (InverseInertia(torque) + angAccel) * dt + dw;
            force = accel = dv = torque = angAccel = dw = Vector3.zero;
            v *= 1f / (1f + drag * dt);
            w *= 1f / (1f + angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            velocity = v; angularVelocity = w;

            var com = centerOfMass;
            var rot = t.rotation;
            var worldCom = t.position + rot * com + v * dt;
            float angle = w.magnitude * dt;
            if (angle > 0) rot = (Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w / w.magnitude) * rot).normalized;
            t.rotation = rot;
            t.position = worldCom - rot * com;
        }
    }
}
