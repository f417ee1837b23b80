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

	
	/// <summary>
	/// Hands the viewpoints of the data to the walker (position and yaw of each row) and puts it at
	/// the first.
	/// </summary>
	private void setVP() {
		if(floatArray == null) return;
		walkScript = zentrale.getFPSBehaviour();
		Vector4[] vps = new Vector4[floatArray.Length];
		for(int i = 0; i < vps.Length; i++) {
			Vector3 p = getPositionFromData(i);
			vps[i] = new Vector4(p.x, p.y, p.z, getYAngle(i));
		}
		walkScript.setViewpoints(vps);
		walkScript.setFirstViewPoint();
	}

	public override void updateMeshes(float[][] data) {
		
        base.updateMeshes(data);
        
        if(data != null) {
            setVP();
		}		
	}

}
