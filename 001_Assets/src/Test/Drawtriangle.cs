/*
 * Builds a one-triangle mesh from the first three points in Vertexs, each raised by 0.01 on y, and
 * assigns it to this object's MeshFilter when ShowPlanepoleTriangle is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class Drawtriangle : MonoBehaviour
{
    /// <summary>
    /// Must hold at least three points, and any points after the third are ignored.
    /// </summary>
    public List<Vector3> Vertexs;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowPlanepoleTriangle()
    {
        Mesh mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;

        mesh.name = "Mesh01";
        // Vertices are set before triangles so that indices 0, 1 and 2 refer to existing vertices.
        mesh.vertices = GetVertexs();
        mesh.triangles = GetTriangles();
    }

    private Vector3[] GetVertexs()
    {
        float yOffset = 0.01f;

        Vector3[] vertexs = new Vector3[] {
            new Vector3(Vertexs[0].x,Vertexs[0].y + yOffset,Vertexs[0].z),
            new Vector3(Vertexs[1].x,Vertexs[1].y + yOffset,Vertexs[1].z),
            new Vector3(Vertexs[2].x,Vertexs[2].y + yOffset,Vertexs[2].z),
        };
        return vertexs;
    }

    private int[] GetTriangles()
    {
        int[] triangles = new int[] { 0, 1, 2 };
        return triangles;
    }

}
