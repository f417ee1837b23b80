/*
 * Loads and saves scene files. openFile looks at a file's text for a legacy marker and, depending
 * on the result, hands it to LegacyLLS, to the .bin beside it, or to openBin. writeBin writes the
 * shared presenter list po into a binary file whose header holds a table of section offsets; each
 * offset is filled in by seeking back when its section starts, and openBin and updateSymboleProps
 * read that table to seek to the sections. The readers share the binStream field: setBinStream
 * fills it, each reader clears it when done, so one load has to finish before another starts.
 * openBin builds objects from [DATA] through loadSymbols, which instantiates prefabs from asset
 * bundles cached in a shared dictionary, then applies textures, material properties and the colour
 * table; Zentrale.loadERROR is adjusted as stages end, and checkFileNew waits for a file change
 * before reloading the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;

/// <summary>
/// The fields below are set in Awake, so the coroutines here must not run before this component has
/// awakened.
/// </summary>
class LoadTextFile : MonoBehaviour {

    /// <summary>
    /// The prefab instance created last by loadSymbols; it is destroyed again right after its
    /// presenter object is built.
    /// </summary>
    GameObject go;
    FPSWalker walkScript;
    GameObject preview;
    Zentrale zentrale;
    /// <summary>
    /// Presenter objects keyed by object key, obtained from Zentrale; writers iterate it in sorted
    /// key order, and openBin clears it before a full load.
    /// </summary>
    SortedList<string,APresenterObject> po;
    /// <summary>
    /// Bundle cache keyed by the path from getSymbolPath, so a bundle is downloaded once while its
    /// path stays in this dictionary.
    /// </summary>
    SortedDictionary<string, AssetBundle> assetBundles;
    char pSep = Zentrale.pSep;
    /// <summary>
    /// Invariant culture so a header version like "2.10" parses with a dot whatever the system
    /// locale is.
    /// </summary>
    IFormatProvider nfi = System.Globalization.CultureInfo.InvariantCulture;
    /// <summary>
    /// Root of the symbol bundle paths: "Assets" in the editor, a relative "Data" folder in the
    /// Windows player, otherwise Application.dataPath.
    /// </summary>
    string dataFolder = (Application.isEditor? "Assets": (Application.platform == RuntimePlatform.WindowsPlayer? "Data" : Application.dataPath));
    /// <summary>
    /// Filled by setBinStream and cleared by openFile, openBin and updateSymboleProps when each has
    /// read it.
    /// </summary>
    MemoryStream binStream;

    // Initialisation
    void Awake() {
        // Caches the presenter list and the bundle dictionary from the Zentrale singleton for all
        // later loads and writes.
        zentrale = Zentrale.getInstance();
        po = zentrale.getPresenterList();
        assetBundles = zentrale.assetBundles;
        // Looked up by the exact GameObject name, so the scene must contain an object with that
        // name carrying an FPSWalker.
        walkScript = GameObject.Find("First Person Controller").GetComponent("FPSWalker") as FPSWalker;
    }

    
    ///////////////////////////    CHECK FOR FILE CHANGES
    ///////////////////////////

    public IEnumerator checkFileNew(string fileToCheck) {
        Debug.Log("checkFileNew begin " + fileToCheck + "  " +Time.timeSinceLevelLoad);
        // With loadERROR at 1 or below the coroutine waits for an actual write to the file; at
        // higher values it just waits two seconds and reloads.
        if(Zentrale.loadERROR <= 1) {
            FileInfo fi = new FileInfo(fileToCheck);
            // The write time seen at start; the loop below runs until a fresh reading differs from
            // it.
            DateTime lastWrite = fi.LastWriteTime;
            while (lastWrite == fi.LastWriteTime) {
                // A new FileInfo is made each pass because a FileInfo instance caches its
                // attributes after the first read and would never see the change.
                fi = new FileInfo(fileToCheck);
                // Polls about once per 1.1 s, so a change is noticed up to roughly a second late.
                yield return new WaitForSeconds(1.1f);
            }
            // A further 0.3 s pause after the change is seen, before the reload.
            yield return new WaitForSeconds(0.3f);
        }
        else yield return new WaitForSeconds(2.0f);
        Debug.Log("checkFileNew out " +Time.timeSinceLevelLoad);
        // Reached on both paths; reloading the scene starts the next load.
        zentrale.reloadScene();
    }


    /////////////////////////
    /// BIN HLS FILE
    /////////////////////////

    // Datei oeffnen
    public IEnumerator openFile(string filename, bool isUpdate) {
        // Awaited, since in web mode the download takes frames. A missing file leaves no stream
        // and nothing to load.
        yield return StartCoroutine(setBinStream( filename));
        if (binStream == null) yield break;
        // Waits one frame before the whole buffer is turned into text.
        yield return null;
        // The bytes are only sniffed for the legacy text marker.
        string checkScript = System.Text.Encoding.Default.GetString(binStream.ToArray());
        // The sniffed stream is released before openBin reads the .bin through setBinStream,
        // which replaces binStream. Clearing it leaves the field null for the next load.
        binStream.SetLength(0);
        binStream.Close();
        binStream.Dispose();
        binStream = null;
        // The marker means a legacy text script rather than a binary file.
        if(checkScript.Contains("<BEGIN.scenelist")) { 
            // Drops directory and extension, so "maps/hall.txt" becomes "hall" and the .bin is
            // then looked for under that bare name, relative to the working directory.
            string legacyFileName = System.IO.Path.GetFileNameWithoutExtension(filename);
            // The legacy reader is used only when no "hall.bin" exists; an existing .bin takes
            // precedence over the script.
            if(File.Exists(legacyFileName + ".bin") == false) {
                // If no LegacyLLS component is in the scene, the script is not loaded and only a
                // log line is written.
                LegacyLLS legacyLoader =  GameObject.FindObjectOfType(typeof(LegacyLLS)) as LegacyLLS;
                if(legacyLoader == null)
                    Debug.Log("legacyLoader = null");
                else {
                    yield return StartCoroutine(legacyLoader.readLegacyScript(legacyFileName, isUpdate));
                }
            }
            else {
                // When the .bin is used instead, an object with this name, if present, has its
                // floatSwitch set to true first.
                GameObject go = GameObject.Find("Notausgang");
                if (go)
                    go.GetComponent<floatSwitch>().setState(true);
                // openBin adds ".bin" to the bare name itself because the name does not end with
                // it.
                yield return StartCoroutine(openBin(legacyFileName, false, isUpdate));
            }
        }
        else
            yield return StartCoroutine(openBin(filename, false, isUpdate));

        // Every path that got a stream ends here, after the awaited load has finished.
        menuSkript.getInstance().teleportCharacter("");
    }

    /// <summary>
    /// Builds the regex on each call and returns true when the text has no "Z_", one word
    /// character, "D_GS" run; "Z_1D_GS" gives false, "Z_D_GS" gives true.
    /// </summary>
    static bool isZeltboden(string s) {
        Regex r = new Regex(@"Z_(\wD_GS)");
        return !r.IsMatch(s);
    }

    // Export symbols presenter bin
    // HEADER
    //     file id, version, licence line
    //     number of section positions
    //     (section position)*n
    //  SYMBOLE
    //      "[SYMBOLE]"
    //      numSymbols
    //      (String symbolPath)*n
    //  DATA
    //      "[DATA]"
    //      numSymbols
    //      (String symbolName, dim0, dim1,
    //       (Val)*dim0*dim1)*n
    //  SYMBOL_PROPS
    //      "[SYMBOL_PROPS]"
    //      numSymbols
    //      (String symbolName or "NULL",
    //       numMaterials,
    //       (rendererName, materialName, shader,
    //        colorChanged, (colorName, color)*,
    //        textureChanged, (textureFile, textureProperty, scale, offset)*)*m)*n
    //      numColors
    //      (color)*n
    //  TEXTURES
    //      "[TEXTURES]"
    //      numTextures
    //      (length, bytes, name)*n

    public string writeBin(string filename, bool styleExport) {
        Debug.Log("saveBin: " + filename + "  " + Time.timeSinceLevelLoad);
        // The licence file must exist and hold at least one line; its first line goes into the
        // third header string, which openBin checks by the "alsaRen Lic: " prefix.
        string[] s = File.ReadAllLines("presenter.license", Encoding.Default);
        string binFileName = filename + ".bin";
        // Five offset slots are reserved; slots 0 to 3 are overwritten below with the start of
        // [SYMBOLE], [DATA], [SYMBOL_PROPS] and [TEXTURES].
        long[] fPos = new long[5];
        long fSave = 0;
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        using (BinaryWriter binw = new BinaryWriter(File.Open(binFileName, FileMode.Create))) { 
            binw.Write("alsaRen binFile copyright:welbenia.de");
            binw.Write("version:2.10");
            string s1 = "alsaRen Lic: " + s[0];
            binw.Write(s1);
            // The slot count is written so readers know how many 8-byte offsets follow.
            binw.Write(fPos.Length);
            // Each slot first holds its own position as a placeholder and fPos[i] remembers where
            // it is; a long is always 8 bytes, so overwriting a slot later shifts nothing behind
            // it.
            for(int i=0; i<fPos.Length; i++) {
                fPos[i] = binw.BaseStream.Position;
                binw.Write(binw.BaseStream.Position);
            }

            // write symbol names
            fSave = binw.BaseStream.Position;
            // Same pattern for every section: note the current end, jump back to the slot, write
            // that end there, then jump forward to it and write the section.
            binw.BaseStream.Seek(fPos[0], SeekOrigin.Begin);
            binw.Write(fSave);
            binw.BaseStream.Seek(fSave, SeekOrigin.Begin);
            binw.Write("[SYMBOLE]");
            // The symbol count precedes the paths; paths come in po's sorted key order.
            binw.Write(po.Count);
            foreach(KeyValuePair<string,APresenterObject> entry in po) {
                string symbPath;
                // Turns the key into the bundle path that loadSymbols would load it from.
                getSymbolPath(entry.Key, out symbPath);
                binw.Write(symbPath);
            }


            // write datastructure of symbols
            fSave = binw.BaseStream.Position;
            // [DATA] holds the object placements; openBin rebuilds po from this section.
            binw.BaseStream.Seek(fPos[1], SeekOrigin.Begin);
            binw.Write(fSave);
            binw.BaseStream.Seek(fSave, SeekOrigin.Begin);
            binw.Write("[DATA]");
            binw.Write(po.Count);

            foreach (KeyValuePair<string, APresenterObject> entry in po) {
                float[][] data = entry.Value.getFloatArray();
                binw.Write(entry.Key);
                // Row count, then the width of row 0; the reader gives every row that width, so
                // all rows of one entry must be equally long and at least one row must exist.
                binw.Write(data.Length);
                binw.Write(data[0].Length);
                for (int dim0 = 0; dim0 < data.Length; dim0++) {
                    // Each row is written with its own length, so a row of another length would
                    // misalign everything read after it.
                    for (int dim1 = 0; dim1 < data[dim0].Length; dim1++) {
                        binw.Write(data[dim0][dim1]);
                    }
                }
            }

            // write symbole properties colortable
            fSave = binw.BaseStream.Position;
            // Material properties per object; the colour table is appended at the end of this
            // section.
            binw.BaseStream.Seek(fPos[2], SeekOrigin.Begin);
            binw.Write(fSave);
            binw.BaseStream.Seek(fSave, SeekOrigin.Begin);
            binw.Write("[SYMBOL_PROPS]");
            binw.Write(po.Count);
            foreach (KeyValuePair<string, APresenterObject> entry in po) {
                // Objects without a symbol write only "NULL", which the readers skip without
                // reading any material data.
                if (entry.Value.getSymbol() != null)
                    binw.Write(entry.Key);
                else { 
                    binw.Write("NULL");
                    continue;
                }

                PresenterSymbol.MaterialStruct[] ms = entry.Value.getSymbol().getMaterialStructs();
                // Material count, then per material: renderer name, material name, shader name,
                // colour mask with its entries, texture mask with its entries.
                binw.Write(ms.Length);

                for (int i = 0; i < ms.Length; i++) {
                    binw.Write(ms[i].rendererName);
                    PRES_Material m = ms[i].sharedMaterial;
                    binw.Write(m.name);
                    writeUnityObject(binw, m.shader);
                    // Bit j of the mask marks PRES_Material.UsedColorNames[j] as changed; mask 5
                    // (binary 101) writes the names and colours of entries 0 and 2.
                    int colorChanged = m.colorChanged;
                    binw.Write(colorChanged);
                    if(colorChanged > 0) {
                        for (int j = 0; j < PRES_Material.UsedColorNames.Length; j++) {
                            if ((colorChanged & 1) > 0) {
                                string colorName = PRES_Material.UsedColorNames[j];
                                binw.Write(colorName);
                                writeUnityObject(binw, m.GetColor(colorName));
                            }
                            // Shifting as the loop goes means any bits still set afterwards lie
                            // beyond the known colour names, which are logged below.
                            colorChanged >>= 1;
                        }
                        if (colorChanged > 0)
                            Debug.Log("ERROR::::::" + m.name + " materialChanged wrong::::");
                    }

                    // Same bit scheme for PRES_Material.TexturePropertyNames; each set bit yields
                    // exactly one entry, which the readers count bit by bit.
                    int texChanged = m.textureChanged;
                    binw.Write(texChanged);
                    if (texChanged > 0) {
                        for (int j = 0; j < PRES_Material.TexturePropertyNames.Length; j++) {
                            if ((texChanged & 1) > 0) {
                                string texName = PRES_Material.TexturePropertyNames[j];
                                // A set bit with no texture writes only "NULL", which tells the
                                // reader that no property name, scale or offset follow.
                                if (m.GetTexture(texName) != null) {
                                    if (m.GetTexture(texName).GetType() == typeof(PRES_Texture2D)) {
                                        PRES_Texture2D tex = (PRES_Texture2D)m.GetTexture(texName);
                                        string texFile = tex.name;
                                        // Each texture file name is collected once for [TEXTURES];
                                        // names with the "§internTex" prefix are left out, as
                                        // readers resolve them through ColorTable.getInternalTex.
                                        if (!textures.ContainsKey(texFile) && !texFile.StartsWith("§internTex"))
                                            textures.Add(texFile, tex);
                                        binw.Write(texFile);
                                    }
                                    else {
                                        // Textures that are not PRES_Texture2D get this fixed name
                                        // and no entry in [TEXTURES].
                                        binw.Write("internalPlayertexture");
                                    }
                                    binw.Write(texName);

                                    // Scale and offset are looked up by the bit index j, the same
                                    // index as the property name written above.
                                    writeUnityObject(binw, m.GetTextureScale(j));
                                    writeUnityObject(binw, m.GetTextureOffset(j));
                                }
                                else {
                                    binw.Write("NULL");
                                }
                            }
                            texChanged >>= 1;
                        }
                        if (texChanged > 0)
                            Debug.Log("ERROR::::::" + m.name + " textureChanged wrong::::");
                    }
                }
            }

            // The colour table is read back right after the last symbol entry, with no section ID
            // before it.
            Color[] colTable = zentrale.getPreviewBehaviour().getColorTable();
            binw.Write(colTable.Length);
            for(int i=0; i<colTable.Length; i++)
                writeUnityObject(binw, colTable[i]);

            // write external textures
            fSave = binw.BaseStream.Position;
            // [TEXTURES] is written last but sits in slot 3; the readers seek to it before reading
            // the properties.
            binw.BaseStream.Seek(fPos[3], SeekOrigin.Begin);
            binw.Write(fSave);
            binw.BaseStream.Seek(fSave, SeekOrigin.Begin);
            binw.Write("[TEXTURES]");
            binw.Write(textures.Count);          // # TEX

            foreach (KeyValuePair<string, Texture> entry in textures) {
                // Per texture: byte length, raw bytes, then the name, which is the order openBin
                // reads them in.
                byte[] bytes = ((PRES_Texture2D)entry.Value).getData();
                binw.Write(bytes.Length);
                binw.Write(bytes);
                binw.Write(entry.Key);
            }
        }
        Debug.Log("saveBin ready " +Time.timeSinceLevelLoad);
        // Returns the path of the written file, the given name plus ".bin".
        return binFileName;
    }


    /// <summary>
    /// Writes obj according to its runtime type, in the same field order readUnityObject reads:
    /// Color as r,g,b,a floats, vectors component by component, Shader by name, enums as their name
    /// strings; obj must not be null because GetType is called on it.
    /// </summary>
    public static void writeUnityObject(BinaryWriter binw, object obj) {
        Type type = obj.GetType();
        if (type.Equals(typeof(Color))) {
            binw.Write(((Color)obj).r);
            binw.Write(((Color)obj).g);
            binw.Write(((Color)obj).b);
            binw.Write(((Color)obj).a);
        }
        else if (type.Equals(typeof(Vector3))) {
            binw.Write(((Vector3)obj).x);
            binw.Write(((Vector3)obj).y);
            binw.Write(((Vector3)obj).z);
        }
        else if (type.Equals(typeof(Vector2))) {
            binw.Write(((Vector2)obj).x);
            binw.Write(((Vector2)obj).y);
        }
        else if (type.Equals(typeof(float))) {
            binw.Write((float)obj);
        }
        else if (type.Equals(typeof(string))) {
            binw.Write((string)obj);
        }
        else if (type.Equals(typeof(int))) {
            binw.Write((int)obj);
        }
        else if (type.Equals(typeof(bool))) {
            binw.Write((bool)obj);
        }
        else if (type.Equals(typeof(Shader))) {
            binw.Write(((Shader)obj).name);
        }
        else if (type.Equals(typeof(TextureWrapMode))) {
            binw.Write(System.Enum.GetName(typeof(TextureWrapMode), obj));
        }
        else if (type.Equals(typeof(PRES_Texture2D.AlphaType))) {
            binw.Write(System.Enum.GetName(typeof(PRES_Texture2D.AlphaType), obj));
        }
        else if (type.Equals(typeof(PRES_Texture2D.ImageType))) {
            binw.Write(System.Enum.GetName(typeof(PRES_Texture2D.ImageType), obj));
        }
        else { 
            Debug.Log("ACHTUNG::::::. " + type + " nicht definiert ::::::::::::::::::::::::::");
            // Unknown types write the string "NULL", which readUnityObject reads back through its
            // final string case.
            binw.Write("NULL");
        }
    }

    /// <summary>
    /// Reads one value of the given type in the same layout writeUnityObject uses; string and any
    /// unlisted type fall through to ReadString at the end.
    /// </summary>
    public static object readUnityObject(BinaryReader binr, Type type) {
        if (type.Equals(typeof(Color))) {
            Color rVal = new Color(binr.ReadSingle(), binr.ReadSingle(), binr.ReadSingle(), binr.ReadSingle());
            return rVal;
        }
        if (type == typeof(Vector3)) {
            Vector3 rVal = new Vector3(binr.ReadSingle(), binr.ReadSingle(), binr.ReadSingle());
            return rVal;
        }

        if (type.Equals(typeof(Vector2))) {
            Vector2 rVal = new Vector2( binr.ReadSingle(), binr.ReadSingle());
            return rVal;
        }

        if (type.Equals(typeof(float)))
            return binr.ReadSingle();
        if (type .Equals(typeof(int)))
            return binr.ReadInt32();
        if (type.Equals(typeof(bool)))
            return binr.ReadBoolean();
        if (type.Equals(typeof(Shader))) {
            // Shader names are tried as stored, then under "Presenter/", then replaced by the
            // default shader, so a missing shader never yields null.
            string n = binr.ReadString();
            if (Shader.Find(n) != null)
                return Shader.Find(n);
            else if (Shader.Find("Presenter/" + n) != null)
                return Shader.Find("Presenter/" + n);
            return PRES_Material.defaultShader;
        }
        if (type.Equals(typeof(TextureWrapMode)))
            return (TextureWrapMode)System.Enum.Parse(typeof(TextureWrapMode), binr.ReadString());
        if (type.Equals(typeof(PRES_Texture2D.AlphaType)))
            return (PRES_Texture2D.AlphaType) System.Enum.Parse(typeof(PRES_Texture2D.AlphaType), binr.ReadString());
        if (type.Equals(typeof(PRES_Texture2D.ImageType)))
            return (PRES_Texture2D.ImageType)System.Enum.Parse(typeof(PRES_Texture2D.ImageType), binr.ReadString());
        return binr.ReadString();
    }

    // Import neuer HLS bin
    public void openBin(string filename) {
        // Starts a full local load without waiting for it; callers continue before the scene is
        // built.
        StartCoroutine(openBin(filename, false));
    }

    /// <summary>
    /// Reads a scene's .bin: builds its objects from [DATA] through loadSymbols (in place when
    /// isUpdate), then its textures, material properties and colour table.
    /// </summary>
    public IEnumerator openBin(string filename, bool web, bool isUpdate = false) {
        // A player's scene is named with its ".bin" already.
        string binFileName = (web || filename.ToLower().EndsWith(".bin") ? filename : filename + ".bin");

        // Awaited because a web download spans frames.
        yield return StartCoroutine(setBinStream(binFileName));
        if (binStream == null) yield break;

        // Replaced at 405 by a table sized from the file's own count.
        long[] fPos = new long[6];
        string s = "";
        // A full load starts from an empty list; an update keeps the objects so loadSymbols can
        // change their meshes in place.
        if (!isUpdate) {
            po.Clear();
            po.TrimExcess();
        }
        using(BinaryReader binr = new BinaryReader(binStream)) {
            binr.BaseStream.Seek(0, SeekOrigin.Begin);
            // Leaving the using block here disposes the reader; no scene data has been touched
            // except the cleared list.
            if (!binr.ReadString().Contains("alsaRen binFile")) yield break;

            // "version:2.10" splits at the colon into "2.10", which parses to 2.1; the exact
            // string is also kept in s for the 2.00 checks.
            s = binr.ReadString().Split(':')[1];                                           // version string procName  versionnr
            float version = float.Parse(s, nfi);
            // Version 2.00 headers carry four extra strings, which are skipped unread.
            if (s == "2.00")
                for (int i = 0; i < 4; i++)
                    binr.ReadString();

            s = binr.ReadString();
            // The third header string is "presenter", ignoring case, in a CAD export, and
            // "alsaRen Lic: " followed by the licence line in what writeBin writes.
            if (s.ToLower() != "presenter" && !s.StartsWith("alsaRen Lic: ")) {
                // The two-second pause happens before the format error is logged.
                yield return new WaitForSeconds(2);
                Debug.Log("Falsches Format" + s);
                yield break;
            }

            // Each offset takes 8 bytes; with 5 offsets but only 30 bytes left, readCount throws
            // because 40 > 30.
            int iPosCount = readCount(binr, sizeof(long));
            fPos = new long[iPosCount];
            for (int i = 0; i < iPosCount; i++) {
                fPos[i] = binr.ReadInt64();
            }

            // Sections are read in the order symbols, data, textures, then properties, by seeking
            // to their header slots. Textures must be loaded before properties so that materials can
            // find them by name.
            seekSection(binr, fPos, 0);
            binr.ReadString();                 // ID
            // An element size of 1 only checks that at least one byte per string remains, as each
            // string needs at least a length byte.
            int len = readCount(binr, 1);

            // The path strings are read only to get past them.
            for (int i = 0; i < len; i++) {
                // The symbol paths; the object names and placements follow in [DATA].
                binr.ReadString();
            }

            seekSection(binr, fPos, 1);
            binr.ReadString();                 // ID
            int dataLen = readCount(binr, 1);
            // Sorted by key; Add throws if the same key appears twice in [DATA].
            SortedDictionary<string, float[][]> dic = new SortedDictionary<string, float[][]>();
            for (int i = 0; i < dataLen; i++) {
                string key = binr.ReadString();
                // The row count comes first, then the width, which is checked against 4 bytes per
                // float.
                float[][] rows = new float[readCount(binr, 1)][];
                int width = readCount(binr, sizeof(float));
                for (int j = 0; j < rows.Length; j++) {
                    rows[j] = new float[width];
                    for (int k = 0; k < width; k++)
                        rows[j][k] = binr.ReadSingle();
                }
                dic.Add(key, rows);
            }
            // Builds the objects into po. No ".bin" stands beside binFileName, so loadSymbols
            // leaves the properties to the rest of this method.
            yield return StartCoroutine(loadSymbols(dic, binFileName, isUpdate, web));

            // textures
            seekSection(binr, fPos, 3);
            binr.ReadString();                 // ID
            int iTexturesCnt = readCount(binr, 1);

            // Textures of this file by name; materials below look them up here.
            Dictionary<string, PRES_Texture2D> newTexture = new Dictionary<string, PRES_Texture2D>();
            for (int i = 0; i < iTexturesCnt; i++) {
                // Texture Reading
                int iTexLen = readCount(binr, 1);
                byte[] texbytes0 = binr.ReadBytes(iTexLen);
                // The texture is created and filled even when it will be dropped for having no
                // bytes.
                PRES_Texture2D tex = new PRES_Texture2D(false, true);
                tex.setData(texbytes0);

                string iTexName = binr.ReadString();
                // Zero-length images are logged and not registered, so materials that name them
                // keep their current texture.
                if (texbytes0.Length > 0) {
                    newTexture.Add(iTexName, tex);
                }
                else
                    Debug.Log("**************** ERROR: BilddateiGröße 0, "+iTexName+", keine Textur zugewiesen ******");
            }


            // symbols
            seekSection(binr, fPos, 2);
            binr.ReadString();                 // ID
            int iSymBolsCnt = readCount(binr, 1);

            // The object count in [SYMBOL_PROPS] need not match po; unknown keys are still read
            // through.
            for (int i = 0; i < iSymBolsCnt; i++) {
                // Symbol Name
                string iSymName = binr.ReadString();
                if (iSymName == "NULL") { //Userprops keine Symbole
                    continue;
                }

                APresenterObject pso = null;
                // TryGetValue leaves pso null for a key not in po; its materials are then read
                // into throwaway objects so the stream stays in step.
                po.TryGetValue(iSymName, out pso);

                // Symbol Material
                int iSymMaterialCnt = readCount(binr, 1);
                for (int j = 0; j < iSymMaterialCnt; j++) {
                    // Renderder Name
                    string rendererName = binr.ReadString();
                    PRES_Material material = null;
                    if (pso != null)
                        material = pso.getSymbol().getMaterial(rendererName);
                    // Renderers named with "x_lod" never get the object's material; their values
                    // go into a new material that nothing uses.
                    if (rendererName.StartsWith("x_lod")) material = null;
                    if (material == null)
                        material = new PRES_Material(Shader.Find("Diffuse"));

                    string matName = binr.ReadString();
                    material.shader = (Shader)readUnityObject(binr, typeof(Shader));
                    // A Ground renderer turns the mirror reflection on when its shader is the
                    // mirror shader and off otherwise; with the mirror on, shadows are switched
                    // off.
                    if(rendererName.Equals("Ground")) {
                        bool mirr = material.shader == Shader.Find("Presenter/FX/Mirror_Ground");
                        Zentrale.getGroundRenderer().GetComponent<MirrorReflection>().enabled = mirr;
                        if (mirr)
                            Zentrale.setShadow(false);
                    }
                        

                    // Materials stored with the multiply particle shader are switched to the
                    // Presenter shadow shader.
                    if (material.shader.name == "Particles/Multiply") {
                        material.shader = Shader.Find("Presenter/Shadow");
                    }

                    // Files newer than 2.0 can name internal materials; these are reset from
                    // ColorTable before the stored colours and textures are applied on top.
                    if (version > 2.0 && pso != null && matName.StartsWith("§internMat_")) {
                        material.resetTo(ColorTable.getInternalMat(matName), false);
                        pso.getSymbol().checkWater(rendererName);
                    }

                    // MaterialColor Anzahl
                    int colorChanged = binr.ReadInt32();
                    // The mask says which colours follow; 0b1011 has three set bits, so three name
                    // and colour pairs are read, and a zero or negative mask means none.
                    if (colorChanged > 0) {
                        // OR keeps bits the material already had, so earlier changes stay marked
                        // for the next writeBin.
                        material.colorChanged |= colorChanged;
                        int num = 0;
                        // All 32 bits are counted, so the count agrees with what writeBin wrote
                        // for any positive mask.
                        for(int k=0; k<32; k++) {
                            if (((colorChanged >> k) & 1) == 1)
                                num++;
                        }

                        for (int k = 0; k < num; k++) {
                            string colorName = binr.ReadString();
                            material.SetColor(colorName, (Color)readUnityObject(binr, typeof(Color)));
                        }
                    }



                    // MaterialTexture Anzahl
                    int texChanged = binr.ReadInt32();
                    if (texChanged > 0) {
                        // Same counting as for colours; each counted entry is either "NULL" alone
                        // or a full texture record.
                        material.textureChanged |= texChanged;

                        int iTexturesCount = 0;
                        for (int k = 0; k < 32; k++) {
                            if (((texChanged >> k) & 1) == 1)
                                iTexturesCount++;
                        }

                        for (int k = 0; k < iTexturesCount; k++) {
                            // TextureName
                            string texName = binr.ReadString();
                            // Overwritten for every non-"NULL" entry, which always stores its
                            // property name.
                            string texPropName = "_MainTex";
                            if (texName != "NULL") {
                                PRES_Texture2D tex;
                                texPropName = binr.ReadString();
                                // A file texture is used first, then an internal one by prefix; if
                                // neither is found the material keeps its texture, but scale and
                                // offset are still read and applied.
                                if(newTexture.TryGetValue(texName, out tex))
                                    material.DnDTexture = tex;
                                else if(texName.StartsWith("§internTex")) 
                                    material.DnDTexture = ColorTable.getInternalTex(texName);



                                // Scale, Offset
                                Vector2 scale = (Vector2)readUnityObject(binr, typeof(Vector2));
                                Vector2 offset = (Vector2)readUnityObject(binr, typeof(Vector2));
                                // Version 2.00 offsets are rescaled around the centre: offset
                                // (0.75, 0.5) with scale (2, 1) becomes ((0.75-0.5)/2+0.5, 0.5) =
                                // (0.625, 0.5).
                                if(s == "2.00")
                                    offset = Vector2.Scale(offset - new Vector2(0.5f, 0.5f), new Vector2(1f / scale.x, 1f / scale.y)) + new Vector2(0.5f, 0.5f);

                                material.SetTextureScaleFromProp(texPropName, scale);
                                material.SetTextureOffsetFromProp(texPropName, offset);
                            }
                        }
                    }
                }

                // GetType is compared exactly, so subclasses of PresenterSymbolObject are not
                // included here.
                if (pso != null && pso.GetType() == typeof(PresenterSymbolObject) && ((PresenterSymbolObject)pso).getSymbol() != null)
                    ((PresenterSymbolObject)pso).getSymbol().setRenderTex();
            }

            // Each colour takes four floats, 16 bytes, which readCount checks against the
            // remaining bytes.
            int colTableLen = readCount(binr, 4 * sizeof(float));
            Color[] colTable = new Color[colTableLen];
            for (int i = 0; i < colTable.Length; i++)
                colTable[i] = (Color)readUnityObject(binr, typeof(Color));
            // Without a preview behaviour the table is read and dropped.
            if (zentrale.getPreviewBehaviour() != null) {
                zentrale.getPreviewBehaviour().setColorTable(colTable);
            }
        }
        // The using block has already disposed the stream; this clears the field for the next
        // setBinStream.
        binStream.Close();
        binStream.Dispose();
        binStream = null;

        // Counted down once here when the end of the method is reached; early exits above skip it.
        Zentrale.loadERROR--;
        Debug.Log("end updateSymbols " + filename);
    }



    /// <summary>
    /// The count is checked before anything is allocated; the cast to long keeps count times size
    /// from overflowing, since 600,000,000 times 8 exceeds int range.
    /// </summary>
    private static int readCount(BinaryReader binr, int elementSize) {
        int count = binr.ReadInt32();
        long remaining = binr.BaseStream.Length - binr.BaseStream.Position;
        if (count < 0 || (long)count * elementSize > remaining)
            throw new InvalidDataException("invalid count " + count);
        return count;
    }

    private static void seekSection(BinaryReader binr, long[] fPos, int index) {
        // Accepts an offset equal to the stream length, where a following read would fail instead.
        if (index >= fPos.Length || fPos[index] < 0 || fPos[index] > binr.BaseStream.Length)
            throw new InvalidDataException("invalid section " + index);
        binr.BaseStream.Seek(fPos[index], SeekOrigin.Begin);
    }

    /// <summary>
    /// Leaves binStream null when a local file is missing; callers stop there.
    /// </summary>
    private IEnumerator setBinStream(string filename) {
        // Cleared first so that a missing local file leaves it null for the caller's check.
        binStream = null;
        if (Zentrale.isWeb) {
            // Relative names are placed under Application.dataPath; names beginning with "file"
            // are taken as URLs unchanged.
            string pref = !filename.StartsWith("file") ? Application.dataPath +"/"+ filename : filename;

            WWW www = new WWW(pref);
            // Waits through Textout, which follows the download state, before the bytes are read.
            yield return StartCoroutine(Textout.downloadState(www));
            binStream = new MemoryStream(www.bytes);
        }
        else {
            if (!File.Exists(filename))
                yield break;

            // The whole file is copied into memory, so the file itself is not held open while the
            // load runs.
            binStream = new MemoryStream(File.ReadAllBytes(filename));
        }
        yield return true;
    }



    //-----------  loadSymbols --------------------------------------------


    private IEnumerator loadSymbols(SortedDictionary<string, float[][]> dic, string filename, bool isUpdate, bool web) {
        // dic maps each key to its rows; filename is the .bin name that openBin passes in.
        Debug.Log("loadSymbols " + isUpdate + "  " + Time.timeSinceLevelLoad);
        Textout.addText("\nload symbols and textures...\n");

        // On update every object first gets updateMeshes(null); objects that appear in dic then
        // get their new rows, so objects missing from the file stay at the null update.
        if (isUpdate) {
            foreach (APresenterObject po1 in po.Values)
                po1.updateMeshes(null);
        }
        else
            Zentrale.getGroundRenderer().enabled = true;


        int iNewSymbol = 0;
        int iNumObject = 0;
        // Progress bar text for players: with 10 of 40 keys new, floor(10/40*55) = 13 dots are
        // shown.
        string strAll = ".......................................................";
        string symbPath = "";
        float[][] val;


        // Keys come in sorted order, so the progress bar grows in that order.
        foreach (KeyValuePair<string, float[][]> entry in dic) {
            Debug.Log(entry.Key + ": " + entry.Value.Length + " objects\n");

            val = entry.Value;

            // New keys create objects; keys already in po are changed only when isUpdate is set.
            if (!po.ContainsKey(entry.Key)) {
                getSymbolPath(entry.Key, out symbPath);

                APresenterObject pso;

                // A bundle file named "viewpoint" becomes a viewpoint object without any bundle or
                // GameObject; the continue also skips the object count and the progress text.
                if (Path.GetFileNameWithoutExtension(symbPath).ToLower() == "viewpoint") {
                    pso = new PresenterVPObject(null, val);
                    po.Add(entry.Key, pso);
                    continue;
                }

                else {
                    // A bundle is downloaded only when its path is not in the shared cache yet.
                    if (!assetBundles.ContainsKey(symbPath)) {
                        WWW www = new WWW((!web? "File://": "")+symbPath);
                        yield return www;
                        // A failed download skips this key, so no object for it is added to po.
                        if(www.error != null) {
                            www.Dispose();
                            continue;
                        }

                        AssetBundle assetBundle = www.assetBundle;

                        if (assetBundle != null) {
                            // Cached before instantiating, so later keys with the same path reuse
                            // it at 685.
                            assetBundles.Add(symbPath, assetBundle);
                            go = Instantiate(assetBundle.mainAsset as GameObject) as GameObject;
                            www.Dispose();
                        }
                        else {
                            Debug.Log("assetBundle is null: " + symbPath);
                            www.Dispose();
                            continue;
                        }
                    }
                    else {
                        // Reuses the cached bundle's main asset for another key of the same
                        // symbol.
                        go = Instantiate(assetBundles[symbPath].mainAsset as GameObject) as GameObject;
                    }

                    // The instance is named after its full key before the presenter object is
                    // built from it.
                    go.name = entry.Key;
                    // The key prefix chooses the class: "SC_", "TER_", "SP_", otherwise a plain
                    // symbol object.
                    if (entry.Key.StartsWith("SC_"))
                        pso = new PresenterSceneObject(go, val);
                    else if (entry.Key.StartsWith("TER_"))
                        pso = new PresenterTerrrainObject(go, val);
                    else if (entry.Key.StartsWith("SP_"))
                        pso = new PresenterSpecialObject(go, val);
                    else
                        pso = new PresenterSymbolObject(go, val);
                    po.Add(entry.Key, pso);
                    // The instance is destroyed immediately after construction; the second
                    // argument allows asset destruction.
                    DestroyImmediate(go, true);
                    iNewSymbol++;
                }
            }
            else
                if (isUpdate)
                po[entry.Key].updateMeshes(val);

            // Each row counts as one object in the final message.
            iNumObject += entry.Value.Length;

            // Editor or tool builds list each key; players see only the dot bar.
            if (!Zentrale.isPlayer)
                Textout.addText(entry.Key + ": " + entry.Value.Length + " objects\n");
            else
                Textout.setText("\nload symbols and textures...\n" + strAll.Substring(0, Mathf.FloorToInt((float)iNewSymbol / (float)dic.Count * (float)strAll.Length)) + "\n");

        }

        // Clearing dic frees the rows, which have been passed on to the presenter objects.
        dic.Clear();
        po.TrimExcess();

        // Not awaited; the message is added to the static text that loadedReady collects.
        if (!Zentrale.isPlayer) // Infotext
            StartCoroutine(loadedReady("\n" + iNewSymbol + " new Symbols and " + iNumObject + " objects in scene\n\n"));

        // Delivered to the methods with this name on components of this GameObject, with po as
        // argument.
        if (!Zentrale.isPlayer)
            SendMessage("updatePositionsFromPO", po);

        // One frame passes before the properties are read.
        yield return 0; 
        // load textures New
        if (!isUpdate && !web && File.Exists(filename + ".bin")) {
            // The property reading is awaited, so openBin's own property reading only starts after
            // it.
            yield return StartCoroutine(updateSymboleProps(filename + ".bin", web));
        }

        else {
            // An update sets loadERROR to 1 directly instead of counting it down.
            if (isUpdate) { 
                StartCoroutine(loadedReady("Meshupdate complete\n"));
                Zentrale.loadERROR = 1;
            }
            else {
                // Web loads always read properties from filename plus ".bin", without any
                // existence check.
                if (web)
                    yield return StartCoroutine(updateSymboleProps(filename + ".bin", web));
                else
                    Zentrale.loadERROR--;


            }
        }
        Debug.Log("end load symbols");
        yield return 0;
    }


    /// <summary>
    /// Example: key "ABC_door&amp;3" gives "ABC_door.unity3d" in folder "ABC"; a key without an
    /// underscore such as "tree&amp;1" uses folder "t", since Math.Max turns IndexOf's -1 into 1.
    /// </summary>
    private void getSymbolPath(string key, out string _symbPath) {
        string symbName = key.Split('&')[0] + ".unity3d";
        // Built from dataFolder, "symbole", the folder part and pSep, giving
        // dataFolder/symbole/ABC/ABC_door.unity3d with "/" as separator.
        _symbPath = dataFolder + pSep + "symbole" + pSep + symbName.Substring(0, Math.Max(symbName.IndexOf("_"), 1)) + pSep;
        _symbPath += symbName;
    }


    /// <summary>
    /// Applies a property file to the objects already loaded, optionally after resetting every
    /// symbol; it is started without being awaited.
    /// </summary>
    public void importBinFile(string filename, bool reset) {
        if (reset) {
            resetAllSymbols();
        }
        StartCoroutine(updateSymboleProps(filename + ".bin", false));
    }

    /// <summary>
    /// Objects without a symbol are passed over.
    /// </summary>
    private void resetAllSymbols() {
        foreach (KeyValuePair<string, APresenterObject> entry in po) {
            if (entry.Value.getSymbol() != null)
                entry.Value.getSymbol().resetAll();
        }
    }


    /// <summary>
    /// Reads the same header, [TEXTURES] and [SYMBOL_PROPS] as openBin but never [SYMBOLE] or
    /// [DATA], so it changes only objects already in po.
    /// </summary>
    private IEnumerator updateSymboleProps(string filename, bool web) {
        Debug.Log("updateSymbols " + Time.timeSinceLevelLoad + " " + filename);
        // Waits a frame before and after the stream is set up.
        yield return 0;
        yield return StartCoroutine(setBinStream(filename));
        yield return 0;
        // A missing local file ends the coroutine here without touching loadERROR.
        if (binStream == null) yield break;

        using (BinaryReader binr = new BinaryReader(binStream)) {
            long[] fPos;

            binr.BaseStream.Seek(0, SeekOrigin.Begin);
            // As in openBin, a file without the marker ends the import.
            if (!binr.ReadString().Contains("alsaRen binFile")) yield break;

            // Same version parsing as openBin, e.g. "2.10" becomes 2.1.
            string s = binr.ReadString().Split(':')[1];

            float version = float.Parse(s, nfi);
            // Version 1.00 files are refused. Version 2.00 files carry four extra header strings,
            // which are skipped as in openBin.
            if (s == "1.00"){ 
                // Refusal is shown to the user for two seconds and loadERROR is not counted down.
                Textout.addText("old Version\n");
                yield return new WaitForSeconds(2f);
                Debug.Log("old Version");
                yield break;
            }             
            if (s == "2.00")
                for (int j = 0; j < 4; j++)
                    binr.ReadString();

            // version string procName  versionnr
            string s1 = binr.ReadString(); // Argument in binFile

            // Same bound check as in openBin: 8 bytes per offset.
            int iPosCount = readCount(binr, sizeof(long));
            fPos = new long[iPosCount];
            for (int j = 0; j < iPosCount; j++) {
                fPos[j] = binr.ReadInt64();
            }

            // textures
            seekSection(binr, fPos, 3);
            binr.ReadString();                 // ID
            int iTexturesCnt = readCount(binr, 1);

            Dictionary<string, PRES_Texture2D> newTexture = new Dictionary<string, PRES_Texture2D>();
            for (int j = 0; j < iTexturesCnt; j++) {
                // Texture Reading
                int iTexLen = readCount(binr, 1);
                byte[] texbytes0 = binr.ReadBytes(iTexLen);
                PRES_Texture2D tex = new PRES_Texture2D(false, true);
                tex.setData(texbytes0);

                string iTexName = binr.ReadString();
                // Zero-length images are dropped here without a log line.
                if (texbytes0.Length > 0) {
                    newTexture.Add(iTexName, tex);
                }
            }

            // symbols
            seekSection(binr, fPos, 2);
            binr.ReadString();                 // ID
            int iSymBolsCnt = readCount(binr, 1);

            for (int j = 0; j < iSymBolsCnt; j++) {
                // Symbol Name
                string iSymName = binr.ReadString();
                // Objects written as "NULL" have no further data in this section.
                if (iSymName == "NULL") continue;
                APresenterObject pso;
                // Unknown keys leave pso null and their materials are read into throwaway
                // materials.
                po.TryGetValue(iSymName, out pso);

                // Symbol Material
                int iSymMaterialCnt = readCount(binr, 1);
                for (int k = 0; k < iSymMaterialCnt; k++) {
                    // Renderder Name
                    string rendererName = binr.ReadString();
                    PRES_Material material = null;
                    if (pso != null)
                        material = pso.getSymbol().getMaterial(rendererName);

                    // As in openBin, "x_lod" renderers get a new unused material.
                    if (rendererName.StartsWith("x_lod")) material = null;
                    if (material == null)
                        material = new PRES_Material(Shader.Find("Diffuse"));

                    // Material name
                    string matName = binr.ReadString();
                    material.shader = (Shader)readUnityObject(binr, typeof(Shader));
                    // Mirror shader on Ground toggles the reflection and turns shadows off.
                    if (rendererName.Equals("Ground")) {
                        bool mirr = material.shader == Shader.Find("Presenter/FX/Mirror_Ground");
                        Zentrale.getGroundRenderer().GetComponent<MirrorReflection>().enabled = mirr;
                        if (mirr)
                            Zentrale.setShadow(false);
                    }

                    if (material.shader.name == "Particles/Multiply") {
                        material.shader = Shader.Find("Presenter/Shadow");
                    }

                    // Internal materials are reset only for files newer than 2.0.
                    if (version > 2f && pso != null && matName.StartsWith("§internMat_")) {
                        material.resetTo(ColorTable.getInternalMat(matName), false);
                        pso.getSymbol().checkWater(rendererName);
                    }

                    // MaterialColor Anzahl
                    int colorChanged = binr.ReadInt32();
                    if (colorChanged > 0) {
                        // Mask bits are merged into the material, and the set bits give the pair
                        // count.
                        material.colorChanged |= colorChanged;
                        int num = 0;
                        for (int l = 0; l < 32; l++) {
                            if (((colorChanged >> l) & 1) == 1)
                                num++;
                        }
                        for (int l = 0; l < num; l++) {
                            string colorName = binr.ReadString();
                            material.SetColor(colorName, (Color)readUnityObject(binr, typeof(Color)));
                        }
                    }

                    // MaterialTexture Anzahl
                    int texChanged = binr.ReadInt32();
                    if (texChanged > 0) {
                        // Set bits give the entry count; each entry is "NULL" alone or a full
                        // texture record.
                        material.textureChanged |= texChanged;
                        int iTexturesCount = 0;
                        for (int l = 0; l < 32; l++) {
                            if (((texChanged >> l) & 1) == 1)
                                iTexturesCount++;
                        }
                        for (int l = 0; l < iTexturesCount; l++) {
                            // TextureName
                            string texName = binr.ReadString();
                            string texPropName = "_MainTex";

                            if (texName != "NULL") {
                                PRES_Texture2D tex;
                                texPropName = binr.ReadString();
                                if (newTexture.TryGetValue(texName, out tex))
                                    material.DnDTexture = tex;
                                else if (texName.StartsWith("§internTex"))
                                    material.DnDTexture = ColorTable.getInternalTex(texName);
                                // Scale, Offset
                                Vector2 scale = (Vector2)readUnityObject(binr, typeof(Vector2));
                                Vector2 offset = (Vector2)readUnityObject(binr, typeof(Vector2));
                                // Version 2.00 offsets get the same centre rescale as in openBin.
                                if (s == "2.00")
                                    offset = Vector2.Scale(offset - new Vector2(0.5f, 0.5f), new Vector2(1f / scale.x, 1f / scale.y)) + new Vector2(0.5f, 0.5f);
                                material.SetTextureScaleFromProp(texPropName, scale);
                                material.SetTextureOffsetFromProp(texPropName, offset);
                            }
                        }
                    }
                }

                // Exact type check, as in openBin.
                if (pso != null && pso.GetType() == typeof(PresenterSymbolObject) && ((PresenterSymbolObject)pso).getSymbol() != null)
                    ((PresenterSymbolObject)pso).getSymbol().setRenderTex();
            }

            // Colour table follows the last symbol entry, 16 bytes per colour.
            int colTableLen = readCount(binr, 4 * sizeof(float));
            Color[] colTable = new Color[colTableLen];
            for (int j = 0; j < colTable.Length; j++)
                colTable[j] = (Color)readUnityObject(binr, typeof(Color));
            if (zentrale.getPreviewBehaviour() != null)
                zentrale.getPreviewBehaviour().setColorTable(colTable);

        }
        // The reader has disposed the stream; the field is cleared for later loads.
        binStream.Close();
        binStream.Dispose();
        binStream = null;

        // Counted down only when the whole file has been read.
        Zentrale.loadERROR--;
        Debug.Log("end updateSymbols "+filename);
        yield return true;
    }

    /// //////////////////////////////////////////


    public static IEnumerator loadedReady(string str) {
        // Messages pile up in the static finStr until one containing "scene loaded" arrives; the
        // others are only added and logged.
        finStr += str;
        yield return 0;
        Debug.Log(" -loadedReady- : " + Time.timeSinceLevelLoad + " " + str);
        // Only the final message shows the whole collected text and resets it.
        if (str.Contains("scene loaded")) {
            Textout.setText(finStr);
            yield return new WaitForSeconds(0.6f);

            // A final message with "ERROR" calls makeInvisible(false) on the menu, clears the text
            // and stops before the camera effects.
            if (str.Contains("ERROR")) {
                Zentrale.getInstance().getMenue().makeInvisible(false);
                finStr = "";
                yield break;
            }

            Camera cam = FPSWalker.mainCam;
            // The flash uses the text background colour, for one second.
            cam.gameObject.GetComponent<CamFlash>().flash(Textout.getBgrColor(), 1f);
            yield return 0;
            // A warning keeps the text on screen about 2.1 s longer.
            if (str.Contains("WARNING")) {
                yield return new WaitForSeconds(2.1f);
            }
            Textout.setText("");
            Textout.setMode(Textout.Modes.ALLCAMS);
            yield return 0;
            // The camera rotation is zeroed once the text is gone.
            cam.transform.localEulerAngles = Vector3.zero;
            // Cleared so the next load starts with empty text.
            finStr = "";
        }



    }


    /// /////////////////////////

    static string finStr = "";





}
