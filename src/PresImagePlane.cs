    /*
     * A row thumbnail that shows an image file or texture on a plane, or a material on a sphere.
     * The constructor runs the virtual initializeTexture before initializePlane, and whether
     * initializeTexture already set material decides whether a plane or a sphere is built. Image
     * planes are scaled to the texture's aspect ratio; without a texture the plane gets a fixed
     * fallback scale.
     */
    using UnityEngine;
    using System.IO;
using System;

public class PresImagePlane : GameObject, IPresRowable {

    public DateTime imgLastWriteTime;

    protected PRES_Material material;
    private PRES_Texture2D texture;
    private float xsize;
    public PresImagePlane(GameObject parent, object imgFile):base("ImgPlane", 
                                                                typeof(MeshRenderer), typeof(MeshFilter), typeof(MeshCollider)) {

        initializeTexture(imgFile);

        initializePlane(parent.transform);

        if(texture != null) {
            material.mainTexture = texture;

            xsize = texture.ImgAspectRatio;
            transform.localScale = new Vector3(XSize, 1, 1);
        } else {
            transform.localScale = new Vector3(10, 0.5f, 10);
        }
    }
    protected virtual void initializeTexture(object imgFile) {

        // For a path, the first matching user folder prefix in this order picks the image type,
        // defaulting to TEXTURE; arguments other than a string or a PRES_Texture2D leave texture
        // null.
        if(imgFile.GetType().Equals(typeof(string))) {

           
            string imagesPath = (string)imgFile;
            PRES_Texture2D.ImageType it = PRES_Texture2D.ImageType.TEXTURE;

            if(imagesPath.StartsWith(Zentrale.UserCutOffPath)) it = PRES_Texture2D.ImageType.CUTOFF;
            else if(imagesPath.StartsWith(Zentrale.UserPanoImgPath)) it = PRES_Texture2D.ImageType.PANO;
            else if(imagesPath.StartsWith(Zentrale.UserMovedImgPath)) it = PRES_Texture2D.ImageType.MOVED;
            else if(imagesPath.StartsWith(Zentrale.UserSkyboxPath)) it = PRES_Texture2D.ImageType.SKYBOX;
            else if(imagesPath.StartsWith(Zentrale.UserImagePath)) it = PRES_Texture2D.ImageType.IMAGE;

            texture = new PRES_Texture2D(imagesPath, 512, it);
            name = imagesPath;
            // The name holds the path, so the file's write time is read from it, and reloadImg
            // reloads from it.
            imgLastWriteTime = File.GetLastWriteTime(name);



        } else if(imgFile.GetType().Equals(typeof(PRES_Texture2D))) {
            texture = imgFile as PRES_Texture2D;
            name = texture.name;
            imgLastWriteTime = texture.imgLastWriteTime;
        }

  

    }
    protected virtual void initializePlane(Transform parent) {
        AddComponent<MB_showNameOnOver>();
        transform.parent = parent;
        MeshFilter mf = GetComponent<MeshFilter>();
		GameObject tempObject;
		
        // Only a subclass that set the material beforehand reaches the else branch, which relabels
        // it as a material and uses the sphere mesh.
        if(material == null) {
            material = new PRES_Material(Shader.Find("VertexLit"), PRES_Material.PresenterMaterialTyp.IMAGE);
			tempObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
            transform.Rotate(90, 180, 0);
        } else {
            material.MaterialType = PRES_Material.PresenterMaterialTyp.MATERIAL;
			tempObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			transform.Rotate(90, 180, 0);			
        }

        // The mesh comes from a temporary primitive that is then destroyed; the collider shares
        // the mesh, so rays hit the visible shape.
        mf.sharedMesh = tempObject.GetComponent<MeshFilter>().sharedMesh;
        GetComponent<MeshCollider>().sharedMesh = mf.sharedMesh;
        GameObject.DestroyImmediate(tempObject, true);
        renderer.sharedMaterial = material;
        this.layer = LayerMask.NameToLayer("prev_nonHit");
        this.tag = "imgPlane";
    }
    /// <summary>
    /// Needs a texture, so only image planes can reload; the width follows the new aspect ratio.
    /// </summary>
    internal void reloadImg() {
        texture.replaceContent(name);
        
        // kein problem weil nur der user die Grösse ändern darf
        xsize = texture.ImgAspectRatio;
        transform.localScale = new Vector3(XSize, 1, 1);
    }
    public float XSize {
        get {
            return xsize;
        }
    }
    public float XPosition {
        get {
            return transform.localPosition.x;
        }
        set {
            transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
        }
    }
    public Transform getTransform() {
        return this.transform;
    }
    public override string ToString() {
        return this.name;
    }
    public virtual string getName() {
        return this.name;
    }
    public virtual string getDesciption() {
        
        return Path.GetFileNameWithoutExtension(this.name);
    }
    public bool visible {
        get { return base.active; }
        set { base.active = value; }
    }
    public bool getTextureFromBin() {
        // A material plane has no texture.
        return texture != null && texture.fromBinfile;
    }
    public bool getUsed() {
        // A texture counts as used when its use count is above zero or its name ends with the
        // internal marker; material planes never count.
        return texture != null && (texture.UsedCount > 0 || texture.name.EndsWith("§internal§"));
    }
    public void destroy() {
        Debug.Log("DESTROYED  " + name);
        // The material's texture is destroyed before the object itself.
        GameObject.DestroyImmediate(this.renderer.sharedMaterial.mainTexture, true);
        GameObject.DestroyImmediate(this, true); 
    }

    internal object getTexture() {
        return texture;
    }
}
