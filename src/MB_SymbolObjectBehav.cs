using UnityEngine;

/// <summary>
/// MB_SymbolObjectBehav
/// adds a mirrorReflection component to a symbol/treeMaterial when it was created as mirror 
/// </summary>
/// <remarks>
/// 15.02.2012: recreated
/// </remarks>
public class MB_SymbolObjectBehav : MonoBehaviour
{
    private string _name;
    private PRES_Material material;

    /// <summary>
    /// The renderer's shared material must be a PRES_Material, or the cast throws.
    /// </summary>
    void Awake()
    {
        material = (PRES_Material)renderer.sharedMaterial;
        material.PRES_MaterialChangedEvent += MB_SymbolObjectBehav_PRES_MaterialChangedEvent;
    }

    void OnDestroy()
    {
        // The material may outlive this object.
        material.PRES_MaterialChangedEvent -= MB_SymbolObjectBehav_PRES_MaterialChangedEvent;
    }

    void MB_SymbolObjectBehav_PRES_MaterialChangedEvent(object sender, PRES_Material.PRES_MaterialTexEventArgs e)
    {
        // Only the reset event rechecks the shader. Mirror shaders add the reflection and other
        // shaders remove it.
        if (e.name == "_Reset_")
        {
            Debug.Log(gameObject.name);
            if (((PRES_Material)sender).shader.name.Contains("Mirror_Ground"))
            {
                // One reflection is enough, however often the reset comes.
                if (gameObject.GetComponent<MirrorReflection_symbolObject>() == null)
                    gameObject.AddComponent<MirrorReflection_symbolObject>();
            }
            else
                Destroy(gameObject.GetComponent<MirrorReflection_symbolObject>());

        }
    }
}
