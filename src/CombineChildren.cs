using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Combine children meshes to speed up rendering.  
/// The script combines all child meshes into one mesh and assigns it to the game object the script is attached to.
/// It requires meshes to be uncompressed and readable at run time and some combinable vertex attributes.
/// Supported vertex attributes: vertex, normal, uv1, uv2, color, tangent.
/// 
/// The script is useful when you have a lot of small meshes that use the same material. In this case rendering can be
/// slow due to a lot of state switches done by the graphics card to set up the material and relatively small number of
/// polygons rendered.
/// </summary>
[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
    /// <summary>
    /// Generates triangle strips instead of triangles format. 
    /// 
    /// Triangle strips may speed up rendering. Use this option if you observe rendering bottleneck.
    /// </summary>
    public bool generateTriangleStrips = true;

    /// <summary>
    /// Merges all enabled child meshes by shared material, removing their renderers and adding one
    /// child object per material and vertex chunk.
    /// </summary>
    void Start()
    {
        Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
        Matrix4x4 myTransform = transform.worldToLocalMatrix;
        Hashtable materialToMesh = new Hashtable();

        for (int i = 0; i < filters.Length; i++)
        {
            MeshFilter filter = (MeshFilter)filters[i];
            Renderer curRenderer = filters[i].renderer;
            // Objects with Water or MirrorReflection keep their own renderers and are never
            // merged.
            if (curRenderer != null && (curRenderer.transform.gameObject.GetComponent<Water>() != null || curRenderer.transform.gameObject.GetComponent<MirrorReflection>() != null)) continue;
            MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance();
            instance.mesh = filter.sharedMesh;
            if (curRenderer != null && curRenderer.enabled && instance.mesh != null)
            {
                instance.transform = myTransform * filter.transform.localToWorldMatrix;

                Material[] materials = curRenderer.sharedMaterials;
                for (int m = 0; m < materials.Length; m++)
                {
                    // A renderer with more materials than submeshes maps the extra materials to
                    // the last submesh.
                    instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);

                    ArrayList objects = (ArrayList)materialToMesh[materials[m]];
                    if (objects != null)
                    {
           
                        objects.Add(instance);
                    }
                    else
                    {
                        objects = new ArrayList();
                        objects.Add(instance);
                        materialToMesh.Add(materials[m], objects);
                    }
    
                }

                // The source renderer is removed only after all its materials are queued, so the
                // original meshes stop drawing and are not drawn twice.
                DestroyImmediate(curRenderer, true);
             
            }
        }

        foreach (System.Collections.DictionaryEntry de in materialToMesh)
        {
            ArrayList elements = (ArrayList)de.Value;
            MeshCombineUtility.MeshInstance[] instancesArray = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
            ArrayList combinedMeshesList = new ArrayList();
            breakTo65k(instancesArray, ref combinedMeshesList);
            combinedMeshesList.TrimToSize();
            int num = 0;
            foreach (MeshCombineUtility.MeshInstance[] cmii in combinedMeshesList)
            {
                Material m = (Material)de.Key;
                GameObject go = new GameObject(m.name);
                go.transform.parent = transform;
                go.transform.localScale = (Vector3.one);
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;

                go.AddComponent(typeof(MeshRenderer));
                go.renderer.material = m;
                MeshFilter filter = (MeshFilter)go.AddComponent(typeof(MeshFilter));
                filter.mesh = MeshCombineUtility.Combine(cmii, generateTriangleStrips);
            }
        }
        materialToMesh.Clear();
        materialToMesh = null;
    }

    /// <summary>
    /// Splits instances into groups whose vertex total stays at or below 65000, under Unity's
    /// 16-bit index limit; a single larger mesh still forms its own group.
    /// </summary>
    private void breakTo65k(MeshCombineUtility.MeshInstance[] mi, ref ArrayList iList)
    {
        int cnt = 0;
        int cnt2 = 1;
        ArrayList cmList = new ArrayList();
        for (int i = 0; i < mi.Length; i++)
        {          

            cnt += mi[i].mesh.vertexCount;

                // With meshes of 40000 and 30000 vertices the total reaches 70000, so the first
                // goes into one group and counting restarts at 30000. A first mesh above the
                // limit starts no empty group.
                if (cnt > 65000 && cmList.Count > 0)
                {
                    
                    iList.Add(cmList.ToArray(typeof(MeshCombineUtility.MeshInstance)));
                    cmList.Clear();
                    cnt = mi[i].mesh.vertexCount;
                    cnt2++;
                }
                cmList.Add(mi[i]);
            
        }
        iList.Add(cmList.ToArray(typeof(MeshCombineUtility.MeshInstance)));
        
    }
}
