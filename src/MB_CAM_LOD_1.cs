using UnityEngine;

/// <summary>
/// MB_CAM_LOD_1
/// </summary>
/// <remarks>
/// 15.02.2012: recreated
/// </remarks>
public class MB_CAM_LOD_1 : MonoBehaviour
{
    private RenderTexture renderTexture;

    private GameObject shaderCamera;

    private float[] cullDist = new float[32];



    void Awake()
    {


    }


    /// <summary>
    /// Removes the helper camera so this camera alone draws the full 650 range again.
    /// </summary>
    void OnDisable()
    {

        Object.DestroyImmediate(shaderCamera);
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.farClipPlane = 650f;


    }

    void OnEnable()
    {

        // This camera covers only the near range, and the helper camera draws everything beyond
        // it.
        camera.farClipPlane = 20f;
    }

    void OnPreRender()
    {
        if (!enabled || !gameObject.active)
            return;

        if (!shaderCamera)
        {
            shaderCamera = new GameObject("LOD Camera", new System.Type[] { typeof(Camera) });
            shaderCamera.camera.enabled = false;
            shaderCamera.camera.depth = -3F;//verhindert Roten Hintergrund Glitch / pink wenn ausserhalb des
            //rendertextures


            shaderCamera.hideFlags = HideFlags.DontSave;
            shaderCamera.camera.transform.parent = camera.transform;

            // Only depth is cleared, so the helper's far image stays behind near objects.
            camera.clearFlags = CameraClearFlags.Depth;

            Camera c = shaderCamera.camera;
            c.CopyFrom(camera);//sicher stellen das alle einstellunge übernommen werden was persönlich geändert wurde

            c.enabled = false;//wichtsig sonts könnte es zu rekursuon kommen weil Camera auch als komponente hier an diesen Objekt hängt


            c.backgroundColor = new Color(1f, 1f, 1f, 0f);//any area not rendered over will be transparent

            c.clearFlags = CameraClearFlags.SolidColor;

            c.cullingMask = 1 << LayerMask.NameToLayer("lod_1") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("raycheckForZ") | 1 << LayerMask.NameToLayer("terrain") | 1 << LayerMask.NameToLayer("TransparentFX");

        }
        // The near plane starts 2 units inside this camera's far plane so the two ranges overlap.
        // A far plane of 20 gives a near plane of 18.
        shaderCamera.camera.nearClipPlane = camera.farClipPlane - 2F;
        shaderCamera.camera.farClipPlane = 650;

        shaderCamera.camera.Render();



    }
}
