/*
 * Each frame, writes this object's forward direction into a vector property on the materials of
 * all SkinnedMeshRenderers under target. Start collects per-renderer material instances, so only
 * those renderers change. The Apply context-menu entry instead collects sharedMaterials and writes
 * once, which changes the material assets every renderer using them sees.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformBasedLightDirection : MonoBehaviour
{
    public string propertyName = "_LightDirection";
    public GameObject target;

    List<Material> materials;

    void Start()
    {
        // Initialize builds a new list on each call. If target is null, it returns early and keeps
        // any earlier list.
        Initialize(false);
    }

    void Initialize(bool useShared)
    {
        if (target == null)
        {
            return;
        }
        SkinnedMeshRenderer[] renderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();
        materials = new List<Material>();
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            if (useShared)
            {
                if(renderer.sharedMaterials != null
                    && renderer.sharedMaterials.Length > 0)
                {
                    foreach (Material mat in renderer.sharedMaterials)
                    {
                        materials.Add(mat);
                    }
                }
                else if(renderer.sharedMaterial != null)
                {
                    materials.Add(renderer.sharedMaterial);
                }
                
            }
            else
            {
                if(renderer.materials != null
                    && renderer.materials.Length > 0)
                {
                    foreach (Material mat in renderer.materials)
                    {
                        materials.Add(mat);
                    }
                }
                else if (renderer.material != null)
                {
                    materials.Add(renderer.material);
                }
            }

            
        }
    }

    // Update is called once per frame
    void Update()
    {
        ApplyDirection();
    }

    void ApplyDirection()
    {
        // With no target at Start, the list stays null and nothing is written.
        if (materials == null)
        {
            return;
        }
        // With an identity rotation this is (0,0,1), stored as the Vector4 (0,0,1,0).
        Vector3 direction = transform.forward.normalized;
        for (int i = materials.Count - 1; i >= 0; --i)
        {
            materials[i].SetVector(propertyName, direction);
        }
    }

    [ContextMenu("Apply")]
    public void ForceApply()
    {
        Initialize(true);
        ApplyDirection();
    }
}
