/*
 * Draws an on-screen menu with two buttons, one that moves the FPS view to its next viewpoint and
 * one that opens a file dialog; makeInvisible hides it.
 */
using UnityEngine;

public class PlayerMenue : MonoBehaviour, IMenue
{
	Zentrale zentrale;
	GUISkin skin;
	bool invisible = false;
	// Use this for initialization
	void Awake () {
		zentrale = Zentrale.getInstance();
	}
	void OnGUI () {
		// The skin is applied before the visibility check, so it is set even while the menu is
		// hidden.
		GUI.skin = skin;
		if (invisible) return;
		
		Rect r2 = new Rect(5,5,100,22);
		if (GUI.Button(r2, "viewpoints" )) {
			zentrale.getFPSBehaviour().setNextViewPoint();
		}
		Rect r3 = new Rect(5,25,100,22);
		if (GUI.Button(r3, "open" )) {
			zentrale.filedialog("open", 2);
		}
		
	}
	public void makeInvisible ( bool b){
		invisible = b;
	}
	public void setSkin ( GUISkin _skin) {
		skin = _skin;
	}
}
