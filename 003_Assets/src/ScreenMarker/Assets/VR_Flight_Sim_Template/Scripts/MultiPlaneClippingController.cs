/*
 * Swaps a renderer between its own material and a clipping-material copy, depending on whether any
 * listed plane is active and has a transform. While one is active, every frame copies up to eight
 * plane normals and positions into shader arrays. The public methods edit the list that Update
 * reads on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiPlaneClippingController : MonoBehaviour
{

    [System.Serializable]
    public class ClippingPlane
    {
        public Transform planeTransform;
        public bool isActive = true;
    }

    public List<ClippingPlane> clippingPlanes = new List<ClippingPlane>();

    //Custom Shader
    public Material clippingMaterial;

    private Renderer targetRenderer;
    private Material originalMaterial;
    private Material clippingMaterialInstance;

    //Params transferred to the Shader
    private Vector4[] planeNormals = new Vector4[8]; // Support up to 8 clipping planes (can be expanded according to needs)
    private Vector4[] planePositions = new Vector4[8];

    void Start()
    {
        targetRenderer = GetComponent<Renderer>();
        // Kept so clipping can be turned off by reassigning it. Start must run before Update,
        // because Update uses this and the copy.
        originalMaterial = targetRenderer.material;
        clippingMaterialInstance = new Material(clippingMaterial);
    }

    void Update()
    {
        // Inactive planes and planes whose transform is null or destroyed do not count, so a list
        // holding only those shows the original material.
        bool hasActivePlane = clippingPlanes.Count > 0 && clippingPlanes.Exists(p => p.isActive && p.planeTransform != null);

        if (hasActivePlane)
        {
            // Clip
            UpdateShaderPlaneParameters();
            targetRenderer.material = clippingMaterialInstance;
        }
        else
        {
            // No clippping
            targetRenderer.material = originalMaterial;
        }
    }

    void UpdateShaderPlaneParameters()
    {
        int activeCount = 0;

        foreach (var plane in clippingPlanes)
        {
            // Active planes past the eighth are skipped without notice.
            if (plane.isActive && plane.planeTransform != null && activeCount < 8)
            {
                // A plane's facing is its transform's forward axis, and its position is any point
                // on it, both in world space.
                planeNormals[activeCount] = plane.planeTransform.forward;
                planePositions[activeCount] = plane.planeTransform.position;
                activeCount++;
            }
        }

        //Update the parameters of the Shader
        clippingMaterialInstance.SetInt("_PlaneCount", activeCount);
        clippingMaterialInstance.SetVectorArray("_PlaneNormals", planeNormals);
        clippingMaterialInstance.SetVectorArray("_PlanePositions", planePositions);
    }

    public void AddClippingPlane(Transform planeTransform, bool isActive = true)
    {
        // Duplicate transforms are accepted as separate entries.
        clippingPlanes.Add(new ClippingPlane
        {
            planeTransform = planeTransform,
            isActive = isActive
        });
    }

    public void RemoveClippingPlane(Transform planeTransform)
    {
        // Removes every entry that uses this transform, while SetPlaneActive changes only the
        // first match.
        clippingPlanes.RemoveAll(p => p.planeTransform == planeTransform);
    }

    public void SetPlaneActive(Transform planeTransform, bool isActive)
    {
        var plane = clippingPlanes.Find(p => p.planeTransform == planeTransform);
        if (plane != null)
        {
            plane.isActive = isActive;
        }
    }

    void OnDestroy()
    {
        if (clippingMaterialInstance != null)
        {
            // Only the copied clipping material is destroyed. The original material stays with the
            // renderer.
            DestroyImmediate(clippingMaterialInstance);
        }
    }
}
