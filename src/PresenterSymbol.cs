/*
 * A GameObject that owns a symbol's preview copy, wraps each renderer's material in a
 * PRES_Material and keeps a per-renderer history (original, undo stack, redo stack) for dropped
 * materials. The constructor adopts the children and measures bounds. prepareForPreview must then
 * run before any material method, because it reshapes the "x_lod_1" meshes, chooses logo cycles,
 * sets the preview scale and fills both renderer dictionaries; until then, lookups find nothing.
 * Each material change ends with setRenderTex, which rebuilds the LOD renderers' materials.
 * currMatStruct and currrenderer are scratch fields that every lookup overwrites.
 */
using System;
using System.Collections.Generic;
using UnityEngine ;

public class PresenterSymbol : GameObject {

    #region members
    /// <summary>
    /// Material history of one renderer. sharedMaterial is the live material, origMaterial is its
    /// copy taken in prepareForPreview, and the undo stack starts with that copy.
    /// </summary>
    public class MaterialStruct {
        public String rendererName;
        public PRES_Material sharedMaterial;
        public PRES_Material origMaterial;
        public Stack<PRES_Material> undoStack;
        public Stack<PRES_Material> redoStack;
    }

    /// <summary>
    /// boundsUnscaled is the world-space extent measured in the constructor; bounds is that extent
    /// multiplied by the preview scale in prepareForPreview.
    /// </summary>
    public Bounds bounds;
    public Bounds boundsUnscaled;

    Dictionary<Renderer, MaterialStruct> renderMatDic;

    /// <summary>
    /// Keyed by renderer name, so duplicate names make prepareForPreview throw.
    /// </summary>
    Dictionary<string, Renderer> renderDic;

    /// <summary>
    /// The visibility requested through setActive; the root object itself stays active.
    /// </summary>
    public Boolean isActive;
    public Renderer shdRenderer;

    private APresenterObject po;

    private MaterialStruct currMatStruct;
    private Renderer currrenderer;
    #endregion

    #region  methods

    /// <summary>
    /// The preview symbol of a presenter object: takes over the children of go (the symbol the
    /// caller destroys afterwards) on the preview layer, gives every renderer its own
    /// PRES_Material and measures the symbol's bounds. Without LOD, the LOD renderers stay off.
    /// </summary>
    public PresenterSymbol(APresenterObject po, GameObject go, bool lod) : base(go.name) {
        this.po = po;
        renderMatDic = new Dictionary<Renderer, MaterialStruct>();
        renderDic = new Dictionary<string, Renderer>();
        foreach (Transform child in go.transform)
            child.parent = transform;

        bool first = true;
        // Includes inactive renderers. If there are none, boundsUnscaled keeps its default zero
        // size.
        foreach (Renderer ren in GetComponentsInChildren(typeof(Renderer), true)) {
            ren.gameObject.layer = LayerMask.NameToLayer("preview_True");
            if (!(ren.sharedMaterial is PRES_Material))
                ren.sharedMaterial = new PRES_Material(ren.sharedMaterial);
            if (ren.name.StartsWith("shd_"))
                shdRenderer = ren;
            if (!lod && ren.name.StartsWith("x_lod_1"))
                ren.enabled = false;
            if (first)
                boundsUnscaled = ren.bounds;
            else
                boundsUnscaled.Encapsulate(ren.bounds);
            first = false;
        }
        // Bounds is a struct, so bounds starts as an independent copy.
        bounds = boundsUnscaled;
    }

    public void prepareForPreview(Vector3 sv) {

        GameObject symbolCollection = Zentrale.getInstance().getSymbolCollection();

        // Negative scale components count as positive before they are clamped to 2 further down.
        sv = new Vector3(Math.Abs(sv.x), Math.Abs(sv.y), Math.Abs(sv.z));
        
        foreach ( Renderer ren in GetComponentsInChildren(typeof(Renderer))) {
            if (ren.gameObject.name.StartsWith("x_lod_1")) {
                MeshFilter mf = ren.gameObject.GetComponent<MeshFilter>();
                // A degenerate symbol (under 0.000125 on any axis) makes continue skip the whole
                // rest of the loop for this renderer, so it gets no collider, no MaterialStruct
                // and no dictionary entry.
                if (bounds.size.x < 0.000125f || bounds.size.y < 0.000125f || bounds.size.z < 0.000125f)
                    continue;

                ren.gameObject.layer = LayerMask.NameToLayer("lod_1");
                Vector3[] verts = mf.mesh.vertices;
                Vector2[] uvs = mf.mesh.uv ;

                for (int i = 0; i < verts.Length; i++) {
                    // Treats the LOD vertices as unit-sized and fits them to the bounds: (0.5,0,0)
                    // with size (2,1,1) and center (0,0,0) becomes (1,0,0).
                    verts[i] = Vector3.Scale(verts[i], bounds.size) + bounds.center;

                    if (ren.gameObject.name.Contains("stuhl")) {

                        // For "stuhl" parts, a 4-unit ray goes along -z from 2 units in front of
                        // the center and hits only the preview_True layer. Vertices strictly
                        // inside the z range move to the hit depth, and, except on "top" parts,
                        // uv.y scales by hitZ/vertexZ, so a hit at 0.5 on a vertex at 1 halves it.
                        Ray r = new Ray(bounds.center + new Vector3(.25f, 0, 2), Vector3.back);
                        RaycastHit hit;

                        if (Physics.Raycast(r, out hit, 4f, 1 << LayerMask.NameToLayer("preview_True"))) {
                            if (verts[i].z > bounds.min.z && verts[i].z < bounds.max.z) {
                                if (!ren.gameObject.name.Contains("top"))
                                    uvs[i].y *=  hit.point.z / verts[i].z;

                                verts[i].z = hit.point.z;
                            }
                        }
                    }

                    // name here is the symbol's name, not the renderer's.
                    if (name.StartsWith("C_GED")) {
                        if (ren.gameObject.name.Contains("top"))
                            verts[i].z = 0.02f;
                    }
                }

                mf.mesh.vertices = verts;
                mf.mesh.uv = uvs;

                mf.mesh.RecalculateBounds();
            }

            // Moves the minimum corner of the unscaled bounds to the world origin.
            ren.transform.position = -boundsUnscaled.min;

            if (!ren.gameObject.name.StartsWith("shd_"))
                ren.gameObject.AddComponent(typeof(MeshCollider));

            currMatStruct = new MaterialStruct();
            PRES_Material renderersharedMaterial = (PRES_Material)ren.sharedMaterial;

            if (  renderersharedMaterial.mainTexture == null
                || renderersharedMaterial.mainTexture.name == "16pixWhite"
                )
            {
                // A missing or "16pixWhite" texture is replaced before the original is copied, so
                // later resets restore "dirtyWhite".
                renderersharedMaterial.mainTexture = Resources.Load("dirtyWhite", typeof(Texture2D)) as Texture2D;
            }

            currMatStruct.origMaterial = new PRES_Material(renderersharedMaterial);
            currMatStruct.sharedMaterial = renderersharedMaterial;
            currMatStruct.undoStack = new Stack<PRES_Material>();
            currMatStruct.undoStack.Push(currMatStruct.origMaterial);
            currMatStruct.redoStack = new Stack<PRES_Material>();

            // Registers the game object as a user of the material; PresenterSpecialObject finds
            // renderers back through getUser(0).
            renderersharedMaterial.addUser(ren.gameObject);

            // Later rules override earlier ones: first the symbol prefix, then the thin axis
            // checked z, y, x (first match wins), then the "S_", "RIGHT", "C_…_GEST_" and "_uvw"
            // rules. A non-TOP renderer 0.5 deep, 0.05 high and named "…_INV" gets {1,0}. The
            // sizes are world bounds measured before the scaling below.
            int[] logoCycleArray = new int[] { 0, 1, 2, 3, 4, 5 };

            string rendName = ren.name;

            if (name.StartsWith("T_"))
                logoCycleArray = new int[] { 3 };

            if (ren.bounds.size.z < 0.1f || rendName.Contains("TOP")) {
                logoCycleArray = rendName.Contains("_INV") ? new int[] { 2, 3 } : new int[] { 3, 2 };
            }
            else if (ren.bounds.size.y < 0.1f || rendName.Contains("FRONT")) {
                logoCycleArray = rendName.Contains("_INV") ? new int[] { 1, 0 } : new int[] { 0, 1 };
            }
            else if (ren.bounds.size.x < 0.1f || rendName.Contains("LEFT")) {
                logoCycleArray = rendName.Contains("_INV") ? new int[] { 4, 5 } : new int[] { 5, 4 };
            }

            if (name.StartsWith("S_"))
                logoCycleArray = new int[] { 1, 0, 3, 4, 5, 2 };

            if (rendName.Contains("RIGHT"))
                logoCycleArray = new int[] { 4, 5 };

            if (name.StartsWith("C_") && name.Contains("_GEST_"))
                logoCycleArray = new int[] { 3, 2 };

            if (ren.gameObject.name.Contains("_uvwNORMAL"))
                logoCycleArray = new int[1];

            if (ren.gameObject.name.Contains("_uvwCYL"))
                logoCycleArray = new int[] { 0, 1 };

            renderersharedMaterial.logoCycle = logoCycleArray;
            currMatStruct.rendererName = ren.name;
            renderMatDic.Add(ren, currMatStruct);
            // Calling prepareForPreview twice makes these Add calls throw on keys already present.
            renderDic.Add(ren.name, ren);
        }

        // The overall scale factor is the smaller of min(0.3/depth, 4) and min(1/width, 8).
        float zScale = Math.Min(0.3f / boundsUnscaled.size.z, 4f);
        float xScale = Math.Min(1f / boundsUnscaled.size.x, 8f);

        float yScale = Mathf.Min(zScale, xScale);

        Vector3 newScale = new Vector3( (sv.x < 2f  ? sv.x : 2f), (sv.y < 2f  ? sv.y : 2f), (sv.z < 2f  ? sv.z : 2f));

        // yScale·√(1/yScale) equals √yScale: with depth 1.2 and width 0.5, yScale = 0.25, so sv
        // (1,1,1) becomes (0.5,0.5,0.5).
        if (yScale < 1f)
            newScale = newScale * yScale * (float)Math.Sqrt(1f / yScale);

        transform.localScale = newScale;
        transform.parent = symbolCollection.transform;
        transform.localPosition = Vector3.zero;
        transform.eulerAngles = new Vector3(270, 180, 0);

        // Scales only the size and center; the rotation set above is not applied to these bounds.
        bounds.size = Vector3.Scale(boundsUnscaled.size, newScale);
        bounds.center =      Vector3.Scale(boundsUnscaled.center, newScale);
    }

    public void disableShd(Boolean b) {
        if(shdRenderer == null)
            return;
        
        // true swaps the shadow material to the clear shader, false restores the shadow shader;
        // nothing happens when the shadow renderer is unregistered.
        if ( renderMatDic.TryGetValue(shdRenderer,out currMatStruct)) {
            if ( b )
                currMatStruct.sharedMaterial.shader = Shader.Find("Presenter/Clear");
            else
                 currMatStruct.sharedMaterial.shader =  Shader.Find("Presenter/Shadow");
        }
    }

    public void setActive(Boolean active) {
        isActive = active;
        SetActiveRecursively(active);
        // SetActiveRecursively(false) deactivates the children, and the root is then switched back
        // on, so isActive holds the requested state.
        this.active = true;
    }

    internal void setMaterial(string rendererName, PRES_Material dropMat) {
        if (renderDic.TryGetValue(rendererName,out currrenderer)) {
            setMaterial(currrenderer, dropMat);
        }
    }

    public void setMaterial(Renderer renderer, PRES_Material dropMat) {
        // Function values "_Reset_", "_Undo_" and "_Redo_" are commands rather than materials.
        if (dropMat.Function == "_Reset_") {
            reset(renderer);
        }
        else if (dropMat.Function == "_Undo_") {
            undo(renderer);
        }
        else if (dropMat.Function == "_Redo_") {
            redo(renderer);
        }
        else if (renderMatDic.TryGetValue(renderer, out currMatStruct)) {
            // Area symbols accept only drops whose texture is a PANO image.
            if (name.StartsWith("SP_AREA") && !dropMat.DnDTexture.currentImageType.Equals(PRES_Texture2D.ImageType.PANO))
                return ;

            // Saves the current state, and any new change drops the redo history.
            currMatStruct.undoStack.Push(currMatStruct.sharedMaterial.duplicate());
            currMatStruct.redoStack.Clear();
            currrenderer = renderer;
            // Copies properties into the existing shared material instead of replacing it, so
            // every user of that material changes.
            currMatStruct.sharedMaterial.TransferPropertiesFrom(dropMat);
            checkWater(renderer);
            setRenderTex();
        }
    }
    public PRES_Material getMaterial(string rendererName) {
        if (renderDic.TryGetValue(rendererName, out currrenderer) && renderMatDic.TryGetValue(currrenderer, out currMatStruct))
            return currMatStruct.sharedMaterial;
        return null;
    }
    public PRES_Material getMaterial(Renderer renderer) {
        if (renderMatDic.TryGetValue(renderer, out currMatStruct))
            return currMatStruct.sharedMaterial;
        return null;
    }

    /// <summary>
    /// Checks the original material's name, so a dropped material does not change the answer;
    /// unregistered renderers fall back to their current material.
    /// </summary>
    public Boolean rendererIsZeltboden(Renderer renderer) {
        if (renderMatDic.TryGetValue(renderer, out currMatStruct))
            return currMatStruct.origMaterial.name.Contains("zeltboden");
        else 
        return renderer.sharedMaterial.name.Contains("zeltboden");
    }

    public Boolean isZeltdach() {
        return name.StartsWith("Z_") && name.Contains("_DA_");
    }

    internal void checkWater(string rendererName) {
        // Any exception, including an unknown renderer name, is caught and ignored.
        try { checkWater(renderDic[rendererName]);
        } catch (Exception e) { };
    }

    /// <summary>
    /// Keeps exactly one WaterSimple on the renderer while its shader name contains "Water" and
    /// none otherwise; repeated calls change nothing.
    /// </summary>
    public static void checkWater(Renderer renderer) {
        WaterSimple ws = renderer.gameObject.GetComponent<WaterSimple>();
        Boolean rendererShaderContainsWater = renderer.sharedMaterial.shader.name.Contains("Water");
        if (rendererShaderContainsWater && ws == null) {
            renderer.gameObject.AddComponent<WaterSimple>();
        }
        else if (!rendererShaderContainsWater && ws != null) {
            Destroy(ws);
        }
    }

    public MaterialStruct[] getMaterialStructs() {
        MaterialStruct[] materialStructs = new MaterialStruct[renderMatDic.Count];
        int i = 0;
        foreach (Renderer ren in renderMatDic.Keys) {
            if (renderMatDic.TryGetValue(ren, out currMatStruct)) {
                // Keeps only structs whose material has colorChanged or textureChanged set, then
                // trims the array to that count.
                if ((currMatStruct.sharedMaterial.colorChanged | currMatStruct.sharedMaterial.textureChanged) >0 ) {
                    materialStructs[i] = currMatStruct;
                    i++;
                }
            }
        }
        Array.Resize(ref materialStructs, i);
        return materialStructs;
    }

    private void undo(Renderer renderer) {
        if (renderMatDic.TryGetValue(renderer, out currMatStruct)) {
            // The bottom of the undo stack is the original copy pushed in prepareForPreview; once
            // it is popped, undo does nothing.
            if (currMatStruct.undoStack.Count == 0)
                return;

            currMatStruct.redoStack.Push(currMatStruct.sharedMaterial.duplicate());
            currMatStruct.sharedMaterial.resetTo(currMatStruct.undoStack.Pop(), true ,true);
            checkWater(renderer);
            setRenderTex();
        }
    }
    private void redo(Renderer renderer) {
        if (renderMatDic.TryGetValue(renderer, out currMatStruct)) {
            if (currMatStruct.redoStack.Count == 0)
                return;

            currMatStruct.undoStack.Push(currMatStruct.sharedMaterial.duplicate());
            currMatStruct.sharedMaterial.resetTo(currMatStruct.redoStack.Pop(), true, true);
        }
        checkWater(renderer);
        setRenderTex();
    }
    public void reset(Renderer renderer) {
        if (renderMatDic.TryGetValue(renderer, out currMatStruct)) {
            // Pushes the current state after clearing both stacks, so a reset can itself be
            // undone.
            currMatStruct.undoStack.Clear();
            currMatStruct.redoStack.Clear();
            currMatStruct.undoStack.Push(currMatStruct.sharedMaterial.duplicate());
            currMatStruct.sharedMaterial.resetTo(currMatStruct.origMaterial);
        }
        checkWater(renderer);
        setRenderTex();
    }

    /// <summary>
    /// Replaces the material without touching the history or the water component.
    /// </summary>
    public void resetTo(Renderer renderer, PRES_Material mat) {
        if (renderMatDic.TryGetValue(renderer, out currMatStruct)) {
            currMatStruct.sharedMaterial.resetTo(mat);
        }
    }

    public void resetAll() {
        foreach (KeyValuePair<String, Renderer> kvp in renderDic) {
            // Skips renderers moved to the lod_1 layer, which setRenderTex manages.
            if ( kvp.Value.gameObject.layer != LayerMask.NameToLayer("lod_1") )
                reset(kvp.Value);
        }
    }

    internal void destroy() {
        // Activates everything first so GetComponentsInChildren also returns children that were
        // hidden.
        setActive(true);
        foreach (MeshFilter mfs in GetComponentsInChildren(typeof(MeshFilter))) {
            UnityEngine.Object.DestroyImmediate(mfs.sharedMesh,true);
            UnityEngine.Object.DestroyImmediate(mfs.gameObject,true);
        }
        renderDic.Clear();
        renderMatDic.Clear();
        UnityEngine.Object.DestroyImmediate(this,true);
    }

    internal void setRenderTex() {

        // GetComponentsInChildren skips inactive objects, so the symbol is shown for the scan and
        // its previous state restored afterwards.
        bool active = isActive;
        if (!active)
            setActive(true);

        foreach ( Renderer ren in GetComponentsInChildren(typeof(Renderer))) {
            if (ren.gameObject.name.StartsWith("x_lod_1")) {
                // Each LOD renderer gets a fresh PRES_RenderMaterial built from its current
                // material, this symbol and the renderer.
                resetTo(ren,new PRES_RenderMaterial(ren.sharedMaterial,this,ren));
            }
        }

        if (!active)
            setActive(false);
    }
    #endregion
}
