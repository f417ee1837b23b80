using UnityEngine;

/// <summary>
/// A scene piece ("SC_" keys): the symbol as it is, one copy at each placement of its data.
/// </summary>
class PresenterSceneObject : APresenterObject
{
    private GameObject template;
    private GameObject[] sceneGo = new GameObject[0];

    /// <summary>Keeps a copy of the symbol, since the caller destroys the one it hands in.</summary>
    public PresenterSceneObject(GameObject go, float[][] data)
    {
        template = Instantiate(go) as GameObject;
        template.name = go.name;
        template.active = false;
        updateMeshes(data);
    }

    public override void updateMeshes(float[][] data)
    {
        base.updateMeshes(data);
        foreach (GameObject g in sceneGo) DestroyImmediate(g, true);
        sceneGo = new GameObject[data == null ? 0 : data.Length];
        for (int i = 0; i < sceneGo.Length; i++)
        {
            sceneGo[i] = Instantiate(template) as GameObject;
            sceneGo[i].name = template.name + i;
            sceneGo[i].SetActiveRecursively(true);
            sceneGo[i].transform.parent = transform;
            Matrix4x4 m = getTransformMatrix(i);
            sceneGo[i].transform.position = getPositionFromMatrix(m);
            sceneGo[i].transform.rotation = Quaternion.AngleAxis(getYAngle(i), Vector3.up);
            sceneGo[i].transform.localScale = getScaleFromData(i);
        }
    }

    public override void destroyPO()
    {
        updateMeshes(null);
        DestroyImmediate(template, true);
        DestroyImmediate(this, true);
    }
}
