/*
 * Extends the symbol presenter for two kinds of symbol, chosen by the prefix of the symbol's name.
 * "SP_AREA" symbols listen to the material on their first child and stretch the object vertically
 * to match a panoramic texture's ratio, scale and offset. "SP_Env01" symbols collect their cube
 * plane materials and listen to the background plane, loading one skybox face texture per plane
 * and switching the background cube renderer on or off. The field h links the two area handlers:
 * areaMaterialChanged sets it and areaTextureScaleChanged divides and offsets by it. updateMeshes
 * rebuilds area meshes one data row at a time and leaves environment symbols untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Element = System.Collections.Generic.KeyValuePair<string, PRES_Material>;

public class PresenterSpecialObject : PresenterSymbolObject {

    /// <summary>
    /// Last event arguments received by the area handlers.
    /// </summary>
    PRES_Material.PRES_MaterialTexEventArgs area_argstex;
    PRES_Material.PRES_MaterialPropsEventArgs area_argsprops;

    /// <summary>
    /// Cube face materials keyed by the part of the renderer name after its first underscore; the
    /// key later becomes the file extension searched for in envMaterialChanged.
    /// </summary>
    Dictionary<string, PRES_Material> cubeMatColl = new Dictionary<string, PRES_Material>(6);
    /// <summary>
    /// Set by the field initializer, before the constructor body runs.
    /// </summary>
    Renderer bgrCubeRenderer = Zentrale.getInstance().getBGroundCubeRenderer();
    /// <summary>
    /// Current vertical scale of an area symbol; 1 means unstretched.
    /// </summary>
    float h = 1;

    public PresenterSpecialObject(GameObject go, float[][] data) : base(go, data) {
        if (presenterSymbol.name.StartsWith("SP_AREA")) {
            PRES_Material coatMaterial = (PRES_Material)presenterSymbol.gameObject.transform
                .GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;

            coatMaterial.PRES_MaterialTexPropEvent += areaTextureScaleChanged;
            coatMaterial.PRES_MaterialChangedEvent += areaMaterialChanged;
        }
        else if (presenterSymbol.name.StartsWith("SP_Env01")) {
            foreach (MeshFilter mf in presenterSymbol.GetComponentsInChildren<MeshFilter>(true)) {
                Renderer rend = mf.renderer;
                string name = rend.name;
                if (name.StartsWith("cubePlane")) {
                    // A "cubePlane" name with no underscore makes Split('_')[1] throw, and two
                    // planes with the same suffix make Add throw.
                    cubeMatColl.Add(name.Split('_')[1], (PRES_Material)rend.sharedMaterial);
                }
                else if (name.Equals("BgrPlane")) {
                    PRES_Material bgrMaterial = (PRES_Material)rend.sharedMaterial;
                    bgrMaterial.PRES_MaterialChangedEvent += envMaterialChanged;
                }
            }
            // Runs over this object's own children, inactive ones included, and destroys the
            // shared mesh asset of every MeshFilter it finds.
            foreach(MeshFilter mf in GetComponentsInChildren<MeshFilter>(true)) {
                UnityEngine.Object.DestroyImmediate(mf.sharedMesh,true);
            }
        }
    }

    /// <summary>
    /// envMaterialChanged
    /// reset envMaterial
    /// </summary>
    public void envMaterialChanged(System.Object sender, PRES_Material.PRES_MaterialTexEventArgs args) {
        Debug.Log("_Reset_  " + args.name);
        // "_Reset_" restores each cube face through the renderer of its material's first
        // registered user, then hides the background cube.
        if (args.name == "_Reset_") {
            foreach (Element el in cubeMatColl)
                presenterSymbol.reset(el.Value.getUser(0).renderer);
            bgrCubeRenderer.enabled = false;
        }
        else {
            if (sender.GetType().Equals(typeof(PRES_Texture2D))) {
                if (args.type == PRES_Texture2D.ImageType.SKYBOX) {
                    // Strips the last extension, so "sky.jpg" becomes "sky" and each face looks
                    // for "sky.<key>"; the name must contain a dot or Substring throws.
                    string path = args.name.Substring(0, args.name.LastIndexOf('.'));
                    // Names ending in "§internal§" skip loading face files but still show the
                    // background cube.
                    if (!args.name.EndsWith("§internal§")) {
                        foreach (Element el in cubeMatColl) {
                            // Faces with no matching file keep their current texture.
                            if (File.Exists(path + "." + el.Key))
                                el.Value.DnDTexture = new PRES_Texture2D(path + "." + el.Key, 512, args.type);
                        }
                    }
                    bgrCubeRenderer.enabled = true;
                }
                else {
                    // Any image type other than SKYBOX hides the background cube.
                    bgrCubeRenderer.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// areaMaterialChanged
    /// reset Y-Scaling to fit to a 360° panoramic picture
    /// </summary>
    public void areaMaterialChanged(System.Object sender, PRES_Material.PRES_MaterialTexEventArgs args) {
        if (args != null) {
            area_argstex = args;
            if (args.name == "_Reset_") {
                h = 1;
                transform.localScale = new Vector3(transform.localScale.x, h, transform.localScale.z);
            }
            else {
                if (sender.GetType().Equals(typeof(PRES_Texture2D))) {
                    Vector3 v = getScaleFromData(0);
                    // Derives the height from the scale of data row 0: h = 2π·v.x / (ratio·v.z);
                    // with ratio 2 and v.x equal to v.z, h = π ≈ 3.14.
                    h = 1 / args.ratio * 2 * 3.1415927f * v.x / v.z;
                    // Unlike the reset branch, this also sets the x and z scale to 1.
                    transform.localScale = new Vector3(1, h, 1);
                }
            }
        }
    }

    /// <summary>
    /// areaTextureScaleChanged
    /// </summary>
    public void areaTextureScaleChanged(System.Object sender, PRES_Material.PRES_MaterialPropsEventArgs args) {
        if (args != null) {
            area_argsprops = args;
            // A texture scale below 1 leaves the height unchanged; with h = 3.14 and scale.x = 2
            // the height becomes 1.57.
            if (args.scale.x >= 1)
                transform.localScale = new Vector3(transform.localScale.x, h / args.scale.x, transform.localScale.z);
            // Always applied; shifts the object down by the texture's y offset times the unscaled
            // height h.
            transform.localPosition = new Vector3(0, -args.offset.y * h, 0);
        }
    }

    /// <summary>
    /// updateMeshes
    /// Destroy all old meshes and create new ones
    /// hide if data is null
    /// </summary>
    public override void updateMeshes(float[][] data) {
        // Environment symbols keep the meshes they already have.
        if (presenterSymbol.name.StartsWith("SP_Env01"))
            return;

        this.floatArray = data;
        if (data == null) {
            // Destroys both the mesh assets and their game objects before hiding the symbol.
            foreach (MeshFilter mfs in GetComponentsInChildren(typeof(MeshFilter))) {
                UnityEngine.Object.DestroyImmediate(mfs.sharedMesh,true);
                UnityEngine.Object.DestroyImmediate(mfs.gameObject,true);
            }
            presenterSymbol.setActive(false);
        }
        else {
            createCombinedMeshes(presenterSymbol, data, true);
        }
    }

    public override void createCombinedMeshes(PresenterSymbol ps, float[][] data, bool isUpdate) {
        bool update = isUpdate;
        // Sends each data row to the base class on its own; only the first call passes the
        // caller's isUpdate, and every later row passes true.
        for (int i = 0; i < data.Length; i++) {
            float[][] dataItem = new float[1][];
            dataItem[0] = data[i];
            if (presenterSymbol.name.StartsWith("SP_AREA")) {
                // dataItem[0] is the caller's row array, so this nudge writes into data itself;
                // row 3 gains 0.003 at index 5. Each row needs at least six values.
                dataItem[0][5] += 0.001f * i;
            }
            base.createCombinedMeshes(ps, dataItem, update);
            update = true;
        }  
    }

}
