/*
 * Resolves one-based color indices and symbol material names into colors and shared PRES_Material
 * instances. The static colors table yields either a Color parsed from RGB text or a material
 * loaded from Resources by the entry's first field. The materials and internTextures dictionaries
 * are static caches filled lazily by loadMatRes on first use. getSceneMaterial, getInternalTex and
 * getInternalMat all read that cache. destroyMaterials empties it so the next lookup reloads
 * everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
public class ColorTable : MonoBehaviour {

    /// <summary>
    /// Lazily built cache of materials loaded from Resources/Materials, keyed by material name.
    /// Null means not loaded yet, and every reader calls loadMatRes in that case.
    /// </summary>
    static Dictionary<String, PRES_Material> materials;
    /// <summary>
    /// Keyed by "§internTex_" plus the texture name. Filled only during the first loadMatRes after
    /// startup or after destroyMaterials.
    /// </summary>
    public static Dictionary<String, PRES_Texture2D> internTextures = new Dictionary<string, PRES_Texture2D>();

	/// <summary>
	/// Lookups are one-based. Each entry holds three comma-separated components from 0 to 255, or
	/// four fields where the first is a material name under Resources/Materials.
	/// </summary>
	static String[] colors = {
    "255,	0,	0",
	"255,	255,	0",
	"0,	255,	0",
	"0,	255,	255",
	"0,	0,	255",
	"255,	0,	255",
	"255,	255,	255",
	"128,	128,	128",
	"192,	192,	192",
	"255,	0,	0",
	"255,	127,	127",
	"204,	0,	0",
	"204,	102,	102",
	"153,	0,	0",
    "holz_dkl_fromcolor, 123,	56,	56",
	"127,	0,	0",
	"127,	63,	63",
	"76,	0,	0",
	"76,	38,	38",
	"255,	63,	0",
	"255,	159,	127",
	"204,	51,	0",
	"204,	127,	102",
	"153,	38,	0",
	"153,	95,	76",
	"127,	31,	0",
	"127,	79,	63",
	"76,	19,	0",
	"76,	47,	38",
	"255,	127,	0",
	"holz_hell_fromcolor, 255,	191,	127",
	"204,	102,	0",
	"204,	153,	102",
	"153,	76,	0",
	"153,	114,	76",
	"127,	63,	0",
	"127,	95,	63",
	"76,	38,	0",
	"76,	57,	38",
	"255,	191,	0",
	"255,	223,	127",
	"204,	153,	0",
	"204,	178,	102",
	"153,	114,	0",
	"153,	133,	76",
	"127,	95,	0",
	"127,	111,	63",
	"76,	57,	0",
	"76,	66,	38",
	"255,	255,	0",
	"255,	255,	127",
	"204,	204,	0",
	"204,	204,	102",
	"153,	153,	0",
	"153,	153,	76",
	"127,	127,	0",
	"127,	127,	63",
	"76,	76,	0",
	"76,	76,	38",
	"191,	255,	0",
	"223,	255,	127",
	"153,	204,	0",
	"178,	204,	102",
	"114,	153,	0",
	"133,	153,	76",
	"95,	127,	0",
	"111,	127,	63",
	"57,	76,	0",
	"66,	76,	38",
	"127,	255,	0",
	"191,	255,	127",
	"102,	204,	0",
	"153,	204,	102",
	"76,	153,	0",
	"114,	153,	76",
	"63,	127,	0",
	"95,	127,	63",
	"38,	76,	0",
	"57,	76,	38",
	"63,	255,	0",
	"159,	255,	127",
	"51,	204,	0",
	"127,	204,	102",
	"38,	153,	0",
	"95,	153,	76",
	"31,	127,	0",
	"79,	127,	63",
	"19,	76,	0",
	"47,	76,	38",
	"0,	255,	0",
	"127,	255,	127",
	"0,	204,	0",
	"102,	204,	102",
	"0,	153,	0",
	"76,	153,	76",
	"0,	127,	0",
	"63,	127,	63",
	"0,	76,	0",
	"38,	76,	38",
	"0,	255,	63",
	"127,	255,	159",
	"0,	204,	51",
	"102,	204,	127",
	"0,	153,	38",
	"76,	153,	95",
	"0,	127,	31",
	"63,	127,	79",
	"0,	76,	19",
	"38,	76,	47",
	"0,	255,	127",
	"127,	255,	191",
	"0,	204,	102",
	"102,	204,	153",
	"0,	153,	76",
	"76,	153,	114",
	"0,	127,	63",
	"63,	127,	95",
	"0,	76,	38",
	"38,	76,	57",
	"0,	255,	191",
	"127,	255,	223",
	"0,	204,	153",
	"102,	204,	178",
	"0,	153,	114",
	"76,	153,	133",
	"0,	127,	95",
	"63,	127,	111",
	"0,	76,	57",
	"38,	76,	66",
	"0,	255,	255",
	"127,	255,	255",
	"0,	204,	204",
	"102,	204,	204",
	"0,	153,	153",
	"76,	153,	153",
	"0,	127,	127",
	"63,	127,	127",
	"0,	76,	76",
	"38,	76,	76",
	"0,	191,	255",
	"127,	223,	255",
	"0,	153,	204",
	"102,	178,	204",
	"0,	114,	153",
	"76,	133,	153",
	"0,	95,	127",
	"63,	111,	127",
	"0,	57,	76",
	"38,	66,	76",
	"0,	127,	255",
	"127,	191,	255",
	"0,	102,	204",
	"102,	153,	204",
	"0, 15, 78",
	"76,	114,	153",
	"0,	63,	127",
	"63,	95,	127",
	"0,	38,	76",
	"38,	57,	76",
	"0,	63,	255",
	"127,	159,	255",
	"0,	51,	204",
	"102,	127,	204",
	"0,	38,	153",
	"76,	95,	153",
	"0,	31,	127",
	"63,	79,	127",
	"0,	19,	76",
	"38,	47,	76",
	"0,	0,	255",
	"127,	127,	255",
	"0,	0,	204",
	"102,	102,	204",
	"0,	0,	153",
	"76,	76,	153",
	"0,	0,	127",
	"63,	63,	127",
	"0,	0,	76",
	"38,	38,	76",
	"63,	0,	255",
	"159,	127,	255",
	"51,	0,	204",
	"127,	102,	204",
	"38,	0,	153",
	"95,	76,	153",
	"31,	0,	127",
	"79,	63,	127",
	"19,	0,	76",
	"47,	38,	76",
	"127,	0,	255",
	"191,	127,	255",
	"102,	0,	204",
	"153,	102,	204",
	"76,	0,	153",
	"114,	76,	153",
	"63,	0,	127",
	"95,	63,	127",
	"38,	0,	76",
	"57,	38,	76",
	"191,	0,	255",
	"223,	127,	255",
	"153,	0,	204",
	"178,	102,	204",
	"114,	0,	153",
	"133,	76,	153",
	"95,	0,	127",
	"111,	63,	127",
	"57,	0,	76",
	"66,	38,	76",
	"255,	0,	255",
	"255,	127,	255",
	"204,	0,	204",
	"204,	102,	204",
	"153,	0,	153",
	"153,	76,	153",
	"127,	0,	127",
	"127,	63,	127",
	"76,	0,	76",
	"76,	38,	76",
	"255,	0,	191",
	"255,	127,	223",
	"204,	0,	153",
	"204,	102,	178",
	"153,	0,	114",
	"153,	76,	133",
	"127,	0,	95",
	"127,	63,	111",
	"76,	0,	57",
	"76,	38,	66",
	"255,	0,	127",
	"255,	127,	191",
	"204,	0,	102",
	"204,	102,	153",
	"153,	0,	76",
	"153,	76,	114",
	"127,	0,	63",
	"127,	63,	95",
	"76,	0,	38",
	"76,	38,	57",
	"255,	0,	63",
	"255,	127,	159",
	"204,	0,	51",
	"204,	102,	127",
	"153,	0,	38",
	"153,	76,	95",
	"127,	0,	31",
	"127,	63,	79",
	"76,	0,	19",
	"76,	38,	47",
	"11,	11,	11",
	"91,	91,	91",
	"132,	132,	132",
	"173,	173,	173",
	"214,	214,	214",
	"255,	255,	255",
		};
    /// <summary>
    /// Any out-of-range index, including 0 or a negative value, is caught and falls back to the
    /// seventh entry.
    /// </summary>
    public static String getColorStr(int index)
    {
        try
        {
            return colors[index - 1];
        }
        catch (Exception)
        {
            return colors[6];
        }
    }
    /// <summary>
    /// Returns a boxed Color, a PRES_Material or null, so callers must check the type. Index 0 or
    /// below gives null. An index past the end throws here, unlike getColorStr. For example, index
    /// 16 reads the four-field entry "holz_dkl_fromcolor, 123, 56, 56" and loads
    /// Materials/holz_dkl_fromcolor, ignoring its RGB fields.
    /// </summary>
    public static Object getColorObj(int index)
    {

        if (index > 0)
        {
            String[] sc = colors[index - 1].Split(',');
            if (sc.Length == 3)
            {
                return getColor(sc);
            }
            else
            {                
                return new PRES_Material(Resources.Load("Materials/" + sc[0]) as Material, PRES_Material.PresenterMaterialTyp.SYMBOL);
            }
        }

        return null;
    }

    /// <summary>
    /// Dividing the whole Color by 255 also turns alpha into 1/255, so alpha is reset to 1
    /// afterwards. For example, "204, 102, 102" gives (0.8, 0.4, 0.4, 1). The tab characters around
    /// the numbers are tolerated because float.Parse accepts surrounding whitespace.
    /// </summary>
    private static Object getColor(String[] sc)
    {
        Color res = new Color(float.Parse(sc[0]), float.Parse(sc[1]), float.Parse(sc[2]), 1);
        res = res / 255.0f;
        res.a = 1;
        return res;

    }

    /// <summary>
    /// Splits the symbol material name on '-'. The second part is the base material key, and an
    /// optional third part is appended to symbolIdColor. For example, name "a-glass-2" with
    /// symbolIdColor "5" looks up "glass52". With only two parts, symbolIdColor is cleared and the
    /// key is just "glass".
    /// </summary>
    public static PRES_Material getSceneMaterial(PRES_Material symbolMaterial, String symbolIdColor)
	{
        
		String[] s = symbolMaterial.name.Split('-');
        // Names whose first part contains "_bgr" are redirected to the "-env" materials that
        // loadMatRes assigns to the background objects. Such a hit is returned as the shared
        // cached instance, not a copy.
        if (s[0].Contains("_bgr")) {
            s[1] = s[0] + "-env";
        }
		PRES_Material m = new PRES_Material(PRES_Material.defaultShader);
		// With no dash, or with an "rtt_" base, the cache is bypassed and a copy of the symbol
		// material is returned.
		if(s.Length < 2 || s[1].Contains("rtt_"))
		{
            
			return new PRES_Material(symbolMaterial);
		}
		if(s.Length < 3)
		{
			symbolIdColor = "";
		}
		else
		{
			symbolIdColor += s[2];
		}
		if(materials == null)
		{
			loadMatRes();
		}
		PRES_Material mSym = null;
		if(materials.TryGetValue(s[1] + symbolIdColor, out mSym))
		{
			// An uncolored non-env hit is copied, so callers can change it without touching the
			// cache. Colored and env hits are returned shared.
			if(symbolIdColor == string.Empty && !s[1].Contains("-env"))
			{
				m = new PRES_Material(mSym);
			}
			else
			{
				m = mSym;
			}
		}
		else
		{
			// A colored variant not yet cached is cloned from the base entry, or from the symbol
			// material if there is no base entry. It is then stored under its full key, so later
			// calls with the same key share it.
			if(symbolIdColor != string.Empty)
			{
				
				PRES_Material ms = null;
				if(materials.TryGetValue(s[1], out mSym))
				{
					ms = new PRES_Material(mSym);
				}
				else
				{
					ms = new PRES_Material(symbolMaterial);
                }
                
				ms.name = s[1] + symbolIdColor ;
                
				materials.Add(ms.name, ms);
				m = ms;
			}
            else
            {
				m = new PRES_Material(symbolMaterial);
			}
		}

        // When m is a cached instance, this also sets the type on the shared cache entry.
        m.MaterialType = PRES_Material.PresenterMaterialTyp.SYMBOL;
		return m;
	}
	/// <summary>
	/// Guards registration with the previewer and filling internTextures, so these happen once per
	/// load cycle.
	/// </summary>
	static bool matRowInitialized = false;
    private static void loadMatRes()
    {
        Object[] o = Resources.LoadAll("Materials", typeof(Material));

        materials = new Dictionary<string, PRES_Material>(o.Length);
        foreach (Material data in o)
        {
            // Remove(10, 3) drops the underscore and the next two characters of intern names. For
            // example, "§internMat_01Wood" becomes "§internMatWood". Keys must be unique after
            // this, because a duplicate throws from Add.
            String key = data.name.StartsWith("§internMat_") ? data.name.Remove(10, 3) : data.name;
            PRES_Material newmat = new PRES_Material(data);
            newmat.name = key;
            PresEditmode previewer = Zentrale.getInstance().getPreviewBehaviour();
            materials.Add(key, newmat);
            if (!matRowInitialized)
            {
                if (data.name.StartsWith("§internMat_") && previewer != null)
                {
                    previewer.addInternMaterial(new PRES_Material(newmat));
                }
                // A failure here, such as a duplicate texture name in internTextures, is only
                // logged. The material stays cached.
                try
                {
                    if (newmat.mainTexture != null)
                    {
                        PRES_Texture2D newTex = new PRES_Texture2D(newmat.mainTexture as Texture2D, true);
                        newTex.name = "§internTex_" + newTex.name;
                        internTextures.Add(newTex.name, newTex);
                        if (previewer != null)
                        {
                            previewer.addInternTexture(newTex);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("interntext failed " + e);
                }

            }
        }
        matRowInitialized = true;
        // Requires scene objects named Ground, BgrPlane and BgrCube, plus these eight "-env"
        // materials. A missing one throws. The six cube materials fill the renderer's material
        // slots in the listed order.
        GameObject.Find("Ground").renderer.material = materials["_bgrGround-env"];
        GameObject.Find("BgrPlane").renderer.material = materials["_bgrPlane-env"];
        GameObject.Find("BgrCube").renderer.materials = new PRES_Material[]{
      																													materials["_bgrcube_b-env"],
      																													materials["_bgrcube_f-env"],
      																													materials["_bgrcube_d-env"],
      																													materials["_bgrcube_r-env"],
      																													materials["_bgrcube_u-env"],
      																													materials["_bgrcube_l-env"]
      																												};


    }
    /// <summary>
    /// A missing key returns a new empty texture that is not cached, so each miss creates a new
    /// instance.
    /// </summary>
    internal static PRES_Texture2D getInternalTex(string p)
    {
        if (materials == null)
        {
            loadMatRes();
        }
        if (internTextures.ContainsKey(p))
        {
            return internTextures[p];
        }
        return new PRES_Texture2D();
    }
    /// <summary>
    /// A missing key returns a new material using the "Presenter/Diffuse" shader. It is not cached,
    /// so repeated misses give distinct instances.
    /// </summary>
    internal static PRES_Material getInternalMat(string p)
    {
        if (materials == null)
        {
            loadMatRes();
        }
        if (materials.ContainsKey(p))
        {
            return materials[p];
        }
        return new PRES_Material(Shader.Find("Presenter/Diffuse"));
    }
    /// <summary>
    /// Clears every cached material and drops both caches. The next lookup then reloads from
    /// Resources and registers intern assets with the previewer again.
    /// </summary>
    public static void destroyMaterials()
    {
        if (materials == null)
        {
            return;
        }
        foreach (PRES_Material mat in materials.Values)
        {
            mat.clear();
        }
        materials.Clear();
        materials = null;
        internTextures.Clear();
        internTextures = new Dictionary<string, PRES_Texture2D>();
        matRowInitialized = false;
    }
}
