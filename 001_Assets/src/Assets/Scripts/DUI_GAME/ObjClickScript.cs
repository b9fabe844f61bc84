/*
 * Converts a raycast hit on a MeshCollider into integer texture coordinates; a missing or non-mesh
 * collider, or a pointer over UI, yields Vector2Int.zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjClickScript : MonoBehaviour
{
    public Vector2Int ClickObject(RaycastHit hitInfo)
    {
        if (hitInfo.collider != null  )
        {

            if (hitInfo.collider is MeshCollider)
            {

                Debug.Log(hitInfo.collider.transform.name);
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    Debug.Log(hitInfo.textureCoord.x + " " + hitInfo.textureCoord.y);

                    // UV values in 0..1 are scaled by 2048 and truncated, e.g. (0.5, 0.25) gives
                    // (1024, 512).
                    int pointX = (int)(hitInfo.textureCoord.x * 2048);
                    int pointY = (int)(hitInfo.textureCoord.y * 2048);

                    return new Vector2Int(pointX, pointY);
                }

            }

            Debug.LogWarning("If you want to paint using a RaycastHit, need set MeshCollider for object.");

        }

        return Vector2Int.zero;

    }
}
