/*
 * Converts a raycast hit on a mesh collider into pixel coordinates on a texture 2048 pixels
 * square.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.PlayerLoop;
using UnityEngine.TextCore.LowLevel;
using RectTransform = UnityEngine.RectTransform;


public class ObjClickScript : MonoBehaviour
{
    //射线坐标转图片像素坐标
    public Vector2Int ClickObject(RaycastHit hitInfo)
    {
        if (hitInfo.collider != null)
        {
            if (hitInfo.collider is MeshCollider)
            {
                // Unity fills textureCoord only for mesh colliders; a UV of (0.25, 0.5) maps to
                // pixel (512, 1024).
                int xPos = (int)(hitInfo.textureCoord.x * 2048);
                int zPos = (int)(hitInfo.textureCoord.y * 2048);
                return new Vector2Int(xPos, zPos);
            }
            else
            {
                Debug.LogWarning($"If you want to paint using a RaycastHit, need set MeshCollider for object.");
            }

        }

        // A hit with no collider, or with a non-mesh collider, yields (0, 0).
        return new Vector2Int();
    }
}
