/*
 * Puts one clone of the prefab at each data row and destroys the prefab, turning the ground
 * renderer off while the clones are shown.
 */
using System;
using UnityEngine;

class PresenterTerrrainObject : APresenterObject {

    private GameObject[] sceneGo;

    public PresenterTerrrainObject(GameObject go, float[][] data) {
        this.floatArray = data;
        this.sceneGo = new GameObject[data.Length];

        for(int i = 0; i < data.Length; i++) {
            sceneGo[i] = Instantiate(go) as GameObject;
            sceneGo[i].name = (go.name + i.ToString());
            setTransform(i);
        }
        DestroyImmediate(go, true);
        
    }


    public override void updateMeshes(float[][] data) {
        base.updateMeshes(data);
        bool b = data != null;
        //visible == false => Bodenprojektion wurde ausgeschaltet -> Boden wieder aktiv setzen
        for(int i=0; i<sceneGo.Length; i++) {
            // Null data hides the clones and turns the ground back on; data shows them, turns the
            // ground off and moves each clone again.
            Zentrale.getGroundRenderer().enabled = !b;
            sceneGo[i].SetActiveRecursively(b);
            if(b){
                setTransform(i);
            }
        }
        
    }


    private void setTransform(int i) {
        Zentrale.getGroundRenderer().enabled = false;
        // TER_DORINTH clones keep their own position.
        if ( !sceneGo[i].name.StartsWith("TER_DORINTH") ) {
            Debug.Log("getPositionFromData(i) " + getPositionFromData(i));
            sceneGo[i].transform.localPosition = getPositionFromData(i);
        }
    }

    /// <summary>
    /// Destroys the clones before the object itself.
    /// </summary>
    public override void destroyPO() {
        for(int i = 0; i < sceneGo.Length; i++) {
            DestroyImmediate(sceneGo[i], true);
        }
        Destroy(this);
    }

}
