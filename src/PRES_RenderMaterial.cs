/*
 * Gives a symbol's renderer a material whose main texture is a snapshot taken once by its own
 * camera. The one-argument resetTo renders again instead of copying, and clear also destroys the
 * symbol and the renderer.
 */
using UnityEngine;

public partial class PRES_RenderMaterial : PRES_Material
{
	private RenderTexture rt;
	private Vector3 meshExtends;
	private int texSize = 256;
   	private Vector3 mNormal;
	private PresenterSymbol ps;
	private Renderer renderer;
	private string camname;

	/// <summary>
	/// The wrapping copy runs through resetTo in undo mode, which is how this material takes the
	/// RENDER_TEX type.
	/// </summary>
	public PRES_RenderMaterial(Material material, PresenterSymbol ps, Renderer renderer) : base(new PRES_Material(material, PresenterMaterialTyp.RENDER_TEX))
	{
		this.ps = ps;
		this.renderer = renderer;
		camname = "SCam_" + renderer.name + ps.name;
		createRT();

	}

	/// <summary>
	/// Renders the symbol into a new texture with a camera of its own, named camname, that looks at
	/// the renderer's bounds, and makes that texture the main texture.
	/// </summary>
	internal void createRT()
	{
		rt = new RenderTexture(texSize, texSize, 16);
		rt.name = camname;
		GameObject camGo = GameObject.Find(camname);
		if (camGo == null) camGo = new GameObject(camname, typeof(Camera));
		Camera cam = camGo.camera;
		cam.enabled = false;
		cam.targetTexture = rt;
		Bounds b = renderer.bounds;
		meshExtends = b.extents;
		mNormal = Vector3.back;
		// The camera sits on the +z side looking toward -z; centre (0, 0, 0) with extents (1, 1,
		// 1) puts it near (0, 0, 2.73).
		cam.transform.position = b.center - mNormal * (meshExtends.magnitude + 1f);
		cam.transform.rotation = Quaternion.LookRotation(mNormal);
		cam.Render();
		mainTexture = rt;
	}

	internal override void resetTo(PRES_Material resetMaterial)
	{  
        createRT();
    }

    internal override void clear()
    {
        base.clear();
        Debug.Log("----------------------------------------------------");
        rt = null;
         if(ps != null)
         {
             ps.destroy();
         }
         if(renderer != null)
         {
             DestroyImmediate(renderer,true);
         }
    }
}
