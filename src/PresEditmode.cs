/*
 * Lets the user drag images, materials, colours and edit functions from a panel in front of the
 * preview camera onto preview symbols or onto the 3D scene. Start builds the panel under one
 * scaled parent along with the image rows, and a coroutine fills the rows; Update does nothing
 * until enable(true). A mouse press uses isDrag to pick what moves: the drag cube, the active
 * image row or the symbol collection. Holding the button moves it, and releasing drops dropMat on
 * whatever the preview or main camera ray hits. With the button up, resting the cursor on an image
 * thumbnail shows an enlarged preview.
 */
using UnityEngine;
using System.Collections;
using PortalPlayer;
using System.Collections.Generic; // fpr Dictionnary

public partial class PresEditmode : MonoBehaviour {

    /// <summary>
    /// Scale of the panel relative to screen height; setImgSize recomputes it, and row scrolling
    /// and the drag cube size follow it.
    /// </summary>
    public static float screenSizeFactor = 0.1f;
    /// <summary>
    /// Gates Update; only enable changes it.
    /// </summary>
    private bool isEnabled = false;
    private Transform tr;
    Dictionary<string, Transform> positions = new Dictionary<string, Transform>();
    private Camera prevCam;
    RaycastHit dropHit;
    RaycastHit dragHit;
    /// <summary>
    /// One shared material for every drag; each mouse press overwrites its type and properties
    /// before the drag cube shows it, and a drop hands it on.
    /// </summary>
    PRES_Material dropMat;
    /// <summary>
    /// True only while the drag cube is the object being moved, as set by isDrag.
    /// </summary>
    private bool drag = false;
    private GameObject dragCube;
    /// <summary>
    /// What held-button mouse motion moves: the drag cube, the symbol collection, or any other
    /// non-null value meaning the active image row; null means nothing moves.
    /// </summary>
    private GameObject moveTrans;
    private int hitMask;
    private GameObject colorPlane;
    private GameObject colorTable;
    private GameObject editPlane_0, editPlane_1, editPlane_2; 
    private GameObject resetPlane_0, resetPlane_1, resetPlane_2;
    private GameObject imgPreview;
    GameObject previewBgr;
    private GameObject imgScale;
    private GameObject symbolCollection;
    private GameObject symbolBlende;
    Zentrale zentrale;
    PresObjectRow[] imgRows;
    private PresObjectRow userTextureRow;
    private PresObjectRow userImageRow;
    private PresObjectRow internMaterialRow;
    /// <summary>
    /// Index into imgRows of the row that scrolls; setImgageRow sets it.
    /// </summary>
    int activeImgRowInd = 0;
    /// <summary>
    /// Symbol that received the last drop; while it is set and the button is up, Update reapplies
    /// its material's texture properties every frame. A mouse press clears it.
    /// </summary>
    PresenterSymbol ps;

    Vector3 lastMP;
    /// <summary>
    /// Seconds the cursor has rested on one thumbnail; the preview appears once this reaches
    /// mouseDelay.
    /// </summary>
    float mousetime = 0f;
    public float mouseDelay = 0.5f;
    Vector2 pixelUV;

    /// <summary>
    /// Hue stops for both colour pickers; red at both ends closes the hue circle and lets Ceil
    /// reach index 6 without leaving the array.
    /// </summary>
    Color[] maincolors = {Color.red, new Color(1f, 1f, 0f), Color.green, Color.cyan, Color.blue,
                          Color.magenta, Color.red };
    Texture2D ColorTableTex, ColorTex;
    Color gray = Color.gray;
    private bool stretchColor;

    /// <summary>
    /// Sets up what Update and the other methods use: under the preview camera the scale object
    /// with the three image rows and their scroll panels, the colour plane and table, the edit and
    /// reset function planes, the hover preview and the drag cube; then fills the rows.
    /// </summary>
    void Start () {
        zentrale = Zentrale.getInstance();
        prevCam = zentrale.getprevcam();
        symbolCollection = zentrale.getSymbolCollection();
        // Drops are also tested against the preview_True layer, while presses test only layer 9.
        hitMask = 1 << LayerMask.NameToLayer("preview_True");
        dropMat = new PRES_Material(Shader.Find("Presenter/Diffuse"), PRES_Material.PresenterMaterialTyp.DRAG_IMAGE);

        // Parent of the whole panel, 10 units in front of the preview camera; scaling it with
        // screenSizeFactor scales every plane below it together.
        imgScale = new GameObject("imgScale");
        imgScale.transform.parent = prevCam.transform;
        imgScale.transform.localPosition = new Vector3(0, 0, 10);
        imgScale.transform.localRotation = Quaternion.identity;
        imgScale.transform.localScale = new Vector3(screenSizeFactor, screenSizeFactor, 1f);
        userTextureRow = new PresObjectRow(imgScale.transform, "userTextureRow", 40);
        userImageRow = new PresObjectRow(imgScale.transform, "userImageRow", 40);
        internMaterialRow = new PresObjectRow(imgScale.transform, "internMaterialRow", 40);
        imgRows = new PresObjectRow[] { userTextureRow, userImageRow, internMaterialRow };
        // These two strips carry no function; a press on any collider whose name starts with
        // PreviewBlende starts scrolling instead of a drag.
        previewPlane("PreviewBlende", null, new Vector3(0, 40, 1), new Vector3(12, 1, 1.2f));
        symbolBlende = previewPlane("PreviewBlende_symbols", null, new Vector3(0, -40, 1), new Vector3(12, 1, 1.2f));

        colorPlane = previewPlane("colorPlane", "_ColorOnly_", new Vector3(-30, 15, 0), new Vector3(1, 1, 1));
        colorPlane.renderer.sharedMaterial.mainTexture = setColorTexture(Color.white, Vector2.zero);
        colorTable = previewPlane("colorTable", "_ColorOnly_", new Vector3(-30, 2, 0), new Vector3(1, 1, 1));
        colorTable.renderer.sharedMaterial.mainTexture = setColorTable(Color.white, Vector2.zero);

        editPlane_0 = previewPlane("editPlane_0", "_EditMat0_", new Vector3(30, 22, 0), new Vector3(0.5f, 1, 0.5f));
        editPlane_1 = previewPlane("editPlane_1", "_EditMat1_", new Vector3(30, 15, 0), new Vector3(0.5f, 1, 0.5f));
        editPlane_2 = previewPlane("editPlane_2", "_EditMat2_", new Vector3(30, 8, 0), new Vector3(0.5f, 1, 0.5f));
        resetPlane_0 = previewPlane("resetPlane_0", "_Reset_", new Vector3(38, 22, 0), new Vector3(0.5f, 1, 0.5f));
        resetPlane_1 = previewPlane("resetPlane_1", "_Undo_", new Vector3(38, 15, 0), new Vector3(0.5f, 1, 0.5f));
        resetPlane_2 = previewPlane("resetPlane_2", "_Redo_", new Vector3(38, 8, 0), new Vector3(0.5f, 1, 0.5f));

        // The hover preview and its backing lose their colliders so rays reach the thumbnails
        // behind them, and they stay hidden until Update shows them.
        previewBgr = previewPlane("previewBgr", null, new Vector3(0, 10, 0.5f), new Vector3(2.2f, 1, 2.2f));
        imgPreview = previewPlane("imgPreview", null, new Vector3(0, 10, 0), new Vector3(2, 1, 2));
        // An IMAGE material, so a hovered thumbnail's properties can be transferred into it.
        imgPreview.renderer.sharedMaterial = new PRES_Material(Shader.Find("VertexLit"), PRES_Material.PresenterMaterialTyp.IMAGE);
        foreach(GameObject g in new GameObject[] { previewBgr, imgPreview }) {
            DestroyImmediate(g.collider);
            g.renderer.enabled = false;
        }

        // An empty parent with a collider-less cube child, so the drop ray never hits the dragged
        // item itself; isDrag shows the cube.
        dragCube = new GameObject("dragCube");
        dragCube.transform.parent = prevCam.transform;
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        DestroyImmediate(cube.collider);
        cube.transform.parent = dragCube.transform;
        cube.renderer.sharedMaterial = dropMat;
        cube.renderer.enabled = false;
        // Feeds the current factor through setImgSize's inverse, so it stays unchanged while
        // imgScale and the drag cube are sized: with 0.1 on a 1000 pixel screen, val is 10, and 10
        // * 10 / 1000 gives 0.1 again.
        setImgSize(Screen.height * screenSizeFactor / 10f);

        // Starts disabled, which also turns off the preview camera; the rows are filled over the
        // next frames.
        enable(false);
        StartCoroutine(createImgPlanes());
    }

    /// <summary>
    /// A plane on the preview layer under imgScale, facing the preview camera; with a function
    /// name its material is a function that can be dragged.
    /// </summary>
    private GameObject previewPlane(string planeName, string function, Vector3 pos, Vector3 scale) {
        GameObject p = GameObject.CreatePrimitive(PrimitiveType.Plane);
        p.name = planeName;
        // Layer 9 is the layer tested by Update's press and hover rays.
        p.layer = 9;
        p.transform.parent = imgScale.transform;
        p.transform.localRotation = Quaternion.Euler(270, 0, 0);
        p.transform.localPosition = pos;
        p.transform.localScale = scale;
        PRES_Material m = new PRES_Material(Shader.Find("VertexLit"), PRES_Material.PresenterMaterialTyp.FUNCTION);
        m.Function = function;
        // A small placeholder texture keeps mainTexture non-null for planes whose texture is not
        // replaced.
        m.mainTexture = new Texture2D(4, 4);
        p.renderer.sharedMaterial = m;
        return p;
    }

    /// <summary>
    /// The colour plane's texture: the first call builds the hues from left to right, darker
    /// towards the bottom; a dropped colour then fills it with that colour from dark to light.
    /// </summary>
    public Texture2D setColorTexture(Vector4 c, Vector2 txCoord) {
        bool first = ColorTex == null;
        if(first) {
            ColorTex = new Texture2D(16, 16, TextureFormat.RGB24, false);
            ColorTex.filterMode = FilterMode.Point;
        }
        for(int x = 0; x < ColorTex.width; x++) {
            // tmp spreads the 16 columns over six hue segments: column 3 gives 1.125, a blend of
            // yellow and green at 0.125; the last column gives 5.625, so Ceil reaches at most 6.
            float tmp = (float)x / ColorTex.width * 6f;
            Color hue = first ? (Color)Vector4.Lerp(maincolors[(int)Mathf.Floor(tmp)], maincolors[(int)Mathf.Ceil(tmp)], tmp % 1f) : (Color)c;
            for(int y = 0; y < ColorTex.height; y++) {
                // Each row scales the colour, from 1/16 in the bottom row up to full strength in
                // the top row; the multiplication scales alpha too, so it is reset next.
                Color col = hue * ((y + 1f) / ColorTex.height);
                col.a = 1f;
                ColorTex.SetPixel(x, y, col);
            }
        }
        ColorTex.Apply();
        return ColorTex;
    }

	public void OnEnable () {
            
 	}
	
	void Update () {

        if (!isEnabled) return; 
        /*      DRAG        */
        if(Input.GetMouseButtonDown(0)){

            // A press hides any hover preview, restarts its timer and clears the last drop target,
            // which stops the per-frame texture updates.
            imgPreview.renderer.enabled = false;
            previewBgr.renderer.enabled = false;
            mousetime = 0;
            ps = null;
            Ray ray = prevCam.ScreenPointToRay(Input.mousePosition);
            if(Physics.Raycast(ray, out dragHit, 100, 1 << 9)){
                if(dragHit.collider.name.StartsWith("PreviewBlende")){
                    // A strip press during a drag is ignored, so the cube keeps moving.
                    if(drag) return;
           /*zwei oder drei Blenden über Höhe der hitteten drag of Objekt ermitteln */
                    float mouseHit = (Input.mousePosition.y / Screen.height);
                    if(mouseHit > 0.7) // auswahl image_row
                        isDrag(imgRows[activeImgRowInd]);
                    else if(Zentrale.lodInUse && mouseHit < 0.35) //symbolCollection
                        isDrag(symbolCollection);
                    else
                        isDrag(null);
                    
                    return;
                } 
                //else drag material or texture

                PRES_Material pm = (PRES_Material)dragHit.transform.renderer.sharedMaterial;

                // A colour pick carries only the pixel colour under the cursor, with no texture,
                // in a half-size cube.
                if(pm.Function == "_ColorOnly_") {
                    dropMat.MaterialType = PRES_Material.PresenterMaterialTyp.DRAG_FUNCTION;
                    dropMat.shader = Shader.Find("Presenter/Diffuse");
                    dropMat.Function = "_ColorOnly_";
                    dropMat.mainTexture = null;
                    dropMat.color = getPixColorFromHit(dragHit);
                    dragCube.transform.localScale = Vector3.one * screenSizeFactor * 0.5f;
                } else {
                    // Images keep their thumbnail's aspect ratio in the drag cube; materials are
                    // shown on spheres, so they get a uniform cube.
                    Vector3 thumbScale = dragHit.collider.transform.localScale;
                    
                    if(pm.MaterialType == PRES_Material.PresenterMaterialTyp.MATERIAL) {
                        dropMat.MaterialType = PRES_Material.PresenterMaterialTyp.DRAG_MATERIAL;
                        thumbScale = Vector3.one;
                    }
                    else if(pm.MaterialType == PRES_Material.PresenterMaterialTyp.IMAGE) {
                        dropMat.MaterialType = PRES_Material.PresenterMaterialTyp.DRAG_IMAGE;
                    }
                    else if(pm.MaterialType == PRES_Material.PresenterMaterialTyp.FUNCTION) {
                        dropMat.MaterialType = PRES_Material.PresenterMaterialTyp.DRAG_FUNCTION;
                    }

                    dropMat.TransferPropertiesFrom(pm);
                    dragCube.transform.localScale = thumbScale * screenSizeFactor * 0.5f;
                }

                isDrag(dragCube);
            }

        } else if(Input.GetMouseButtonUp(0)){

            // Saved before isDrag(null) clears drag, for the main-scene drop further down.
            bool dropping = drag;
            Ray ray = prevCam.ScreenPointToRay(Input.mousePosition);
            if(Physics.Raycast(ray, out dropHit, 100, hitMask | 1 << 9)) { 
                // Releasing over the preview without a drag does nothing, and also skips the
                // main-scene test.
                if(!drag) return;
                isDrag(null);

                // A release on a scroll strip falls through to the main-scene ray; any other
                // preview hit is handled here and returns.
                if(!dropHit.collider.name.StartsWith("PreviewBlende")) { 

                    if(dropHit.collider.gameObject == colorPlane) {
                        // Dropping on the colour plane turns it into a ramp of the dragged colour;
                        // on the colour table, only the cell under the hit point changes.
                        setColorTexture(dropMat.color, dropHit.textureCoord);
                    } else if(dropHit.collider.gameObject == colorTable) {
                        setColorTable(dropMat.color, dropHit.textureCoord);
                    }
                    // Only an object whose parent is a preview symbol takes the material, and that
                    // marks the scene unsaved.
                    ps = dropHit.transform.parent.gameObject as PresenterSymbol;
                    if(ps != null) {
                        ps.setMaterial(dropHit.collider.renderer, dropMat);
                        Zentrale.IsSaved = false;
                    }
                    
                    return;
                }
            }

                // If nothing was hit in the preview view, a material drag is dropped onto the 3D
                // scene seen by the main camera.
                ray = Zentrale.mainCam.ScreenPointToRay(Input.mousePosition);
            // Only a real drag is dropped into the scene; the ray reaches 1000 units on the
            // terrain, lod_0, Default and raycheckForZ layers.
            if(dropping && Physics.Raycast(ray, out dropHit,
                             1000, 1 << LayerMask.NameToLayer("terrain") | 1 << LayerMask.NameToLayer("lod_0") |
                                                 1 << LayerMask.NameToLayer("Default") |
                                                 1 << LayerMask.NameToLayer("raycheckForZ"))){

                APresenterObject ap = dropHit.transform.parent.gameObject as APresenterObject;
                // Terrain hits go to the fixed environment entry in the presenter list; if that
                // key is missing, TryGetValue leaves ap null and nothing is set.
                if(dropHit.collider.gameObject.layer == LayerMask.NameToLayer("terrain"))
                    zentrale.getPresenterList().TryGetValue("SP_Env01&0", out ap);

                Debug.Log("droped:  " +
                          dropHit.collider.name);
                ps = (ap != null) ? ap.getSymbol() : null;
                if(ps != null) {
                    // In the scene the material is assigned by collider name, whereas in the
                    // preview it is assigned by renderer.
                    ps.setMaterial(dropHit.collider.name, dropMat);

                    // Water shaders need an extra check on the hit renderer.
                    if(dropMat.shader.name.Contains("Water")) {
                        PresenterSymbol.checkWater(dropHit.collider.renderer);
                    }
                    Zentrale.IsSaved = false;
                }
            }
            // Reached after a scene drop, a miss in the preview view or a release on a strip; the
            // drag ends in each case.
            isDrag(null);
        }
        /*      /DRAG        */

        /*      MOVEMENT     */
        if(Input.GetMouseButton(0)) {

            // If the press picked nothing, holding the button does nothing more this frame.
            if(moveTrans == null) return;

            if(moveTrans == dragCube) {
                // The cube follows the cursor just beyond the preview camera's near plane, so it
                // draws in front of the panel.
                moveTrans.transform.position = prevCam.ScreenToWorldPoint(
                    new Vector3(Input.mousePosition.x,
                                Input.mousePosition.y,
                                prevCam.nearClipPlane + 0.01f)
                    );
                
            }else if(moveTrans == symbolCollection) {
                // The symbol collection moves 0.2 per unit of mouse axis, in its own local space,
                // as Translate does by default.
                Vector3 v = new Vector3(Input.GetAxis("Mouse X") * 0.2f,0,0);
                moveTrans.transform.Translate(v);
            } else {
                // Row scrolling is scaled by screenSizeFactor so it keeps pace with thumbnail
                // size.
                imgRows[activeImgRowInd].translateX(Input.GetAxis("Mouse X") * screenSizeFactor);
            }

        } else if(ps != null && dropMat.Function != "_Reset_" && dropMat.Function != "_Undo_" &&
                   dropMat.Function != "_Redo_"){

            // After a drop on a symbol, the material is looked up by the name of the last drop
            // hit's renderer; edit functions are excluded from this.
            ps.getMaterial(dropHit.collider.renderer.name).setTexProperty();
            zentrale.guiActive(true);

        } else {
            // Otherwise the GUI is off whenever the button is up.
            zentrale.guiActive(false);
        }
        /*      /MOVEMENT     */

		if(!Input.GetMouseButton(0)){
            Ray ray = prevCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit, 100, 1 << 9)) {

              // An exact type match, so subclasses such as PresMaterialPlane get no hover preview.
              if(hit.collider.gameObject.GetType().Equals(typeof(PresImagePlane))) {
                    // A move of more than about 1.4 pixels restarts the rest timer unless the
                    // delay has already passed, so once a preview shows, moving across thumbnails
                    // swaps it at once.
                    if(Vector2.SqrMagnitude(Input.mousePosition - lastMP) > 2) {
                        lastMP = Input.mousePosition;
                        if(mousetime < mouseDelay)
                            mousetime = 0;

                     } else mousetime += Time.deltaTime;
                     // With the default 0.5 s delay, the cursor must rest about half a second on a
                     // thumbnail before the preview appears.
                     if(mousetime < mouseDelay) return;

                    PRES_Material mat = (PRES_Material)hit.transform.renderer.sharedMaterial;

                    ((PRES_Material)imgPreview.renderer.sharedMaterial).TransferPropertiesFrom(mat);
                    imgPreview.renderer.enabled = true;
                    previewBgr.renderer.enabled = true;

                    // Image planes are scaled (aspect, 1, 1), so x over z gives the aspect ratio;
                    // a 2:1 thumbnail gets a preview scaled 0.4 by 0.2.
                    float aspect = hit.collider.transform.localScale.x / 
                                   hit.collider.transform.localScale.z;

                    imgPreview.transform.localScale = new Vector3(aspect * 0.2f, 1f, 0.2f);
                    // Moving back onto a thumbnail cancels a pending hide; the string form matches
                    // how hidePrevImg is started.
                    base.StopCoroutine("hidePrevImg");
                } else {
                    if(imgPreview.renderer.enabled) {
                        // Any other layer 9 object starts a delayed hide while the preview is
                        // showing.
                        base.StartCoroutine("hidePrevImg");
                    }
                }
           
            }
		}

	}
    /// <summary>
    /// Hides the preview a quarter second after the cursor leaves, then after another half second
    /// zeroes the timer, so the next thumbnail waits the full delay again.
    /// </summary>
    IEnumerator hidePrevImg() {
        yield return new WaitForSeconds(0.25f);
        yield return new WaitForEndOfFrame();

        imgPreview.renderer.enabled = false;
        previewBgr.renderer.enabled = false;

        yield return new WaitForSeconds(0.5f);
        mousetime = 0;
    }
    /// <summary>
    /// Maps the hit's texture coordinate to a pixel by scaling and truncating: on the 16 by 16
    /// colour plane, (0.5, 0.2) reads pixel (8, 3). textureCoord needs a mesh collider, which the
    /// plane primitive has.
    /// </summary>
    Color getPixColorFromHit(RaycastHit hit) {

        Texture2D tex = (hit.transform.renderer.sharedMaterial.mainTexture as Texture2D);
        pixelUV = hit.textureCoord;
        pixelUV.x *= tex.width;
        pixelUV.y *= tex.height;
        return tex.GetPixel((int)pixelUV.x, (int)pixelUV.y);

    }
    /// <summary>
    /// The first call fills a 4 by 4 table with 16 hues from the same stops, laid out row by row
    /// from the bottom left; later calls set only the cell under txCoord, so (0.6, 0.3) changes
    /// cell (2, 1).
    /// </summary>
    public Texture2D setColorTable(Vector4 c, Vector2 txCoord) {

            if(ColorTableTex == null) {
                ColorTableTex = new Texture2D(4 ,4, TextureFormat.RGB24, false);
                ColorTableTex.filterMode = FilterMode.Point;
                Color[] cp = new Color[(ColorTableTex.width * ColorTableTex.height)];
                for(int i = 0; i < cp.Length; i++) {
                    float tmp = (float)i / (float)cp.Length*6f;
                    cp[i] = Vector4.Lerp(maincolors[(int)Mathf.Floor(tmp)], maincolors[(int)Mathf.Ceil(tmp)], tmp % 1f);
                }
                ColorTableTex.SetPixels(cp);
            } else {
                ColorTableTex.SetPixel(
                   (int)(txCoord.x * ColorTableTex.width),
                   (int)(txCoord.y * ColorTableTex.height),
                   c);
            }
            ColorTableTex.Apply();
            return ColorTableTex;
            

    }
    /// <summary>
    /// Needs the table that Start builds.
    /// </summary>
    public Color[] getColorTable() {
        return ColorTableTex.GetPixels();
    }
    /// <summary>
    /// Replaces every cell at once; the array must hold 16 colours for the 4 by 4 table.
    /// </summary>
    public void setColorTable(Color[] cc) {
        ColorTableTex.SetPixels(cc);
        ColorTableTex.Apply();
    }
    /// <summary>
    /// Sets drag, cube visibility, moveTrans and GUI state together; passing null stops all
    /// movement and turns the GUI off.
    /// </summary>
    protected void isDrag(GameObject b) {
        drag = (b == dragCube);
        dragCube.GetComponentInChildren(typeof(Renderer)).renderer.enabled = drag;
        moveTrans = b;
        zentrale.guiActive(b != null);
    }
    /// <summary>
    /// Spaces the three silent file dialog calls and the row setup one frame apart, then makes row
    /// 1, the user image row, active with an empty folder.
    /// </summary>
    IEnumerator createImgPlanes() {
        yield return new WaitForEndOfFrame();

        zentrale.filedialog("§silentMode§", 9);
        yield return new WaitForEndOfFrame();

        zentrale.filedialog("§silentMode§", 8);
        yield return new WaitForEndOfFrame();

        zentrale.filedialog("§silentMode§", 7);
        yield return new WaitForEndOfFrame();

        
        zentrale.getMenue().makeInvisible(false);
        setImgageRow(1, "", false);
    }
    /// <summary>
    /// Every row is rebuilt, each by its own coroutine; only the chosen row gets the folder, and
    /// the others get an empty one.
    /// </summary>
    public void setImgageRow(int row, string folder, bool subdir) {
        activeImgRowInd = row;
        for(int i = 0; i < imgRows.Length; i++) {
            
            if(i == row) {
                StartCoroutine(imgRows[i].createImgPlanes(folder, subdir));
            } else {
                StartCoroutine(imgRows[i].createImgPlanes("", subdir));
            }
        }
    }
    /// <summary>
    /// Bin images go to the user image row, internal materials to the material row and internal
    /// textures to the texture row.
    /// </summary>
    internal object addTextureFromBin(object tex) {

        return userImageRow.addItem(tex);

    }
    internal void removeTexturesFromBin() {
        userImageRow.removeInterntextures();
    }
    internal void addInternMaterial(PRES_Material pm) {
        internMaterialRow.addItem(pm);
    }
    internal void addInternTexture(PRES_Texture2D pm) {
        userTextureRow.addItem(pm);
    }
    /// <summary>
    /// Example: val 20 on a 1000 pixel screen gives a factor of 0.2. The drag cube is flattened to
    /// 0.001 in depth, and each press rescales it for the dragged item.
    /// </summary>
    internal void setImgSize(float val) {
        screenSizeFactor = 10f * val / Screen.height; //  damit der Schieberegler in der Mitte liegt
        imgScale.transform.localScale = new Vector3(screenSizeFactor, screenSizeFactor, 1f);
        dragCube.transform.localScale = new Vector3(screenSizeFactor / 2f, screenSizeFactor / 2f, 0.001f);
    }
    /// <summary>
    /// Lays active symbols out leftwards from 0, each taking its full width plus a 0.25 gap:
    /// extents of 1 then 0.5 put the first at 0 and the second at -2.25, leaving x at -3.5.
    /// Inactive symbols keep their place but still get setRenderTex.
    /// </summary>
    public void updatePositionsFromPO(SortedList<string, APresenterObject> list) {


        float x = 0f;
        List<PresenterSymbol> allPS = new List<PresenterSymbol>();
        symbolCollection.transform.localPosition = Vector3.zero;
        foreach(APresenterObject ap in list.Values) {
            PresenterSymbol px = ap.getSymbol();
            if(px) allPS.Add(px);
            if(!px || !px.isActive) continue;

            px.transform.localPosition = new Vector3(x, 0, 0);
            float wid = px.bounds.extents.x;
            x -= (wid * 2 + 0.25f);
        }

        prevCam.transform.localPosition = new Vector3(0, 2f, -5f);
        
        
        symbolCollection.transform.localPosition = Vector3.zero;
        foreach(PresenterSymbol px in allPS) {

             px.setRenderTex();

         }
    }
     /// <summary>
     /// Shows the symbol strip only while LOD is in use, switches the preview camera with b, and
     /// turns the GUI off when disabling.
     /// </summary>
     public void enable(bool b) {
         symbolBlende.active = Zentrale.lodInUse;
         isEnabled = b; 
		if(zentrale.getprevcam()) zentrale.getprevcam().enabled = b;
		if(!b)zentrale.guiActive(false);
     }
}
