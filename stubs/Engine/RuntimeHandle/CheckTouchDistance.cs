// Stand-in for CheckTouchDistance (namespace RuntimeHandle), the component on a part's "CubeJ" child that holds
// the part's support pole and wheel. AujustPole shows them and stretches the pole straight down from CubeJ to the
// ground (groundHeight) with the wheel at its foot, and adds the wheel's ground point to the landing gear's triangle
// (vertexs: the TriPlane's Drawtriangle.Vertexs, in the editor); ClosePole hides them.
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeHandle
{
    public class CheckTouchDistance : MonoBehaviour
    {
        public Transform pole;
        public Transform wheel;
        public float groundHeight;
        public float distance;
        public List<Vector3> vertexs;

        public void AujustPole()
        {
            distance = Mathf.Max(0f, transform.position.y - groundHeight);
            if (pole != null)
            {
                pole.gameObject.SetActive(true);
                pole.position = new Vector3(transform.position.x, groundHeight + distance / 2f, transform.position.z);
                var mf = pole.GetComponent<MeshFilter>();
                float meshHeight = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds.size.y : 0f;
                var parentScale = pole.parent != null ? pole.parent.lossyScale.y : 1f;
                if (meshHeight > 0f && parentScale != 0f && distance > 0f)
                {
                    var s = pole.localScale;
                    pole.localScale = new Vector3(s.x, distance / meshHeight / parentScale, s.z);
                }
            }
            if (wheel != null)
            {
                wheel.gameObject.SetActive(true);
                wheel.position = new Vector3(transform.position.x, groundHeight, transform.position.z);
            }
            vertexs?.Add(new Vector3(transform.position.x, groundHeight, transform.position.z));
        }

        public void ClosePole()
        {
            if (pole != null) pole.gameObject.SetActive(false);
            if (wheel != null) wheel.gameObject.SetActive(false);
        }
    }
}
