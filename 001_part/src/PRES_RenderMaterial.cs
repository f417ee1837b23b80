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

	public PRES_RenderMaterial(Material material, PresenterSymbol ps, Renderer renderer) : base(new PRES_Material(material, PresenterMaterialTyp.RENDER_TEX))
	{
		this.ps = ps;
		this.renderer = renderer;
		camname = "SCam_" + renderer.name + ps.name;
		createRT();

	}

	/// <summary>
	/// Only the render texture is rebuilt. None of the base reset, undo, or colour logic runs here.
	/// </summary>
	internal override void resetTo(PRES_Material resetMaterial)
	{  
        createRT();
    }

    internal override void clear()
    {
        base.clear();
        Debug.Log("----------------------------------------------------");
        rt = null;
         // The symbol and renderer are destroyed along with the material, so clear must run only
         // when both belong solely to this material.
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
