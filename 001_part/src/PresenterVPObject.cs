using UnityEngine;

partial class PresenterVPObject : APresenterObject {

	/// <summary>
	/// Viewpoint objects only set the view from data; null data leaves the current view as is.
	/// </summary>
	private FPSWalker walkScript;
    private Zentrale zentrale = Zentrale.getInstance();
    public PresenterVPObject(GameObject go, float[][] data) {
        this.floatArray = data;
		setVP();	
	}

	
	public override void updateMeshes(float[][] data) {
		
        base.updateMeshes(data);
        
        if(data != null) {
            setVP();
		}		
	}

}
