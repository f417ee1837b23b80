/*
 * Material thumbnail: setting the material before base setup makes it a sphere; the description is
 * looked up in the text list.
 */
using UnityEngine;

// erbt von PresImagePlane
public class PresMaterialPlane : PresImagePlane {

    public PresMaterialPlane(GameObject parent, object mat):base(parent, mat) {}
    public override string getDesciption() {
      return Zentrale.getTextListEntry(name);
    }
    protected override void initializeTexture(object mat) {
        material = (PRES_Material)mat;
        name = material.name;
    }
}
