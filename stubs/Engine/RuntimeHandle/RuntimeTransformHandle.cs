// Stand-in for the Runtime Transform Handles asset (namespace RuntimeHandle): the gizmo component that moves,
// rotates or scales its target with the mouse. Nothing is drawn. It follows its target (its position, and its
// rotation in LOCAL space) and holds one handle per axis: a small box X, Y or Z (a collider on layer Ignore Raycast,
// so only the gizmo's own ray meets it) a metre out along that axis, or for ROTATION on that axis's ring (a metre out
// along the next axis). The pointer on a handle sets isHandleOvered; the left button pressed there and held while the
// mouse moves (the axes Mouse X / Mouse Y, in pixels) drags it: the handle follows the mouse along the axis (or the
// ring's tangent) by a distance that moves the target that far, turns it by that arc (a metre is a radian) or scales
// that axis by that fraction, with the snapping set.
using System;
using UnityEngine;

namespace RuntimeHandle
{
    public enum HandleType { POSITION, ROTATION, SCALE }
    public enum HandleAxes { X, Y, Z, XY, XZ, YZ, XYZ }
    public enum HandleSpace { LOCAL, WORLD }
    public enum HandleSnappingType { RELATIVE, ABSOLUTE }

    public class RuntimeTransformHandle : MonoBehaviour
    {
        public HandleAxes axes = HandleAxes.XYZ;
        public HandleSpace space = HandleSpace.LOCAL;
        public HandleType type = HandleType.POSITION;
        public HandleSnappingType snappingType = HandleSnappingType.RELATIVE;
        public Vector3 positionSnap = Vector3.zero;
        public float rotationSnap;
        public Vector3 scaleSnap = Vector3.zero;
        public bool autoScale;
        public float autoScaleFactor = 1f;
        public Camera handleCamera;
        public Transform target;
        // Set while the pointer is over one of the handle's arrows (the project's addition to the asset).
        public bool isHandleOvered;

        readonly Transform[] handles = new Transform[3];
        int over = -1;
        float moved;
        Vector3 startPos, startScale;
        Quaternion startRot;

        void Awake()
        {
            for (int i = 0; i < 3; i++)
            {
                var h = new GameObject("XYZ"[i].ToString()) { layer = 2 };
                h.transform.SetParent(transform, false);
                h.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
                handles[i] = h.transform;
            }
        }

        void Start()
        {
            if (handleCamera == null) handleCamera = Camera.main;
        }

        void OnDisable() { over = -1; isHandleOvered = false; }

        void Update()
        {
            var mask = Mask(Vector3.one);
            for (int i = 0; i < 3; i++)
            {
                handles[i].gameObject.SetActive(mask[i] != 0f);
                handles[i].localPosition = Axis(type == HandleType.ROTATION ? i + 1 : i);
            }
            if (target == null || handleCamera == null) return;
            Follow();
            var delta = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0f);   // this frame's move
            if (Input.GetMouseButtonDown(0) || !Input.GetMouseButton(0))
            {
                over = Over(Input.mousePosition - delta);   // the handle under the pointer where the button went down
                moved = 0f; startPos = target.position; startRot = target.rotation; startScale = target.localScale;
            }
            if (over >= 0 && Input.GetMouseButton(0)) Drag(delta);
            isHandleOvered = over >= 0;
        }

        void LateUpdate() => Follow();

        void Follow()
        {
            if (target == null || target == transform) return;
            transform.position = target.position;
            transform.rotation = space == HandleSpace.LOCAL ? target.rotation : Quaternion.identity;
        }

        static Vector3 Axis(int i) => i % 3 == 0 ? Vector3.right : i % 3 == 1 ? Vector3.up : Vector3.forward;

        int Over(Vector3 pointer)
        {
            foreach (var hit in Physics.RaycastAll(handleCamera.ScreenPointToRay(pointer), float.PositiveInfinity, 1 << 2))
            {
                int i = Array.IndexOf(handles, hit.collider.transform);
                if (i >= 0) return i;
            }
            return -1;
        }

        // The grabbed handle follows the mouse's move along its direction on screen (the axis, or the ring's tangent).
        void Drag(Vector3 delta)
        {
            int i = over;
            var dir = transform.rotation * Axis(type == HandleType.ROTATION ? i + 2 : i);
            var p = handles[i].position;
            var s = handleCamera.WorldToScreenPoint(p + dir) - handleCamera.WorldToScreenPoint(p);
            s.z = 0f;
            if (s.sqrMagnitude < 1e-6f) return;
            moved += Vector3.Dot(delta, s) / s.sqrMagnitude;
            var axis = transform.rotation * Axis(i);
            if (type == HandleType.POSITION)
                target.position = startPos + axis * Snap(moved, positionSnap[i], Vector3.Dot(startPos, axis));
            else if (type == HandleType.ROTATION)
                target.rotation = Quaternion.AngleAxis(Snap(moved * Mathf.Rad2Deg, rotationSnap, 0f), axis) * startRot;
            else
            {
                var scale = startScale;
                scale[i] += Snap(startScale[i] * moved, scaleSnap[i], startScale[i]);
                target.localScale = scale;
            }
            Follow();
        }

        float Snap(float v, float snap, float from) => snap <= 0f ? v
            : snappingType == HandleSnappingType.ABSOLUTE ? Mathf.Round((from + v) / snap) * snap - from : Mathf.Round(v / snap) * snap;

        Vector3 Mask(Vector3 v)
        {
            bool x = axes == HandleAxes.X || axes == HandleAxes.XY || axes == HandleAxes.XZ || axes == HandleAxes.XYZ;
            bool y = axes == HandleAxes.Y || axes == HandleAxes.XY || axes == HandleAxes.YZ || axes == HandleAxes.XYZ;
            bool z = axes == HandleAxes.Z || axes == HandleAxes.XZ || axes == HandleAxes.YZ || axes == HandleAxes.XYZ;
            return new Vector3(x ? v.x : 0f, y ? v.y : 0f, z ? v.z : 0f);
        }
    }
}
