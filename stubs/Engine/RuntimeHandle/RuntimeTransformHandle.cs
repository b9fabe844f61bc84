// Stand-in for the Runtime Transform Handles asset (namespace RuntimeHandle): the gizmo component that moves,
// rotates or scales its target with the mouse. Nothing is drawn and no mouse drags it; it keeps its settings,
// follows its target (its position, and its rotation in LOCAL space) and can be driven through Translate,
// Rotate and Scale, which change the target as a drag on the chosen axes would.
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

        void LateUpdate() => Follow();

        void Follow()
        {
            if (target == null || target == transform) return;
            transform.position = target.position;
            transform.rotation = space == HandleSpace.LOCAL ? target.rotation : Quaternion.identity;
        }

        Vector3 Mask(Vector3 v)
        {
            bool x = axes == HandleAxes.X || axes == HandleAxes.XY || axes == HandleAxes.XZ || axes == HandleAxes.XYZ;
            bool y = axes == HandleAxes.Y || axes == HandleAxes.XY || axes == HandleAxes.YZ || axes == HandleAxes.XYZ;
            bool z = axes == HandleAxes.Z || axes == HandleAxes.XZ || axes == HandleAxes.YZ || axes == HandleAxes.XYZ;
            return new Vector3(x ? v.x : 0f, y ? v.y : 0f, z ? v.z : 0f);
        }

        public void Translate(Vector3 delta)
        {
            if (target == null || type != HandleType.POSITION) return;
            var d = Mask(delta);
            target.position += space == HandleSpace.LOCAL ? target.rotation * d : d;
            Follow();
        }

        public void Rotate(Vector3 eulerDelta)
        {
            if (target == null || type != HandleType.ROTATION) return;
            var q = Quaternion.Euler(Mask(eulerDelta));
            target.rotation = space == HandleSpace.LOCAL ? target.rotation * q : q * target.rotation;
            Follow();
        }

        public void Scale(Vector3 factor)
        {
            if (target == null || type != HandleType.SCALE) return;
            var m = Mask(factor - Vector3.one) + Vector3.one;
            target.localScale = Vector3.Scale(target.localScale, m);
        }
    }
}
