/*
 * Wraps a Unity Texture2D that is loaded from an image file, copied from another texture or
 * restored from a byte blob, then scaled to power-of-two sizes and given an alpha mode. Disk loads
 * go through downloadImg, which keeps the raw file bytes and the aspect ratio and then calls
 * resizeToPoT_alpha. That method resamples bilinearly when needed and finally picks the alpha mode
 * through getAlphaType, which may rewrite pixels via setAlpha and setAlphaRahmen. getData and
 * setData write and read the same field order, so they must change together. Markers in the file
 * name such as NO_ALPHA, DO_ALPHA, DO_REPEAT and NO_REPEAT steer wrap mode and alpha handling.
 */
using System;
using System.IO;
using UnityEngine;
public class PRES_Texture2D : Texture2D
{
    /// <summary>
    /// Set by setData; getAlphaType then reapplies the stored alpha mode instead of detecting one
    /// from the pixels.
    /// </summary>
    public bool fromBinfile = false;
    public bool originalFileExist = false;
    [SerializeField]
    public DateTime imgLastWriteTime = DateTime.MinValue;

    /// <summary>
    /// Set only when downloadImg finds the file; getData stores its write time and length so
    /// setData can later tell whether the file on disk changed.
    /// </summary>
    public FileInfo fiOrig;
    public enum ImageType { NONE=0, TEXTURE=1, IMAGE=2, CUTOFF=3, PANO=4, MOVED=5, SKYBOX=6};
    public ImageType currentImageType = ImageType.TEXTURE;
	
    public enum AlphaType { NONE=0,  FROM_ORIGINAL=1, OUTLINE=2, FROMPIXEL_HARD=3,FROMPIXEL_SOFT=4 };
    public AlphaType currentAlphaType;

    /// <summary>
    /// Written as the first byte by getData; setData reads the extra file ticks and length only
    /// when this byte is above 1.
    /// </summary>
    byte classVersion = 2;
    bool isCompressed = false;
    bool hasMipmap = false;
    bool hasAlpha = false;
	
    private float imgAspectRatio = 1f;
    private string fileName = "NONE";
    private int maxSize=512;
    /// <summary>
    /// Raw bytes of the loaded or restored image file; when non-empty, getData stores them instead
    /// of re-encoding the resized texture to PNG.
    /// </summary>
    byte[] imgDataBytes=new byte[0];
    TextureFormat currFormat = TextureFormat.ARGB32;
    /// <summary>
    /// Only a value of 1 makes getData and setData carry image bytes and file metadata.
    /// </summary>
    int imgageCount = 1;

    int usedCount = 0;

    public PRES_TextureEventHandler textureChanged;
    public delegate void PRES_TextureEventHandler(object sender, PRES_TextureEventArgs te);
    public class PRES_TextureEventArgs : EventArgs {
        public string name;
        public int type;
        public PRES_TextureEventArgs( string name, int type){
            this.name = name;
            this.type = type;
        } 
    };

    public PRES_Texture2D( bool compressed, bool mipmap) : base( 4,4, compressed? TextureFormat.DXT1 : TextureFormat.RGB24, mipmap ) {
        setQuality(1);
        isCompressed = compressed;
        hasMipmap = mipmap;
    }	

    /// <summary>
    /// Builds a 4x4 opaque white placeholder.
    /// </summary>
    public PRES_Texture2D() : base( 4,4, TextureFormat.ARGB32, false )
    {
        name = "prestexture";
        Color[] colarray = new Color[(4*4)];
        for (int i=0; i < colarray.Length; i++) colarray[i] = Color.white;
        SetPixels( colarray );
        Apply();
    }
	
    /// <summary>
    /// Copies the source pixels at the same size and keeps its aspect ratio; no resizing or alpha
    /// detection is done here.
    /// </summary>
    public PRES_Texture2D(Texture2D tex, bool mipmap) : base(tex.width, tex.height, TextureFormat.ARGB32, mipmap) {
        fileName = tex.name;
        name = tex.name;
        Color[] colarray = tex.GetPixels();
        SetPixels( colarray );
        Apply();
        imgAspectRatio = ((float) tex.width) / ((float)tex.height);

    }
    public PRES_Texture2D( string filename, int size, ImageType type ) : base( 4,4, TextureFormat.ARGB32, true)
    {
        maxSize = size;
        fileName = filename;
        name = filename;
        currentImageType = type;
        // Because && binds tighter than ||, this clamps IMAGE or CUTOFF textures unless the name
        // has DO_REPEAT, and clamps any texture whose name has NO_REPEAT; both branches keep
        // mipmaps on.
        if ((type.Equals(ImageType.IMAGE) || type.Equals(ImageType.CUTOFF))&& !fileName.Contains("DO_REPEAT") || fileName.Contains("NO_REPEAT")){
            wrapMode = TextureWrapMode.Clamp;
            hasMipmap = true;
        }else{
            wrapMode = TextureWrapMode.Repeat;
            hasMipmap = true;
        }
        // If the file does not exist, the texture stays the 4x4 placeholder from the base
        // constructor.
        downloadImg(filename);
    }
    public float ImgAspectRatio {
        get { return imgAspectRatio; }
        set { imgAspectRatio = value; }
    }
    public bool HasMipmap {
        get { return hasMipmap; }
    }

    public int UsedCount
    {
        get { return usedCount; }
        set
        {
            // Besides storing the count, registers this texture with the preview behaviour; when
            // that returns a plane, its texture's counter field is raised directly, so this setter
            // is not re-entered.
            usedCount = value;
            if (Zentrale.getInstance().getPreviewBehaviour() != null)
            {
                object obj = Zentrale.getInstance().getPreviewBehaviour().addTextureFromBin(this);
                if (obj != null)
                {
                    PRES_Texture2D p = (PRES_Texture2D)((PresImagePlane)obj).getTexture();
                    p.usedCount++;
                }
            }
        }
    }

    //********************************************
    public void setQuality(int q) {
        // 0 gives bilinear filtering with no anisotropy, 1 gives trilinear with level 5, and any
        // other value gives trilinear with level 9.
        switch(q){
        case 0:
            anisoLevel = 0;
            filterMode = FilterMode.Bilinear;
            break;
        case 1:
            anisoLevel = 5;
            filterMode = FilterMode.Trilinear;
            break;
        default: 
            anisoLevel =9;
            filterMode = FilterMode.Trilinear;
            break;
        }
    }
    public void setTexProps( TextureFormat format, bool mipmap ) {
        hasMipmap = mipmap;
        // Resize discards the pixel contents, so the image is encoded to PNG first and loaded back
        // after the format change.
        byte[] imageData = EncodeToPNG();
        Resize(this.width, this.height, format, mipmap);
        LoadImage(imageData);
    }
    private void toARGB() {
        byte[] imageData = EncodeToPNG();
        Resize(this.width, this.height, TextureFormat.ARGB32, hasMipmap);
        LoadImage(imageData);
    }

    //********************************************

    internal byte[] getData(){
        // Layout: version byte, name, mipmap flag, image count, then for a single image the byte
        // length, image bytes, file ticks and file length, then wrap mode, alpha type, image type
        // and aspect ratio; setData reads it back in this order.
        System.IO.Stream newStream = new System.IO.MemoryStream();
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter( newStream);
        writer.Write(classVersion);
        writer.Write(name);
        writer.Write(hasMipmap);
        writer.Write(imgageCount);
        if (imgageCount == 1)
        {
            long lastWriteTicks = 0, fileLength = 0;
            // Without a readable original file, zeros are stored, which can never match a real
            // file's ticks in setData.
            if (fiOrig != null && fiOrig.Exists)
            {
                lastWriteTicks = fiOrig.LastWriteTime.Ticks;
                fileLength = fiOrig.Length;
            }
            byte[] encodedImageData;
            if (imgDataBytes.Length > 0) encodedImageData = imgDataBytes;
            else encodedImageData = EncodeToPNG();
            writer.Write(encodedImageData.Length);
            writer.Write(encodedImageData);
            writer.Write(lastWriteTicks);
            writer.Write(fileLength);
        }
        LoadTextFile.writeUnityObject(writer, wrapMode);
        LoadTextFile.writeUnityObject(writer, currentAlphaType);
        LoadTextFile.writeUnityObject(writer, currentImageType);
        writer.Write(imgAspectRatio);
        byte[] data = new byte[(int)newStream.Length];
        // The writer has left the position at the end, so it is rewound before copying the whole
        // stream out.
        writer.BaseStream.Position = 0;
        writer.BaseStream.Read(data, 0, (int)newStream.Length);
        writer.Close();
        return data;
    }
    internal void setData( byte[] data ){
        System.IO.Stream newStream = new System.IO.MemoryStream();
        newStream.Write(data, 0, data.Length);
        System.IO.BinaryReader reader = new BinaryReader( newStream );
        reader.BaseStream.Position = 0;
        byte newVersion = reader.ReadByte();
        name = reader.ReadString();
        fromBinfile = true;
        hasMipmap = reader.ReadBoolean();
        imgageCount = reader.ReadInt32();
        bool reload = false;

        if ( imgageCount == 1)
        {
            int encodedDataLength = reader.ReadInt32();
            imgDataBytes = reader.ReadBytes(encodedDataLength);
            // The stored image is shown at once, even if an unchanged file on disk is reloaded
            // later.
            LoadImage(imgDataBytes);
            if (newVersion > 1)
            {
                Int64 lastWriteTicks = reader.ReadInt64();
                Int64 fileLength = reader.ReadInt64();
                if (!Zentrale.isWeb)
                {
                    FileInfo fi = new FileInfo(name);
                    // Only an unchanged file on disk is reloaded, once the stored image type is
                    // read below; otherwise the name gets a time suffix and the internal marker,
                    // so it is not taken for that file.
                    if (fi.Exists && fi.LastWriteTime.Ticks == lastWriteTicks && fileLength == fi.Length)
                    {
                        reload = true;
                    }
                    else
                    {
                        // The suffix is added only once, so restoring the same blob again does not
                        // stack suffixes.
                        if (!name.EndsWith("§internal§")) name += "&" + Time.realtimeSinceStartup + "§internal§";
                    }
                }
                // Keeps the file-name markers checked by the alpha and wrap logic in step with the
                // restored name; version 1 data leaves fileName unchanged.
                fileName = name;
            }

        }
        wrapMode = (TextureWrapMode)LoadTextFile.readUnityObject(reader, typeof(TextureWrapMode));
        currentAlphaType = (AlphaType)LoadTextFile.readUnityObject(reader, typeof(AlphaType));
        currentImageType = (ImageType)LoadTextFile.readUnityObject(reader, typeof(ImageType));

        imgAspectRatio = reader.ReadSingle();
        newStream.Close();
        newStream.Dispose();
        // Rescaling here also reapplies the stored alpha mode, because fromBinfile is set;
        // downloadImg rescales a reloaded file the same way.
        if (reload) downloadImg(name);
        else resizeToPoT_alpha(512,1,hasMipmap);
    }
    private void downloadImg(string filename){

        if (System.IO.File.Exists(filename))
        {
            fiOrig = new System.IO.FileInfo(filename);
            imgLastWriteTime = fiOrig.LastWriteTime;
            name = filename;
            imgDataBytes = System.IO.File.ReadAllBytes(filename);
            LoadImage(imgDataBytes);
            // Taken from the file's own dimensions before resizing, so resizeToPoT_alpha can keep
            // the original proportions.
            imgAspectRatio = ((float)width) / height;
            resizeToPoT_alpha(maxSize,1,hasMipmap); // this will update the texture in memory
            setQuality(1);
        }
    }

    public void replaceContent(string filename) {
        downloadImg(filename);

    }
    private void resizeToPoT_alpha(int max, int algo, bool mipmap) {
        // Compressed and other formats return early, leaving both size and alpha mode untouched.
        if (format != TextureFormat.RGB24 && format != TextureFormat.ARGB32) return;
        // n & (n-1) is zero only for powers of two, e.g. 300 & 299 = 296, so a 300-pixel side
        // triggers resampling.
        if ((height & (height-1)) != 0 || (width & (width-1)) != 0 || width>max || height > max) {
            // Very wide images (aspect above 4) and panoramas get up to 2048 so they keep detail
            // along the long side.
            if (!(imgAspectRatio <= 4.0f) || currentImageType==ImageType.PANO)max = 2048;

            if (width>max || height > max) Debug.Log("rescaleTexture "+ name+ "  "+ (System.Math.Max(width, height)));
            // Example: 1000x250 with max 512 gives 512 and 256; the aspect ratio of 4 then sets
            // the width to the closest power of two to 256*4 = 1024, capped at 512, giving
            // 512x256.
            int nwidth = Mathf.Min(max, Mathf.ClosestPowerOfTwo(width));
            int nheight = Mathf.Min(max, Mathf.ClosestPowerOfTwo(height));
            if (imgAspectRatio > 1.0f) {
                nwidth = Mathf.Min(max, Mathf.ClosestPowerOfTwo(Mathf.RoundToInt(nheight * imgAspectRatio)));
            } else {
                nheight = Mathf.Min(max, Mathf.ClosestPowerOfTwo(Mathf.RoundToInt(nwidth * (1.0f/imgAspectRatio))));
            }
            // A copy keeps the old pixels readable, because Resize below throws away this
            // texture's contents.
            Texture2D tex = (Texture2D)Instantiate(this, Vector3.zero, Quaternion.identity);
            Resize(nwidth, nheight, TextureFormat.ARGB32, hasMipmap);
            switch (algo) {
            case 1: 
                Color bl, br, tl, tr;
                float xpos, ypos, h, y, s, t, uRatio, vRatio, red, green, blue, alpha;
                int bi, bj, ti, tj;
                // width and height are already the new size here, so these ratios map each target
                // pixel back into the source; 1000 to 512 gives about 1.953.
                uRatio = tex.width / (float)width;
                vRatio = tex.height / (float)height;
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        ti = (int)Mathf.Floor(i * uRatio);
                        tj   = (int)Mathf.Floor(j * vRatio);
                        // The right and upper neighbours are clamped to the last row or column so
                        // sampling never leaves the source.
                        bi = ti + 1;
                        if (bi >= tex.width) bi = ti;
                        bj = tj + 1;
                        if (bj >= tex.height) bj = tj;
                        // Fractional offsets weight the four neighbours; e.g. i = 1 with ratio
                        // 1.953 gives ti = 1 and xpos of about 0.953, so the right neighbour
                        // dominates.
                        xpos = i*uRatio - ti;
                        ypos = j*vRatio - tj;
                        h = 1.0f - xpos;
                        y = 1.0f - ypos;
                        bl = tex.GetPixel(ti,tj);
                        br = tex.GetPixel(bi,tj);
                        tl = tex.GetPixel(ti,bj);
                        tr = tex.GetPixel(bi,bj);
                        s  = (h * bl.b + xpos * br.b);
                        t  = (h * tl.b + xpos * tr.b);
                        blue = (y * s + ypos * t);
                        s  = (h * bl.g + xpos * br.g);
                        t  = (h * tl.g + xpos * tr.g);
                        green = (y * s + ypos * t);
                        s  = (h * bl.r + xpos * br.r);
                        t  = (h * tl.r + xpos * tr.r);
                        red = (y * s + ypos * t);
                        s  = (h * bl.a + xpos * br.a);
                        t  = (h * tl.a + xpos * tr.a);
                        alpha = (y * s + ypos * t);
                        SetPixel( i, j, new Color(red, green, blue, alpha));
                    }
                }
                // Rebuilds the mip levels from the resampled base level.
                Apply(true);
                break;
            default: Debug.Log("not implemented");break;
            }
            // The temporary copy is destroyed along with its asset data.
            UnityEngine.Object.DestroyImmediate(tex, true );
        } else {
            // Already a power of two within the limit: the size is kept, and the format and mipmap
            // setting are reapplied through the PNG round trip.
            setTexProps( format, mipmap );
        }
        // Alpha is classified after resizing, so any pixel edits land on the final size and mip
        // levels.
        currentAlphaType = getAlphaType();
    }

    private AlphaType getAlphaType () {
        // Restored textures skip detection and only re-run the pixel edit that matches the stored
        // mode.
        if (fromBinfile ){
            if (currentAlphaType.Equals(AlphaType.OUTLINE)){
                setAlphaRahmen();	
            } else	if (currentAlphaType.Equals(AlphaType.FROMPIXEL_HARD)){
                setAlpha();
            }
            return currentAlphaType;
        }else{
            // Any pixel that is not fully opaque means the file carries its own alpha, unless the
            // name has NO_ALPHA.
            if (!fileName.Contains("NO_ALPHA")) {
                Color[] cols = GetPixels();
                for (int i = 0; i < cols.Length; i++) {
                    if (cols[i].a != 1) return AlphaType.FROM_ORIGINAL;
                }
            } 
            if ((currentImageType.Equals (ImageType.TEXTURE)&& !fileName.Contains("DO_ALPHA")&& !fileName.Contains("NO_REPEAT") )||
                (currentImageType.Equals (ImageType.SKYBOX))){
                return AlphaType.NONE;
            }
            if ((currentImageType.Equals (ImageType.MOVED)&& fileName.Contains("NO_ALPHA") )){ 
                return AlphaType.NONE;
            } 
            else { 
                return setAlpha();
            }
        }
    }

    /// <summary>
    /// Chooses between keying out a uniform background colour and only clearing the border. The
    /// reference colour is the first pixel of the top row (Unity rows start at the bottom), and the
    /// background counts as uniform only if the whole top row equals it.
    /// </summary>
    private AlphaType setAlpha() {
        int x=0,y;
        Vector4 col, cxl;

        col = (Vector4)GetPixel(0,height-1);
        bool edgeIsColor = true;
        if (currentImageType.Equals( ImageType.IMAGE )&& fileName.Contains("NO_ALPHA") ){
            edgeIsColor = false;
        } else {
            if (currentImageType.Equals( ImageType.TEXTURE )){
                edgeIsColor = false;
            } else {
                Color[] cols = GetPixels(0, height-1, width, 1);
                for (int i = 0; i < cols.Length; i++) {
                    if (((Vector4)cols[i]) != col) {
                        edgeIsColor = false;
                    }
                }
            }
        }
        if (edgeIsColor ) {
            for (int k = 0; k < mipmapCount; k++) {
                Color[] cols = GetPixels(k);
                for (y = 0;y<cols.Length;y++) {
                    cxl = (Vector4)cols[y];
                    // Colours are compared as RGBA vectors: within 20 degrees in direction and 0.4
                    // in length, alpha becomes the length difference over 0.4, so an exact match
                    // becomes fully transparent and a difference of 0.2 gives alpha 0.5.
                    if (Mathf.Abs(Vector3.Angle(((Vector4)cols[y]).normalized, col.normalized))<20.0f )
                    {
                        if (Mathf.Abs(((Vector4)cols[y]).magnitude - col.magnitude) < 0.4f) cols[y].a = (Mathf.Abs(((Vector4)cols[y]).magnitude - col.magnitude)) / 0.4f;
                    }
                }
                SetPixels(cols, k);
            }
            // Apply(true) rebuilds the mip levels from the base level after the edits.
            Apply(true);
        }else if (fileName.Contains("NO_ALPHA") ){
            for (int k = 0; k < mipmapCount; k++) {
                Color[] cols = GetPixels(k);
                for (x = 0;x<cols.Length;x++) {
                    cols[x].a = 1.0f;
                }
                SetPixels(cols, k);
            }
            Apply(true);
        }
        // The border is cleared unless the image is a panorama or the name asks for repeating.
        if (!currentImageType.Equals(ImageType.PANO ) && !fileName.Contains("DO_REPEAT")){
            setAlphaRahmen();
        }
		
        if (edgeIsColor){
            return AlphaType.FROMPIXEL_HARD;
        }else{
            return AlphaType.OUTLINE;
        }
    }

    /// <summary>
    /// Paints the outermost rows and columns of each mip level white, transparent unless the type
    /// is TEXTURE, so clamped images fade at their edges.
    /// </summary>
    private void setAlphaRahmen() {
        {
            Color[] colorBlock;
			
            for( int i = 0 ; i < mipmapCount; ++i){
                // Each level's size is the base size shifted by the level, floored at 1; e.g.
                // 512x256 at level 9 is 1x1.
                int mipHeight = Mathf.Max(1, height >> i);
                int mipWidth = Mathf.Max(1, width >> i);
                colorBlock = GetPixels(0, mipHeight-1, mipWidth, 1,  i);
                setColorPix( ref colorBlock );
                SetPixels(0, mipHeight -1, mipWidth, 1, colorBlock, i);
                colorBlock = GetPixels(0, 0, mipWidth, 1,  i);
                setColorPix( ref colorBlock );
                SetPixels(0, 0, mipWidth, 1, colorBlock, i);
                colorBlock = GetPixels(0, 0, 1, mipHeight,  i);
                setColorPix( ref colorBlock );
                SetPixels(0, 0, 1, mipHeight, colorBlock, i);
                colorBlock = GetPixels(mipWidth -1, 0, 1, mipHeight,  i);
                setColorPix( ref colorBlock );
                SetPixels(mipWidth -1, 0, 1, mipHeight, colorBlock, i);
				
            }
        }
        // Apply(false) keeps the per-level edits instead of regenerating mips from the base level.
        Apply(false);
    }
    private void setColorPix( ref Color[] cc) {
        for (int i =0;i<cc.Length; i++){
            cc[i]=Color.white;
            if (!this.currentImageType.Equals(ImageType.TEXTURE)) cc[i].a=0;
        }
    }

}
