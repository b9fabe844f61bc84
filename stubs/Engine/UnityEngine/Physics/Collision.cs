// Stand-in for Unity's Collision and ContactPoint: what a script's OnCollisionEnter/Exit receives about the
// other side of a contact (see Physics.ReportContact).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider; this.separation = separation;
        }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
        public float separation { get; }
        public Vector3 impulse => Vector3.zero;
    }

    public class Collision
    {
        readonly ContactPoint[] m_Contacts;
        public Collision() { m_Contacts = new ContactPoint[0]; }
        internal Collision(Collider other, Rigidbody otherBody, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = other; rigidbody = otherBody; this.relativeVelocity = relativeVelocity; m_Contacts = contacts;
        }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Component body => rigidbody;
        public Vector3 relativeVelocity { get; }
        public Vector3 impulse => Vector3.zero;
        // The other side's rigid body object when it has one, else its collider's object, as in Unity.
        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];
        public int GetContacts(ContactPoint[] contacts)
        {
            int n = System.Math.Min(contacts.Length, m_Contacts.Length);
            System.Array.Copy(m_Contacts, contacts, n);
            return n;
        }
        public int GetContacts(List<ContactPoint> contacts) { contacts.Clear(); contacts.AddRange(m_Contacts); return m_Contacts.Length; }
    }
}
