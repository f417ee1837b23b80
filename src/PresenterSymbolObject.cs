/*
 * Builds combined meshes for one symbol placed many times: each data row holds a 4x4 placement
 * matrix, and the symbol's renderers are merged per material, copied once per placement and split
 * into child objects under a vertex limit. The constructor chooses whether level of detail may be
 * used, and updateMeshes destroys everything and rebuilds it. At the highest detail level, meshes
 * are kept as normal and mirrored pairs in meshMatDic instead of child renderers. OnRenderObject
 * then draws those pairs at every placement that passes a distance and angle check against the
 * walker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PresenterSymbolObject : APresenterObject {
    public bool showSymbol = false;
    public float rayCheckY = 0;
    public Matrix4x4[] transforms;
    protected int[] isMirrored;
    protected Vector3[] isScaled;
    protected bool[] highScaled;
    protected GameObject combinedGO;
    public bool generateTriangleStrips;
    protected int symbolIdColor;
    internal PRES_Material material;
    internal bool independentMaterialsForAllMeshes = true;
    /// <summary>
    /// Grows during a build: 1 draws children on the lod_0 and lod_1 layers, 2 hands the non-lod
    /// meshes to OnRenderObject.
    /// </summary>
    private int useLOD = -1;//if -1 -> LOD off, 0 -> LODs on, not in use 
    /// <summary>
    /// Row count that must be exceeded before level of detail is considered.
    /// </summary>
    private int LodBorder = 51;
    private int maxVertexCount = 8000; // max 65535
    /// <summary>
    /// Scale of the last row handled; used for the preview and for the receiveShadows threshold.
    /// </summary>
    private Vector3 vs = Vector3.one;
    /// <summary>
    /// Each key holds two meshes indexed by the mirror flag: slot 0 for normal placements, slot 1
    /// for mirrored ones.
    /// </summary>
    private Dictionary<Mesh[], Material> meshMatDic = new Dictionary<Mesh[], Material>();
    private Camera cam = Zentrale.mainCam;
    private FPSWalker fpController = Zentrale.getInstance().getFPSBehaviour();

    public PresenterSymbolObject() { }

    /// <summary>
    /// Only names with the prefixes S_, T_, TE_TR or C_ and more than LodBorder rows turn level of
    /// detail on (useLOD 0).
    /// </summary>
    public PresenterSymbolObject(GameObject go, float[][] data) {

        if (go.name.StartsWith("S_") || go.name.StartsWith("T_") || go.name.StartsWith("TE_TR") || go.name.StartsWith("C_")) {  
            if (data.Length > LodBorder) {
                presenterSymbol = new PresenterSymbol(this, go, true);
                useLOD = 0;
            } else {
                presenterSymbol = new PresenterSymbol(this, go, false);
            }
        } else {
            presenterSymbol = new PresenterSymbol(this, go, false);
        }

        this.floatArray = data;
        name = "PO_" + go.name;

        // The colour id is the text after the first '&', so "S_chair&12" gives 12; a name without
        // '&' makes this throw.
        symbolIdColor = int.Parse(go.name.Split('&')[1]);

        createCombinedMeshes(presenterSymbol, data, false);
    }


    public override void updateMeshes(float[][] data) {

        base.updateMeshes(data);

        // The combined child meshes, and the meshes drawn from the mesh-to-material map, are
        // destroyed and the map cleared before new data is built. Null data means the object is
        // hidden, so OnRenderObject has nothing to draw.
        foreach(MeshFilter mf in GetComponentsInChildren(typeof(MeshFilter))) {
            DestroyImmediate(mf.sharedMesh, true);
            DestroyImmediate(mf.gameObject, true);
        }
        foreach(Mesh[] ma in meshMatDic.Keys) {
            foreach(Mesh mm in ma) if(mm) DestroyImmediate(mm, true);
        }
        meshMatDic.Clear();
        if(data == null) {
            presenterSymbol.setActive(false);
        } else {
            createCombinedMeshes(presenterSymbol, data, true);
        }           
    }
    public virtual void createCombinedMeshes(PresenterSymbol ps, float[][] data, bool isUpdate) {
        
        // Each placement row needs 16 floats for a 4x4 matrix; no rows or a short first row skip
        // the whole build, short later rows are skipped one by one.
        if(data.Length == 0 || data[0].Length < 16) {
            return;
        }

        // The symbol is shown while building, and its final visibility is set at the end from
        // showSymbol.
        presenterSymbol.setActive(true);
        transforms = new Matrix4x4[data.Length];
        isMirrored = new int[data.Length];
        isScaled = new Vector3[data.Length];
        highScaled = new bool[data.Length];
        for(int i = 0; i < data.Length; i++) {
            if (data [i].Length < 16) {
                continue;
            }
            transforms[i] = getTransformMatrix(data[i]);
            vs = getScaleFromData(i);                        
            if(ps.name.StartsWith("Z_")) {
                Vector3 pos = getPositionFromMatrix(transforms[i]);
                if(pos.y > 0.7f) {                  
                    highScaled[i] = true;
                }

            }
            // A placement is mirrored when an odd number of scale axes are negative: (-1,1,1)
            // gives 1, but (-1,-1,1) gives 0.
            isMirrored[i] = ((vs.x < 0 ? 1 : 0) ^
                             (vs.y < 0 ? 1 : 0) ^
                             (vs.z < 0 ? 1 : 0)) == 0 ? 0 : 1;
            isScaled[i] = vs;

            // SP_ symbols are combined without their row scale.
            if(ps.name.StartsWith("SP_")) {
                isScaled[i] = Vector3.one;
            }

            //Dachtest:

            Vector3 symCenter = transforms[i].MultiplyPoint3x4(ps.boundsUnscaled.center);

            // Tent roofs test from the placement origin with a longer ray.
            float rayLen = 2;
            if(ps.isZeltdach()) {
                symCenter = transforms[i].MultiplyPoint3x4(Vector3.zero);
                rayLen = 4;
            }

            // Only x and z come from the symbol centre; the ray starts 0.4 above the placement's
            // own height.
            symCenter.y = getPositionFromMatrix(transforms[i]).y;

            Ray ray = new Ray(symCenter + new Vector3(0, 0.4f, 0), Vector3.down);

            RaycastHit hit;
            // Each hit moves the ray just below the hit point and lifts this placement by the hit
            // symbol's rayCheckY, so placements stacked on several symbols add up all their
            // heights.
            while (Physics.Raycast(ray, out hit, rayLen, 4096)) {

                ray.origin = hit.point + new Vector3(0, -0.001f, 0);

                float rayCheck = (hit.transform.parent.gameObject.GetComponent<PresenterSymbolObject>().rayCheckY);

                // m13 is the y translation of the matrix.
                transforms[i].m13 += rayCheck;

            }



        }
        // The table gives either a Color or a PRES_Material, and the two are applied differently
        // below.
        System.Object obj = ColorTable.getColorObj(symbolIdColor);
        if (symbolIdColor == 248) obj = null; //material refresh with same type as symbol

        // First pass: maps each material to its renderer meshes at identity transform, to be
        // merged into one template per material.
        Hashtable materialToMesh = new Hashtable();

        Component[] meshFilters = ps.GetComponentsInChildren(typeof(MeshFilter));
        Hashtable propHiearachieMaterialToMesh = new Hashtable();

        for(int i = 0; i < meshFilters.Length; i++) {

            MeshFilter meshFilter = (MeshFilter)meshFilters[i];

            Renderer curRenderer = meshFilter.GetComponent<Renderer>();
            PresSymbolCombineUtility.MeshInstance meshInstance = new PresSymbolCombineUtility.MeshInstance();
            meshInstance.mesh = meshFilter.mesh;

            if(curRenderer != null && curRenderer.enabled && meshFilter.mesh != null) {

                meshFilter.mesh.name = curRenderer.name;

                // A first build takes the renderer's material; an update asks the symbol for its
                // material.
                if(!isUpdate) {
                    material = (PRES_Material)curRenderer.sharedMaterial;                    
                } else {
                    material = ps.getMaterial(curRenderer);
                }


                if(material != null) {

                    bool zeltTest = ps.rendererIsZeltboden(curRenderer);

                    if(!isUpdate) {
                        material = ColorTable.getSceneMaterial(material, symbolIdColor.ToString());
                        if(obj != null) {
                            // Only matching parts are recoloured: non-metal meshes with "007." in
                            // their name, tent cloth, or von_block meshes and materials.
                            if((!material.name.ToLower().Contains("metall") && meshFilter.mesh.name.Contains("007.")) ||
                                material.name.ToLower().Contains("zeltplane") || meshFilter.mesh.name.ToLower().Contains("von_block") || material.name.ToLower().Contains("von_block")
                                ) {
                                    if(obj.GetType() == typeof(Color)) {
                                        material.setColorFromTable((Color)obj);
                                    } else {
                                        material.resetTo((PRES_Material)obj);
                                        if(zeltTest) {
                                        // This suffix later puts the collider on the raycheckForZ
                                        // layer.
                                        material.name += "zeltboden";
                                        }
                                    }
                                }
                        }
                        curRenderer.sharedMaterial = material;
                    }

                    if(meshFilter.mesh.name.Contains("_constZ") || zeltTest) {
                        for(int j = 0; j < transforms.Length; j++) {                            
                            // rayCheckY is the largest mesh depth times the z scale over all rows,
                            // so a depth of 0.1 at z scale 2 gives 0.2. Other symbols read it to
                            // stack on this one.
                            rayCheckY = System.Math.Max(rayCheckY, meshFilter.mesh.bounds.size.z * getScaleFromData(j).z);                            
                        }
                    }

                    // The identity transform keeps each template in the symbol's own space, and
                    // the placements are applied later.
                    setMaterialToMesh(meshInstance, ref materialToMesh, material, Matrix4x4.identity, 0, Vector3.one, false);
                }

            }
        }

        if(!isUpdate) {
            // Runs only on the first build, with the last row's scale.
            ps.prepareForPreview(vs);
        }
        
        int vertexCount = 0;
        foreach(DictionaryEntry kvp in materialToMesh) {

            ArrayList a = (ArrayList)kvp.Value;
            PresSymbolCombineUtility.MeshInstance[] ams = ((PresSymbolCombineUtility.MeshInstance[])a.ToArray(typeof(PresSymbolCombineUtility.MeshInstance)));
            // Merges every renderer of one material into a single template; the first instance
            // carries it forward.
            Mesh mesh = PresSymbolCombineUtility.Combine(ams, generateTriangleStrips);
            

            ArrayList curList = new ArrayList();
            PresSymbolCombineUtility.MeshInstance curMi = ams[0];
            mesh.name = curMi.mesh.name;
            // Sum of template vertices across materials, used for the level-of-detail decision.
            vertexCount += mesh.vertexCount;

            curMi.mesh = mesh;
            curList.Add(curMi);
        
             propHiearachieMaterialToMesh.Add(kvp.Key, curList);
        }

        int perf = (int)Zentrale.Option_settings.getCurrent("perf");

        // With 60 rows of 1000 template vertices, 60 × 1000 = 60000 > 50000, so level 1 is chosen.
        if(useLOD > -1 && transforms.Length > LodBorder && vertexCount * transforms.Length > 50000) {
            useLOD = 1;
            Zentrale.lodInUse = true;
        }

        foreach(DictionaryEntry kvp in propHiearachieMaterialToMesh) {

            PresSymbolCombineUtility.MeshInstance mi = (PresSymbolCombineUtility.MeshInstance)((ArrayList)kvp.Value)[0];
            Material m = (Material)kvp.Key;
            
            int numV = mi.mesh.vertexCount * transforms.Length;
            
            // Once one material passes 200000 placed vertices, level 2 applies to it and to every
            // later material.
            if(useLOD > -1 && numV > 200000) {
                useLOD = 2;
            }

            ArrayList mil = ((ArrayList)kvp.Value);

            //wenn kein lod 
            if(useLOD < 2  || mi.mesh.name.StartsWith("x_lod_1")) {

                // The map is reused to get one instance per placement. At level 2, non-lod meshes
                // skip this and keep their single template, which OnRenderObject places instead.
                materialToMesh.Clear();
                for(int i = 0; i < transforms.Length; i++) {
                    setMaterialToMesh(mi, ref materialToMesh, (Material)kvp.Key, transforms[i], isMirrored[i], isScaled[i], highScaled[i]);
                }
                mil = (ArrayList)materialToMesh[m];
            }

            PresSymbolCombineUtility.MeshInstance[] mis = ((PresSymbolCombineUtility.MeshInstance[])mil.ToArray(typeof(PresSymbolCombineUtility.MeshInstance)));

            if(mis[0].mesh == null) {
                continue;
            }

            ArrayList meshSections = new System.Collections.ArrayList();

            // Splits the instances into sections that each stay under maxVertexCount.
            breakTo65k(mis, ref meshSections);

            meshSections.TrimToSize();

            int sec = 0;

            foreach(PresSymbolCombineUtility.MeshInstance[] isSubArray in meshSections) {

                // breakTo65k can produce an empty first section when the first mesh alone exceeds
                // the limit.
                if(isSubArray.Length < 1) {

                    continue;
                }

                // Sections are children at identity local transform, so they follow this object's
                // transform.
                combinedGO = new GameObject();
                combinedGO.name = mis[0].mesh.name;
                combinedGO.transform.parent = this.transform;
                combinedGO.transform.localScale = Vector3.one;
                combinedGO.transform.localRotation = Quaternion.identity;
                combinedGO.transform.localPosition = Vector3.zero;

                combinedGO.AddComponent<MeshRenderer>().sharedMaterial = m;
                combinedGO.renderer.castShadows = true;
                // Small symbols do not receive shadows: bounds size times scale must exceed 2.1.
                combinedGO.renderer.receiveShadows = ps.bounds.size.magnitude * vs.magnitude > 2.1f;

                MeshFilter curFilter = combinedGO.AddComponent<MeshFilter>();

                curFilter.mesh = PresSymbolCombineUtility.Combine(isSubArray, generateTriangleStrips);

                if(useLOD > 0) { //LOD On

                    // Lod_1 meshes get the lod_1 layer and a trigger collider.
                    if(isSubArray[0].mesh.name.StartsWith("x_lod_1")) {
                        combinedGO.layer = LayerMask.NameToLayer("lod_1");

                        combinedGO.AddComponent<MeshCollider>().sharedMesh = curFilter.sharedMesh;
                        combinedGO.collider.isTrigger = true;
                        
                    } else {
                        if(useLOD == 1) {
                            combinedGO.layer = LayerMask.NameToLayer("lod_0");
                        } else {
                            // At level 2 the child only keeps the mesh; drawing moves to
                            // OnRenderObject and its renderer is turned off.
                            if(GetComponent<MB_SymbolObjectRendererBehav>() == null) {
                                AddComponent<MB_SymbolObjectRendererBehav>();
                            }
                            Mesh[] ma = new Mesh[2];

                            // The first instance's mirror flag is flipped and the section combined
                            // again, so both slots are filled. Shadow (shd_) meshes use the slot 0
                            // mesh for both.
                            ma[isSubArray[0].isMirrored] = curFilter.mesh;
                            isSubArray[0].isMirrored = isSubArray[0].isMirrored == 1 ? 0 : 1;
                            Mesh m1 = PresSymbolCombineUtility.Combine(isSubArray, generateTriangleStrips);
                            ma[isSubArray[0].isMirrored] = m1;
                            if(isSubArray[0].mesh.name.StartsWith("shd_")) {
                                ma = new Mesh[2] { ma[0], ma[0]};

                            }
                            meshMatDic.Add(ma, m);
                            combinedGO.renderer.enabled = false;
                        }
                    }
                } else {


                    // Without level of detail, lod_1 meshes stay hidden, normal meshes get a
                    // trigger collider, and shadow meshes get no collider.
                    if ( isSubArray [0].mesh.name.StartsWith ("x_lod_1") ) {
                      combinedGO.renderer.enabled = false;
                   } else if ( !isSubArray [0].mesh.name.StartsWith ("shd_") ) {
                      combinedGO.layer = LayerMask.NameToLayer ( "Default" );
                      combinedGO.AddComponent<MeshCollider> ().sharedMesh = curFilter.sharedMesh;
                      combinedGO.collider.isTrigger = true;
                   } else {
                      combinedGO.layer = LayerMask.NameToLayer ( "lod_0" );
                   }
                }

                // _coll meshes get a solid collider; _constZ and tent floor ones also go on the
                // raycheckForZ layer that placement stacking tests.
                if (  isSubArray [0].mesh.name.Contains ("_coll") ) {
                    

                    if ( combinedGO.collider != null ) {
                        combinedGO.collider.isTrigger = false;
                    } else {
                      combinedGO.AddComponent<MeshCollider> ().sharedMesh = curFilter.sharedMesh;
                    }                     

                    if ( isSubArray [0].mesh.name.Contains ("_constZ") || m.name.Contains ("zeltboden") ) {
                        combinedGO.layer = LayerMask.NameToLayer ( "raycheckForZ" );
                    }
                }

                sec++;


            }

        }

        // The per-material meshes were only the templates of the placements.
        foreach(DictionaryEntry kvp in propHiearachieMaterialToMesh) {
            DestroyImmediate(((PresSymbolCombineUtility.MeshInstance)((ArrayList)kvp.Value)[0]).mesh, true);
        }

        materialToMesh.Clear();
        // Only the per-material templates were destroyed; combined section meshes stay with their
        // children.
        materialToMesh = null;

        // When level of detail is active, the symbol stays visible unless it is TE_TR.
        if(useLOD > 0 &&  !ps.name.StartsWith ("TE_TR") ) {
            showSymbol = true;
        }

        ps.setActive(showSymbol);
    }

    /// <summary>
    /// Fills in the instance's placement data, sets logoUV flags from tags in the mesh name,
    /// adjusts shadow meshes, and appends the instance to the list for its material.
    /// </summary>
    private void setMaterialToMesh(PresSymbolCombineUtility.MeshInstance instance, ref Hashtable materialToMesh, Material material, Matrix4x4 transform, int isMirrored, Vector3 isScaled, bool highScaled) {

        instance.transform = transform;
        instance.isMirrored = isMirrored;
        instance.isScaled = isScaled;
        instance.createMesh = true;

        if(instance.mesh.name.StartsWith("x_lod_1")) {
            instance.logoUV = 0;
        } else {
            instance.logoUV = 1;
        }


        // Order matters: _uvwNORMAL clears the base bit before the other tags add bits, so
        // "wall_uvwTOP" gives 1|2 = 3, and _uvwNONE makes the value -1.
        if(instance.mesh.name.Contains("_uvwNORMAL")) instance.logoUV = 0;
        if(instance.mesh.name.Contains("_uvwNONE")) instance.logoUV = instance.logoUV | -1;
        if(instance.mesh.name.Contains("_uvwTOP")) instance.logoUV = instance.logoUV | 2;
        if(instance.mesh.name.Contains("_uvwFRONT")) instance.logoUV = instance.logoUV | 4;
        if(instance.mesh.name.Contains("_uvwCYL")) instance.logoUV = instance.logoUV | 8;
        if(instance.mesh.name.Contains("_NOSCALE")) instance.logoUV = instance.logoUV | 16;

        if(instance.mesh.name.Contains("_NOXSCALE")) instance.logoUV = instance.logoUV | 32;

        // Shadow meshes ignore scale and mirroring and are lifted by 0.0005 in y and z. A shadow
        // material without a texture, or a high Z_ placement above 0.7, makes no mesh.
        if(material.shader.name.Contains("Shadow")){

            if(material.mainTexture != null) {
                material.mainTexture.anisoLevel = 6;
                instance.isScaled = Vector3.one;
                instance.isMirrored = 0;
                if(highScaled) {
                    instance.createMesh = false;
                }

                instance.transform.m23 += 0.0005f;
                instance.transform.m13 += 0.0005f;

            } else {
                instance.createMesh = false;
            }
            
        }

        instance.subMeshIndex = 0;

        // Keyed by material reference, so instances sharing a material end up in one list.
        ArrayList b = (ArrayList)materialToMesh[material];
        if(b != null) {
            b.Add(instance);
        } else {
            b = new ArrayList();
            b.Add(instance);
            materialToMesh.Add(material, b);
        }
    }
    /// <summary>
    /// Groups instances greedily: when the next mesh would push the total past maxVertexCount, the
    /// current group is closed. With meshes of 5000, 4000 and 3000 the groups are [5000] and [4000,
    /// 3000]; a single oversized mesh still gets a group of its own.
    /// </summary>
    private void breakTo65k(PresSymbolCombineUtility.MeshInstance[] mi, ref ArrayList iList) {

        int vertexCount = 0;
        int i2 = 1;
        ArrayList curPartList = new ArrayList();
        for(int i = 0; i < mi.Length; i++) {

            vertexCount += mi[i].mesh.vertexCount;

            if(vertexCount > maxVertexCount) {
                iList.Add(curPartList.ToArray(typeof(PresSymbolCombineUtility.MeshInstance)));
                curPartList.Clear();
                vertexCount = mi[i].mesh.vertexCount;
                i2++;
            }
            curPartList.Add(mi[i]);
        }
        iList.Add(curPartList.ToArray(typeof(PresSymbolCombineUtility.MeshInstance)));
    }
    /// <summary>
    /// Draws the meshMatDic pairs at every placement, choosing the mirrored slot per row; when
    /// meshMatDic is empty, nothing is drawn.
    /// </summary>
    public void OnRenderObject() {
        //Do nothing when we have no positions
        if(transforms == null || transforms.Length == 0 || cam == null) {
            return;
        }

        // With a far clip plane of 100, the reach is 102, so the squared limit is at least 10404.
        float nearFarDist = cam.farClipPlane + 2;

        for(int i = 0; i < transforms.Length; i++) {

            //BoundingSphere check
            var objInWorldSpace = fpController.transform.InverseTransformPoint(getPositionFromMatrix(transforms[i]));
            //no draw when behind camera
            if(objInWorldSpace.z < -1) {
                continue;
            }
            //move circle ahead of camera
            objInWorldSpace = new Vector3(objInWorldSpace.x, 0, objInWorldSpace.z + 1);
            // The point is taken in walker space, flattened to the ground plane and moved one unit
            // forward, so the culling ignores height.
            float distSqr = objInWorldSpace.sqrMagnitude;

            float halfFov = Quaternion.Angle(Quaternion.identity, Quaternion.LookRotation(objInWorldSpace));
            //no draw when backwards
            if(halfFov > cam.fieldOfView) {
                continue;
            }

            // Squared far reach plus a sideways term that grows with the angle and the aspect
            // ratio.
            float checkDist = Mathf.Pow(nearFarDist, 2) + Mathf.Pow(nearFarDist * Mathf.Tan(Mathf.Deg2Rad * halfFov / 2) * cam.aspect, 2);

           
            if(distSqr < checkDist) {
                foreach(KeyValuePair<Mesh[], Material> mmKVP in meshMatDic) {
                    Graphics.DrawMesh(mmKVP.Key[isMirrored[i]], transforms[i], mmKVP.Value, LayerMask.NameToLayer("lod_0"), cam); ;
                }
            }
        }	
    }
}
