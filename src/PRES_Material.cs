/*
 * Lets images, functions and other materials be dropped onto a Unity material, and keeps what each
 * drop changed. Each name in TexturePropertyNames has a TextureSlot that holds its texture, use
 * count, scale, offset, aspect ratio and image type. The shared vectors scalevec and offsetvec are
 * staged first, and setTexProperty then pushes them into one slot. TransferPropertiesFrom routes a
 * drop by the source's type to DnDTexture, setColorFromTable or resetTo, and resetTo in undo mode
 * is also what the copy constructor and duplicate use. Changes are announced through the two
 * events, and a moving logo scrolls from Zentrale.mainloop.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class PRES_Material : Material {
    /// <summary>
    /// Raised by SetTexture(string, PRES_Texture2D) for a non-null texture and by resetTo in undo
    /// mode, carrying a scale and an offset.
    /// </summary>
    public event EventHandler<PRES_MaterialPropsEventArgs> PRES_MaterialTexPropEvent;
    /// <summary>
    /// Raised with the texture as sender for a non-null texture, with name _Color_ for a table
    /// color, and with name _Reset_ for a full reset.
    /// </summary>
    public event EventHandler<PRES_MaterialTexEventArgs> PRES_MaterialChangedEvent;
    /// <summary>
    /// One slot per entry of TexturePropertyNames at the same index, so slot 0 is _MainTex, slot 1
    /// is _LogoTex and slot 2 is _BumpMap.
    /// </summary>
    private TextureSlot[] texSlots;
	/// <summary>
	/// Order matters: these indexes are slot indexes and also bit positions in textureChanged.
	/// </summary>
	public static string[] TexturePropertyNames = { "_MainTex","_LogoTex", "_BumpMap", "_Cube" ,"_FresnelControl","_ReflectiveColor","_ReflectionMap" };
    /// <summary>
    /// Colors that resetTo copies when both shaders have them; FloatHelper_Color is served from
    /// arrowVec by GetColor and SetColor.
    /// </summary>
    public static string[] UsedColorNames = { "_Color", "_SpecColor", "_Emission", "_ReflectColor","FloatHelper_Color" };
	/// <summary>
	/// Looked up once, when the type is initialized; Shader.Find gives null for a shader it cannot
	/// find.
	/// </summary>
	public static Shader defaultShader = Shader.Find("Presenter/Diffuse");
    /// <summary>
    /// The shader this material was initialized with; a symbol leaving the cut-out shader gets it
    /// back.
    /// </summary>
    public Shader originalShader = defaultShader;
    public static Shader transparencShader = Shader.Find("Presenter/CutOff");
    public static Shader panoShader = Shader.Find("Presenter/Panorama");
    private bool isChanged;
    /// <summary>
    /// Decides how TransferPropertiesFrom treats this material as a source; in DnDTexture only
    /// SYMBOL and SYMBOL_PREVIEW use the slot logic.
    /// </summary>
    private PresenterMaterialTyp materialType;

    public PresenterMaterialTyp MaterialType {
        get { return materialType; }
        set { materialType = value; }
    }

    /// <summary>
    /// Bit mask of the slots that changed: slot n sets bit 2^n, so slot 1 sets 2 and slot 2 sets 4.
    /// A full reset clears it to 0, and undo copies it.
    /// </summary>
    public int textureChanged;

    /// <summary>
    /// Bit mask of changed colors: 1 for _Color, 4 for _Emission and 8 for _ReflectColor; a full
    /// reset sets it to 16.
    /// </summary>
    public int colorChanged;
    public bool isUsed;
    private float[] currImgAspects;
    /// <summary>
    /// Read only by setLogoOffset, negated, through logoCycle; with the initial logoCycle, index 0
    /// picks entry 1 and gives an offset of (-2000, 0).
    /// </summary>
    public static Vector2[] dirOffset = { new Vector2(0,0),
                                            new Vector2(2000.0f, 0),
                                            new Vector2(3000.0f, 0),
                                            new Vector2(4000.0f, 0),
                                            new Vector2(5000.0f, 0),
		                            new Vector2(6000.0f, 0)		
                            };
    public enum PresenterMaterialTyp
    {
        IMAGE, DRAG_IMAGE, SYMBOL, SYMBOL_PREVIEW, MATERIAL, DRAG_MATERIAL, FUNCTION, DRAG_FUNCTION, RENDER_TEX, DUPLICATE
    }

    /// <summary>
    /// GameObjects that render with this material; disable_ZeltbodenShd walks them, so each needs a
    /// parent transform.
    /// </summary>
    private List<GameObject> userList;
    /// <summary>
    /// Image type of the last texture given to DnDTexture; TransferPropertiesFrom reads it on the
    /// source of a DRAG_IMAGE drop.
    /// </summary>
    private PRES_Texture2D.ImageType imageTyp;
    /// <summary>
    /// The slot that setTexProperty() writes to; DnDTexture sets it for symbols, and
    /// TransferPropertiesFrom sets it for drops.
    /// </summary>
    private int currentTexSlot;
	
    public PRES_Material(Shader shader) : this(shader, PresenterMaterialTyp.IMAGE)
    {
    }

    /// <summary>
    /// setUp runs before the type is set; with no source material the name becomes
    /// nullMaterial-null.
    /// </summary>
    public PRES_Material(Shader shader, PresenterMaterialTyp type) : base(shader)
    {
        setUp(null);
        materialType = type;
    }

    /// <summary>
    /// A copy of the material; a PRES_Material is copied with its slots, counters and type.
    /// </summary>
    public PRES_Material(Material material) : base(material)
    {
        // The copy runs through resetTo with reset and undo both true, the same path that
        // duplicate uses.
        setUp(material);
    }

    /// <summary>
    /// The type is set after the copy, so it replaces any type copied from a PRES_Material source.
    /// </summary>
    public PRES_Material(Material material, PresenterMaterialTyp type) : this(material)
    {
        materialType = type;
    }

    /// <summary>
    /// Order matters: the user list must exist before resetTo runs, because its first step walks
    /// userList.
    /// </summary>
    private void setUp(Material material)
    {
        userList = new List<GameObject>();
        // arrowVec[0] holds red and green of FloatHelper_Color and arrowVec[1] holds blue and
        // alpha, so these start values read back as (1, 1, 0, 0).
        arrowVec = new Vector2[2] { Vector2.one, Vector2.zero };
        scalevec = Vector2.one;
        initialize(material);
        if (material is PRES_Material)
        {
            resetTo((PRES_Material)material, true, true);
        }
    }

    /// <summary>
    /// Users are kept in call order, duplicates included, until clear empties the list.
    /// </summary>
    public void addUser(GameObject go)
    {
        userList.Add(go);
    }
    
    /// <summary>
    /// Indexes follow the order of addUser calls; an index outside the list throws.
    /// </summary>
    public GameObject getUser(int i)
    {
        return userList[i];
    }

    /// <summary>
    /// Rebuilds all slots empty, then swaps two stock shaders for Presenter ones before the result
    /// is stored in originalShader.
    /// </summary>
    private void initialize(Material material)
	{
	    if(material != null)
		{
            name = material.name;
		}
		else
		{
            name = "nullMaterial-null";
		}
        texSlots = new TextureSlot[TexturePropertyNames.Length];
        for (int i = 0; i < TexturePropertyNames.Length; i++)
        {
            texSlots[i] = new TextureSlot(this, TexturePropertyNames[i]);
        }
        if (shader.name == "Bumped Diffuse")
        {
            shader = Shader.Find("Presenter/Diffuse");
        }
        else if (shader.name == "Particles/Multiply"){
            shader = Shader.Find("Presenter/Shadow");
        }
        originalShader = shader;
    }	
	
	public PRES_Texture2D DnDTexture
	{
		get
		{
            // When the main texture is not a PRES_Texture2D, a new wrapper with its pixels is
            // returned on each get, and mainTexture itself is left unchanged. Without a main
            // texture there is none.
            if (mainTexture == null)
            {
                return null;
            }
            // Only the exact type counts, so a subclass of PRES_Texture2D would also get a new
            // wrapper.
            if (!mainTexture.GetType().Equals(typeof(PRES_Texture2D)))
			{
                return new PRES_Texture2D((Texture2D)mainTexture, true);
			}
            return (PRES_Texture2D)mainTexture;
		}
        set
        {
            // No texture leaves the material's texture as it is.
            if (value == null) return;
            // Shadows on users are turned back on first; only a CUTOFF image turns them off again
            // below.
            disable_ZeltbodenShd(false);
            // Kept so that TransferPropertiesFrom can branch on the image type of a dragged
            // source.
            imageTyp = value.currentImageType;
            value.anisoLevel = 5;
            value.filterMode = FilterMode.Trilinear;

            // Symbols spread textures over slots; any other type only gets a stock shader and the
            // main texture.
            if (this.materialType == PRES_Material.PresenterMaterialTyp.SYMBOL || this.materialType == PRES_Material.PresenterMaterialTyp.SYMBOL_PREVIEW)
            {
                // Leaving the cut-out shader empties slot 0 and restores originalShader, so the
                // Presenter lookup below starts from that shader's name.
                if (this.shader == transparencShader)
                {
                    texSlots[0].reset();
                    base.shader = originalShader;
                }
         
                currentTexSlot = 0;

                // IMAGE and MOVED go to logo slot 1, switching to Presenter/X for a shader named X
                // when that exists. CUTOFF and PANO go to slot 0 and empty the logo slot. Any
                // other image type stays in slot 0 with no shader change.
                if (imageTyp.Equals(PRES_Texture2D.ImageType.IMAGE) || imageTyp.Equals(PRES_Texture2D.ImageType.MOVED))
                {
                    if (Shader.Find("Presenter/" + shader.name) != null)
                    {
                        this.shader = Shader.Find("Presenter/" + shader.name);
                    }
                    currentTexSlot = 1;
                    if (imageTyp.Equals(PRES_Texture2D.ImageType.MOVED))
                    {
                        // Only MOVED logos are animated each frame, with the handler attached once.
                        // Other images unsubscribe, so the handler never stays attached after the
                        // image type changes.
                        Zentrale.mainloop -= new EventHandler(Zentrale_mainloop);
                        Zentrale.mainloop += new EventHandler(Zentrale_mainloop);
                    }
                    else
                    {
                        Zentrale.mainloop -= new EventHandler(Zentrale_mainloop);
                    }
                       
				}
				else if (imageTyp.Equals(PRES_Texture2D.ImageType.CUTOFF) || imageTyp.Equals(PRES_Texture2D.ImageType.PANO))
                {
                    currentTexSlot = 0;
				    if (imageTyp.Equals(PRES_Texture2D.ImageType.CUTOFF))
                    {
                        shader = transparencShader;
                        disable_ZeltbodenShd(true);
                    }
				    else
                    {
                        shader = panoShader;
                    }
                  
                    texSlots[1].reset();

				}
                texSlots[currentTexSlot].setTexture(value);
                // Example: a logo in slot 1 does textureChanged |= 2 and leaves the bits of other
                // slots as they were.
                textureChanged |= (int)Mathf.Pow(2f, currentTexSlot);
            }
            else
            {
                // Uses the enum's order: types not above IMAGE get Diffuse and the rest get
                // Transparent/Diffuse. No slot is touched, so use counts do not change.
                shader = imageTyp <= PRES_Texture2D.ImageType.IMAGE ? Shader.Find("Diffuse") : Shader.Find("Transparent/Diffuse");
                base.mainTexture = value;

            }
        }
	} 

    /// <summary>
    /// Handler for Zentrale.mainloop; only the logo slot scrolls.
    /// </summary>
    public void Zentrale_mainloop(object sender, EventArgs e)
    {
        texSlots[1].scaleOffsetOverTime();
    }

    /// <summary>
    /// TextureSlot.setTexture reaches this overload, so slot textures raise both events. Calls with
    /// a plain Texture bind to Material.SetTexture and raise nothing.
    /// </summary>
    public void SetTexture(string propertyName, PRES_Texture2D texture)
	{
		base.SetTexture(propertyName, texture);

		if(texture != null)
		{
            if (PRES_MaterialChangedEvent != null)
            {
                PRES_MaterialChangedEvent(texture, new PRES_MaterialTexEventArgs(texture.ImgAspectRatio, texture.currentImageType, texture.name));
            }
            if (PRES_MaterialTexPropEvent != null)
            {
                PRES_MaterialTexPropEvent(this, new PRES_MaterialPropsEventArgs(scalevec, offsetvec));
            }
		}

	}

    /// <summary>
    /// Hides Material.GetColor, so it applies only through a PRES_Material reference. A real shader
    /// property wins; otherwise FloatHelper_Color is built from arrowVec, and any other name reads
    /// as white.
    /// </summary>
    public new Color GetColor(string propertyName)
    {
        if (HasProperty(propertyName))
        {
            return base.GetColor(propertyName);
        }
        else if (propertyName == "FloatHelper_Color")
        {
            Color color = new Color(arrowVec[0].x, arrowVec[0].y, arrowVec[1].x, arrowVec[1].y);
            return color;
        }
        return Color.white;
    }

    /// <summary>
    /// Also applies only through a PRES_Material reference. Example: FloatHelper_Color (0.3, 0.7,
    /// 0.1, 0.2) stores arrowVec[0] = (0.3, 0.7) and arrowVec[1] = (0.1, 0.2), and 0.3 goes to
    /// _WaveScale if the shader has it. Unknown names are ignored.
    /// </summary>
    public new void SetColor(string propertyName, Color color)
    {
        if(HasProperty(propertyName)){
            base.SetColor(propertyName, color);
        }
        else if(propertyName == "FloatHelper_Color")
        {
            arrowVec[0].x = color.r;
            arrowVec[0].y = color.g;
            arrowVec[1].x = color.b;
            arrowVec[1].y = color.a;
            if (HasProperty("_WaveScale"))
            {
                SetFloat("_WaveScale", arrowVec[0].x);
            }
        }
    }
    
    /// <summary>
    /// Keeps the current alpha. Example: (0.6, 0.5, 0.4) gives _Emission (0.5, 0.4, 0.3) on
    /// VertexLit, Ambient or Panorama shaders and _ReflectColor (0.8, 0.75, 0.7) on Reflective
    /// ones; each write is flagged in colorChanged.
    /// </summary>
    public void setColorFromTable(Color value)
    {
        value.a = base.color.a;
        if (shader.name.EndsWith("VertexLit") || shader.name.EndsWith("Ambient") || shader.name.EndsWith("Panorama"))
        {
            SetColor("_Emission", value - new Color(0.1f, 0.1f, 0.1f, 1));
            colorChanged |= 4;
        }
        SetColor("_Color", value);
        colorChanged |= 1;
        if (shader.name.Contains("Reflective"))
        {
            SetColor("_ReflectColor", Color.Lerp(value, Color.white, 0.5f));
            colorChanged |= 8;
        }

        if (PRES_MaterialChangedEvent != null)
        {
            PRES_MaterialChangedEvent(value, new PRES_MaterialTexEventArgs(1, PRES_Texture2D.ImageType.NONE, "_Color_", value));
        }
    }

    /// <summary>
    /// For a DRAG_FUNCTION source, its value picks the slot to edit.
    /// </summary>
    private string function;
    public string Function
    {
        set { function = value; }
        get { return function; }
    }

    public void setTexProperty()
    {
        setTexProperty(currentTexSlot);
    } 

    /// <summary>
    /// Gives slot t the current scale and offset and applies them to its texture property.
    /// </summary>
    internal void setTexProperty(int t)
    {
        // The offset is stored first because doScale computes the centred offset from it. Example:
        // offset (0, 0) and scale (2, 2) give a material offset of (-0.5, -0.5), so the centre
        // stays in place.
        texSlots[t].setOffsetValue(offsetvec);
        texSlots[t].doScale(scalevec, true);
    }

    /// <summary>
    /// Staged scale and offset, which belong to whichever slot is applied next.
    /// </summary>
    private Vector2 offsetvec, scalevec;
    /// <summary>
    /// arrowVec[0].y is set per shader family on material drops, and arrowVec[1] is added to the
    /// scrolling logo offset.
    /// </summary>
    private Vector2[] arrowVec;

	/// <summary>
	/// Writes to uv1 of each active user's shared mesh, so every object sharing that mesh changes.
	/// The scale is halved first: with scale (1, 1) and zero offset, uv 1 becomes (1 - 0.5) / 0.5 +
	/// 0.5 = 1.5.
	/// </summary>
	private void logoTexChanged(Vector2 scale, Vector2 offset)
	{
		scale *= 0.5f;
        foreach (GameObject user in userList)
        {
            if(!user.active)
            {
                continue;
            }
            Mesh mesh = user.GetComponent<MeshFilter>().sharedMesh;
            Vector2[] uv1 = mesh.uv;
            for (int i = 0; i < uv1.Length; i++)
            {
                uv1[i] = Vector2.Scale(uv1[i] - new Vector2(0.5f, 0.5f), new Vector2(1f / scale.x, 1f / scale.y)) + new Vector2(0.5f, 0.5f);
                uv1[i] -= offset;	
            }
            mesh.uv1 = uv1;

        }
        return;
	}
    /// <summary>
    /// -1 means no logo cycle yet; TransferPropertiesFrom and SetTextureOffset start it at 0, and a
    /// full reset sets it back to -1.
    /// </summary>
    public int logoCycleInd = -1;
    public int[] logoCycle = {1,2,3,4,5};
    /// <summary>
    /// Needs logoCycleInd between 0 and 4, because -1 makes the array read throw.
    /// </summary>
    private void setLogoOffset()
    {
        offsetvec = -dirOffset[logoCycle[logoCycleInd]];

    }

    /// <summary>
    /// Scales around the centre: a scale of 2 gives an offset of 0.5 - 0.5 * 2 = -0.5 on both axes.
    /// </summary>
    private void setCenterScaled(string TexPropName, float scale)
    {
        SetTextureScale(TexPropName, new Vector2(scale, scale));
        SetTextureOffset(TexPropName, (Vector2.Scale(-new Vector2(0.5f, 0.5f), new Vector2(scale, scale))) + new Vector2(0.5f, 0.5f));
    }

    public bool allowTexTransform = true;

    /// <summary>
    /// The source's MaterialType chooses what is copied; any type not listed here, such as SYMBOL,
    /// only clears Function.
    /// </summary>
    public void TransferPropertiesFrom(PRES_Material source)
    {
        if (source.materialType == PresenterMaterialTyp.FUNCTION)
        {
            this.Function = source.Function;
        }
        else
        {
            this.Function = "";
        }

        if (source.materialType == PresenterMaterialTyp.IMAGE || source.materialType == PresenterMaterialTyp.FUNCTION)
        {
            color = source.color;
            // The source's DnDTexture getter may return a new wrapper when its main texture is a
            // plain Texture2D.
            DnDTexture = source.DnDTexture;
        }
        else if (source.materialType == PresenterMaterialTyp.MATERIAL)
        {
            // A full reset without undo; PRES_RenderMaterial overrides this overload to render
            // again instead.
            resetTo(source);
        }
        else if (source.MaterialType == PresenterMaterialTyp.DRAG_FUNCTION)
        {
            // _EditMatN_ makes slot N the slot being edited. A function name that matches no case
            // keeps the previous slot.
            if (source.Function == "_EditMat0_")
            {
                currentTexSlot = 0;
            }
            else if (source.Function == "_EditMat1_")
            {
                currentTexSlot = 1;
            }
            else if (source.Function == "_EditMat2_")
            {
                currentTexSlot = 2;
            }
            else if (source.Function == "_ColorOnly_")
            {
                
                setColorFromTable(source.color);
                currentTexSlot = 0;
            }
            // The chosen slot's stored transform becomes the staged one, so later edits continue
            // from it; its bit is set, for example 4 for slot 2.
            scalevec = texSlots[currentTexSlot].scalevec;
            offsetvec = texSlots[currentTexSlot].offsetvec;
            textureChanged |= (int)Mathf.Pow(2f, currentTexSlot);
        }
        else if (source.MaterialType == PresenterMaterialTyp.DRAG_IMAGE)
        {
            // For a symbol, the setter places the image and updates currentTexSlot before the
            // lines below read it.
            DnDTexture = source.DnDTexture;
            if (source.imageTyp == PRES_Texture2D.ImageType.TEXTURE)
            {
                setColorFromTable(source.color);
            }
            scalevec = texSlots[currentTexSlot].scalevec;
            // The first IMAGE logo dropped starts the cycle at dirOffset[logoCycle[0]]; later
            // drops keep the slot's own offset.
            if (source.imageTyp == PRES_Texture2D.ImageType.IMAGE && logoCycleInd < 0)
            {
                logoCycleInd = 0;

                setLogoOffset();
            }
            else
            {

                offsetvec = texSlots[currentTexSlot].offsetvec;
            }
            setTexProperty();
        }

        else if (source.MaterialType == PresenterMaterialTyp.DRAG_MATERIAL)
        {

            // Passing false keeps the main and logo textures and the old color's RGB, and the bump
            // slot becomes current.
            resetTo(source, false);
            currentTexSlot = 2;
            // First match wins: arrowVec[0].y becomes 0 for Bumped and Water and 1 for Transparent
            // and Glass, so a name containing both Bumped and Transparent counts as Bumped.
            if (shader.name.Contains("Bumped"))
            {
                arrowVec[0].y = 0;
                textureChanged |= (int)Mathf.Pow(2f, currentTexSlot);
            }
            else if (shader.name.Contains("Transparent"))
            {
                arrowVec[0].y = 1;
            }
            else if (shader.name.Contains("Glass"))
            {
                arrowVec[0].y = 1;
                color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                colorChanged |= 1;
            }
            else if (shader.name.Contains("Water"))
            {
                arrowVec[0].y = 0;
                color = Color.white;
                colorChanged |= 1;
            }
        }
    }

    internal virtual void resetTo(PRES_Material resetMaterial)
    {
        resetTo(resetMaterial, true,false);
    }

    internal virtual void resetTo(PRES_Material resetMaterial, bool reset)
    {
        resetTo(resetMaterial, reset, false);
    }

    /// <summary>
    /// With reset, every slot is emptied first; without undo it also restarts the masks and logo
    /// cycle and raises _Reset_. Undo copies the bookkeeping state too. With both false, the main
    /// and logo textures are skipped.
    /// </summary>
    internal virtual void resetTo(PRES_Material resetMaterial, bool reset, bool undo)
    {
        disable_ZeltbodenShd(false);
        int i;
        if (reset)
        {
            for (i = 0; i < TexturePropertyNames.Length; i++)
            {
                texSlots[i].reset();
            }
        }

        // The shader is set first because the HasProperty checks below read the new shader.
        shader = resetMaterial.shader;
        for (i = 0; i < TexturePropertyNames.Length; i++)
        {
            string text = TexturePropertyNames[i];
            if (!base.HasProperty(text))
            {
                continue;
            }
            if (!reset && !undo)
            {
                if (text == "_MainTex") continue;
                if (text == "_LogoTex") continue;
            }
            Texture texture = !resetMaterial.HasProperty(text) ? null : resetMaterial.GetTexture(text);
			
			if(texture != null)//null uebergibt die aktuelle texture
			{
				// A PRES_Texture2D goes through its slot so that its use count and aspect stay
				// right; any other texture binds to Material.SetTexture.
				if(texture.GetType() == typeof(PRES_Texture2D))
                {
					texSlots[i].setTexture((PRES_Texture2D)texture);
				}
                else
                {
					SetTexture(text, texture);
				}
			}
			// The scale comes from the source's material property and the offset from the source's
			// slot. Each call applies slot i again, and on slot 1 it can set logoCycleInd to 0,
			// which the steps after the loop overwrite.
			SetTextureScale(i, resetMaterial.HasProperty(text) ? resetMaterial.GetTextureScale(text) : new Vector2(1, 1));
            SetTextureOffset(i, ((Vector2)resetMaterial.GetTextureOffset(i)));

            
        }

        if (this.name != resetMaterial.name)
        {
            this.name = resetMaterial.name;
        }
		// Saved for the reset-false case. Example: old (1, 0, 0, 1) with a source alpha of 0.5
		// ends as (1, 0, 0, 0.5).
		Color color1 = color;
		for (i = 0; i < UsedColorNames.Length; i++)
        {
			if (HasProperty(UsedColorNames[i]) && resetMaterial.HasProperty(UsedColorNames[i]))
			{
				SetColor(UsedColorNames[i], resetMaterial.GetColor(UsedColorNames[i]));
			}
		}

        if (HasProperty("_Shininess") && resetMaterial.HasProperty("_Shininess"))
        {
            SetFloat("_Shininess", resetMaterial.GetFloat("_Shininess"));
        }
		if(!reset)
		{
			color = new Color(color1.r,color1.g,color1.b,color.a);
		}
        else
        {

            if(!undo)
            {
                // A full reset restarts the logo cycle, masks and slot, puts the FloatHelper_Color
                // pair back to (1, 1, 0, 0) and stops scrolling.
                logoCycleInd = -1;
                textureChanged = 0;
                colorChanged = 16;
                currentTexSlot = 0;
                arrowVec = new Vector2[2] { Vector3.one, Vector3.zero };
                Zentrale.mainloop -= new EventHandler(Zentrale_mainloop);

                if (PRES_MaterialChangedEvent != null)
                {
                    PRES_MaterialChangedEvent(this, new PRES_MaterialTexEventArgs(1, PRES_Texture2D.ImageType.NONE, "_Reset_"));
                }
            }

            
        }
        if (undo)
        {
            // Undo takes the bookkeeping, MaterialType included, from the source, and attaches
            // scrolling once only when the logo slot now holds a MOVED image.
            arrowVec = resetMaterial.arrowVec;
            if (texSlots[1].ImageType == PRES_Texture2D.ImageType.MOVED)
            {
                Zentrale.mainloop -= new EventHandler(Zentrale_mainloop);
                Zentrale.mainloop += new EventHandler(Zentrale_mainloop);
            }
            else
            {
                Zentrale.mainloop -= new EventHandler(Zentrale_mainloop);
            }
            logoCycle = resetMaterial.logoCycle;
            logoCycleInd = resetMaterial.logoCycleInd;
            this.textureChanged = resetMaterial.textureChanged;
            this.colorChanged = resetMaterial.colorChanged;
            currentTexSlot = resetMaterial.currentTexSlot;
            MaterialType = resetMaterial.MaterialType;
            if (PRES_MaterialTexPropEvent != null)
            {

                // The y offset comes from arrowVec[0].y: a value of 1 gives -0.1.
                PRES_MaterialTexPropEvent(this, new PRES_MaterialPropsEventArgs(texSlots[0].scalevec, new Vector2(texSlots[0].offsetvec.x, arrowVec[0].y/-10f)));
            }
        }
    }
    /// <summary>
    /// Only users whose renderer rendererIsZeltboden reports have disableShd called on their parent
    /// symbol; a user without a parent transform makes the loop throw.
    /// </summary>
    private void disable_ZeltbodenShd(bool b)
    {
        foreach (GameObject go in userList)
        {
            
            
            PresenterSymbol ps = (PresenterSymbol)go.transform.parent.gameObject;
            if (ps.rendererIsZeltboden(go.renderer))
            {
                ps.disableShd(b);
            }
        }
    }
	
	/// <summary>
	/// Returns the slot's stored value boxed, not the material property, so callers cast it to
	/// Vector2.
	/// </summary>
	internal object GetTextureScale(int t)
	{
		return texSlots[t].scalevec;
	}
	
	internal object GetTextureOffset(int t)
	{
		return texSlots[t].offsetvec;
	}

    /// <summary>
    /// A name not in TexturePropertyNames gives index -1, and indexing the slots with it throws.
    /// </summary>
    internal void SetTextureOffsetFromProp(string s, Vector2 vector2)
    {
        SetTextureOffset(Array.IndexOf(TexturePropertyNames, s), vector2);

    }

    /// <summary>
    /// Applies slot t with the currently staged scale; the first offset set on the logo slot starts
    /// the logo cycle.
    /// </summary>
    internal void SetTextureOffset(int t, Vector2 vector2)
    {
        this.offsetvec = vector2;
        setTexProperty(t);
        if (t == 1 && logoCycleInd < 0)
        {
            logoCycleInd = 0;
        }
    }

    internal void SetTextureScaleFromProp(string s, Vector2 vector2)
    {
        SetTextureScale(Array.IndexOf(TexturePropertyNames, s), vector2);
    }

    /// <summary>
    /// Applies slot t with the currently staged offset, so it still uses the old offset when called
    /// before SetTextureOffset.
    /// </summary>
    internal void SetTextureScale(int t, Vector2 vector2)
    {
        this.scalevec = vector2;
        setTexProperty(t);
    }

    /// <summary>
    /// Detaches scrolling, forgets the users and releases every slot, which lowers each held
    /// texture's use count once.
    /// </summary>
    internal virtual void clear()
    {
        Zentrale.mainloop -= new EventHandler(Zentrale_mainloop);
        userList.Clear();
        for (int i = 0; i < texSlots.Length; i++)
        {
            texSlots[i].reset();
        }
        
    }

    /// <summary>
    /// resetTo in undo mode copies the slots, masks, logo state and arrowVec.
    /// </summary>
    internal PRES_Material duplicate()
   {
        PRES_Material m = new PRES_Material(this.shader, this.MaterialType);
        m.resetTo(this, true, true);
        return m;
   }

   
    private partial class TextureSlot
    {
        
        public Vector2 scalevec, offsetvec;
        private string propertyName;
		/// <summary>
		/// setTexture uses the ratio of the new aspect to the old one to rescale y.
		/// </summary>
		private float imgAspectRatio;
        internal PRES_Texture2D.ImageType ImageType;
        private PRES_Material mat;
        private PRES_Texture2D texture;

        public TextureSlot(PRES_Material mat, string propertyName)
        {
            this.mat = mat;
            this.propertyName = propertyName;
            scalevec = Vector2.one;
            imgAspectRatio = 1f;
        }

        /// <summary>
        /// Empties the slot: its texture is released and taken off the material, scale, offset,
        /// aspect and image type start again.
        /// </summary>
        public void reset()
        {
            // The count drops only once here; setTexture relies on texture being null afterwards
            // so that it does not drop it again.
            if (texture != null)
            {
                texture.UsedCount--;
                texture = null;
                ((Material)mat).SetTexture(propertyName, null);
            }
            scalevec = Vector2.one;
            offsetvec = Vector2.zero;
            imgAspectRatio = 1f;
            ImageType = PRES_Texture2D.ImageType.NONE;
        }

        public void setTexture(PRES_Texture2D tex)
        {
            if (tex != null)
            {
				// A texture of another image type restarts the slot, discarding the previous scale
				// and offset.
				if(!ImageType.Equals(tex.currentImageType))
				{
					reset();
				}

                this.ImageType = tex.currentImageType;
                // Example: going from aspect 1 to aspect 2 doubles scalevec.y, and a following
                // aspect of 1.5 multiplies it by 0.75. CUTOFF images keep their scale.
                if (ImageType != PRES_Texture2D.ImageType.CUTOFF)
                {
                    scalevec.y *= tex.ImgAspectRatio / imgAspectRatio;
                }
				imgAspectRatio = tex.ImgAspectRatio;
            }

            // Setting the same texture again drops its count and restores it, leaving it
            // unchanged; a null tex only releases the old one.
            if (texture != null)
            {
                texture.UsedCount--;
                
            }
            texture = tex;

            if (texture != null)
            {
                texture.UsedCount++;
            }
            if (mat.HasProperty(propertyName))
            {
                mat.SetTexture(propertyName, tex);
            }
        }

        /// <summary>
        /// With center false, only the scale is written and the material offset is left alone.
        /// </summary>
        public void doScale(Vector2 v, bool center)
        {
            this.scalevec = v;  
            mat.SetTextureScale(propertyName, scalevec);
            if (center)
            {

                mat.SetTextureOffset(propertyName, Vector2.Scale(offsetvec - new Vector2(0.5f,0.5f), scalevec) + new Vector2(0.5f,0.5f));
            }
            
        }

        public void setOffsetValue(Vector2 v)
        {

            offsetvec = v;
        }

        internal void resetToOrig()
        {

        }

        /// <summary>
        /// The offset grows with real time: offsetvec (0.01, 0) after 10 s gives (0.4, 0) plus
        /// arrowVec[1]. realtimeSinceStartup ignores Time.timeScale.
        /// </summary>
        internal void scaleOffsetOverTime()
        {
            float time = Time.realtimeSinceStartup;
            mat.SetTextureOffset(propertyName, Vector2.Scale(offsetvec * 4 , new Vector2(time, time)) + new Vector2(mat.arrowVec[1].x, mat.arrowVec[1].y));
        }
    }

    public class PRES_MaterialTexEventArgs: EventArgs
    {
        public float ratio;
        public PRES_Texture2D.ImageType type;
        public Color color;
        public string name = "";

        /// <summary>
        /// When no color is given, it defaults to white.
        /// </summary>
        public PRES_MaterialTexEventArgs(float ratio, PRES_Texture2D.ImageType type, string name, Color color)
        {
            init(ratio, type, name, color);
        }

        public PRES_MaterialTexEventArgs(float ratio, PRES_Texture2D.ImageType type, string name)
        {
            init(ratio, type, name, Color.white);
        }

        private void init(float ratio, PRES_Texture2D.ImageType type, string name, Color color)
        {
            this.ratio = ratio;
            this.type = type;
            this.name = name;
            this.color = color;
        }
    }

    public class PRES_MaterialPropsEventArgs : EventArgs
    {
        public Vector2 scale;
        public Vector2 offset;

        public PRES_MaterialPropsEventArgs(Vector2 scale, Vector2 offset)
        {
            this.scale = scale;
            this.offset = offset;
        }
    }
}
