/*
 * Screen flash that renders the scene once per flash, with a hidden helper camera, into a texture
 * of double screen size. OnGUI then draws that texture full-screen through a material whose alpha
 * decays. A flash call sets blend, and Update eases it toward zero. OnPreRender creates the helper
 * camera on first use and takes a snapshot when a flash starts. OnDisable destroys the camera and
 * the texture.
 */
using UnityEngine;
using System.Collections;

public class CamScreenFlash : MonoBehaviour
{
    Material mat;
    public Texture2D backgroundTex;
    public Color flashColor = Color.gray;
    public float blend;
    public bool inWork=true;
    public RenderTexture rTex;
    private GameObject shaderCamera;
    float curvel=1f;
    public float sTime=0.5f;

    void Awake()
    {
        mat = new Material(Shader.Find("FX/camScreenFlash"));
        // The background texture is passed to the shader only here, so later changes to it are not
        // applied.
        mat.SetTexture("_bgrTex", backgroundTex);
    }

    public void flash()
    {
        blend = 1f;
    }

    public void flash(float startAlpha)
    {
        blend = startAlpha;
    }

    public void flash(float startAlpha, float length)
    {
        sTime = length;
        blend = startAlpha;
    }

    IEnumerator doFlash(float startAlpha, float length)
    {
        yield return new WaitForEndOfFrame();
        sTime = length;
        blend = startAlpha;
    }

    void Update()
    {
        // Here inWork is only cleared, never set. Clearing it at the end of a fade stops the
        // drawing and lets OnPreRender take the next snapshot.
        if (blend > 0.001)
        {
            flashColor.a = blend;
            
            blend = Mathf.SmoothDamp(blend, 0, ref curvel, sTime * Mathf.Min(1f, blend));
            mat.color = flashColor;
            mat.SetColor("_Emission", flashColor);
                 
        }
        else
            inWork = false;
    }

    void OnDisable()
    {
        // The helper camera and its render texture are recreated in the next OnPreRender.
        DestroyImmediate(shaderCamera, true);
        DestroyImmediate(rTex, true);
    }

    void OnPreRender()
    {
        if (!enabled)
        {
            return;
        }

        if (shaderCamera == null)
        {
            shaderCamera = new GameObject(
                "ScreenFlashCamera",
                typeof(Camera)
            );

            // While disabled, the helper camera renders only through the explicit Render call
            // below.
            shaderCamera.camera.enabled = false;
            // DontSave keeps the helper out of saved scenes.
            shaderCamera.hideFlags = HideFlags.DontSave;

            shaderCamera.camera.transform.parent = camera.transform;
            

            // Settings are copied from the main camera first, so the lines after it override the
            // far plane, culling mask and background.
            shaderCamera.camera.CopyFrom(camera);
            shaderCamera.camera.farClipPlane = 600;
            shaderCamera.camera.cullingMask = -1;
            shaderCamera.camera.backgroundColor = new Color(1, 1, 1, 0);

            // Twice the screen size with a 16-bit depth buffer, for example 1280x720 gives
            // 2560x1440. It is created with the helper camera.
            rTex = new RenderTexture(Screen.width * 2, Screen.height * 2, 16);
            rTex.name = "flashTex";

            shaderCamera.camera.targetTexture = rTex;
            shaderCamera.camera.clearFlags = CameraClearFlags.Color;
        }

        // A new snapshot is taken only when a flash has started (blend above 0.1) and the previous
        // one has finished. For example, flash() sets blend to 1, which renders once and sets
        // inWork.
        if (blend > 0.1f && !inWork)
        {
            shaderCamera.camera.Render();
            inWork = true;
        }
    }

    
    void OnGUI()
    {
        
        // Drawing is skipped on slow frames longer than 0.06 seconds, below about 17 frames per
        // second.
        if (!enabled || !inWork || Time.deltaTime > 0.06f || rTex==null) return;
        GUI.depth = 3;

        if (Event.current.type.Equals(EventType.Repaint))
        {
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);
            Graphics.DrawTexture(rect, rTex, mat);
        }
    }
}
