/*
 * Computes the volume a closed mesh encloses by summing signed tetrahedra formed with the origin.
 * Pressing Space prints the attached collider's unscaled mesh volume.
 */
using UnityEngine;

public class VolumeTest : MonoBehaviour
{
    [SerializeField]
    private MeshCollider targetCollider;
    void Start()
    {
        // Replaces any serialized reference with this object's own MeshCollider.
        targetCollider = transform.GetComponent<MeshCollider>();
    }
    public void FixedUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            print(transform.name + "---" + CalculateMeshVolume(targetCollider.sharedMesh).ToString());
        }
    }

    public static float CalculateMeshVolume(Mesh mesh)
    {
        if (mesh == null)
            return 0f;

        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;

        float volume = 0f;

        // Each index triple is one triangle. p1·(p2×p3) is six times the signed volume of its
        // tetrahedron with the origin, e.g. (1,0,0),(0,1,0),(0,0,1) gives 1, so the volume is 1/6.
        // Signs cancel correctly only for a closed, consistently wound mesh.
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector3 p1 = vertices[triangles[i]];
            Vector3 p2 = vertices[triangles[i + 1]];
            Vector3 p3 = vertices[triangles[i + 2]];

            // 计算有符号四面体体积（相对于原点）
            volume += Vector3.Dot(p1, Vector3.Cross(p2, p3));
        }

        // 取绝对值再除以 6（因为使用的是有符号体积）
        return Mathf.Abs(volume) / 6f;
    }
    /// <summary>
    /// Multiplies the local volume by all three lossyScale components, e.g. local 2 with scale
    /// (2,1,3) gives 12.
    /// </summary>
    public static float CalculateMeshColliderVolume(MeshCollider collider)
    {
        if (collider == null || collider.sharedMesh == null)
            return 0f;

        // 计算局部体积
        float localVolume = CalculateMeshVolume(collider.sharedMesh);

        // 获取碰撞器所在游戏对象的世界缩放
        Vector3 scale = collider.transform.lossyScale;

        // 考虑缩放对体积的影响（体积按缩放的立方倍变化）
        return localVolume * scale.x * scale.y * scale.z;
    }
}
