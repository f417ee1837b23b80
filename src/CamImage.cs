/*
 * Places an overlay image on the GUI at a chosen corner or the centre, with an offset, and can
 * blit an underlay texture before the camera renders. The initialize coroutine waits for the end
 * of a frame, takes the web scale when Zentrale.isWeb is set, then sizes and positions the
 * overlay. Both drawing paths run only while ready is true.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class CamImage : MonoBehaviour
{
    private float scale = 1;
    private Material mat=new Material(Shader.Find("VertexLit"));

    public Vector2 Offset = Vector2.zero;
    /// <summary>
    /// This is a scaled copy of the public Offset, made in initialize.
    /// </summary>
    private Vector2 offset = Vector2.zero;

    public Texture OverlayImage
    {
        get
        {
            return overlayImage;
        }

        set
        {
            overlayImage = value;
            // Setting a new image reruns initialize, which recomputes its size and position.
            StartCoroutine(initialize());
        }
    }

    public Texture UnderlayImage
    {
        get
        {
            return underlayImage;
        }

        set
        {
            underlayImage = value;
            // The camera is looked up the first time and cached.
            if (cam == null)
                cam = camera;
            // With an underlay, only depth is cleared, so the color blitted in OnPreRender stays.
            if (value == null)
                cam.clearFlags = CameraClearFlags.SolidColor;
            else
                cam.clearFlags = CameraClearFlags.Depth;
        }
    }

    public float Scale
    {
        get
        {
            return scale;
        }

        set
        {
            scale = value;
            // This updates the image size only; position and offset keep their earlier values
            // until initialize or setDirection runs.
            setOverlayImgScale(value);
        }
    }

    private void Awake()
    {
        StartCoroutine(initialize());
    }

    public IEnumerator initialize()
    {
        yield return new WaitForEndOfFrame();
        if (underlayImage != null)
        {
            // This only logs when clear flags were not switched to Depth.
            if (camera.clearFlags != CameraClearFlags.Depth)
                Debug.Log("!!!!!!!!!!!! underlayImage !!!!!!!!!!!!!!!");
        }
        if (Zentrale.isWeb)
            scale = Zentrale.webScale;

        if (overlayImage != null)
        {
            yield return new WaitForEndOfFrame();
            setOverlayImgScale(scale);
            offset = this.Offset;
            // For example, an Offset of (10, 20) at scale 0.5 becomes (5, 10).
            offset *= scale;
            setDirection();
        }
    }

    private void OnEnable()
    {
        if (Application.isEditor)
            StartCoroutine(initialize());
    }

    private void setOverlayImgScale(float scale)
    {
        // overlayImage must be set here; on null this throws.
        imgDim = new Vector2(overlayImage.width, overlayImage.height);
        imgDim *= scale;
    }

    private float xPos, yPos;
    private Vector2 imgDim;
    public enum Direction
    {
        TopLeft,
        TopRight,
        BottonLeft,
        BottonRight,
        Centred
    }
    public Direction dir;
    private Camera cam;
    public bool ready;

    public void setDirection()
    {
        switch (dir)
        {
            case Direction.TopLeft:
                xPos = 0;
                yPos = 0;
                break;
            case Direction.TopRight:
                // For example, a 1280-wide screen and a 200-wide image give xPos 1080.
                xPos = Screen.width - imgDim.x;
                yPos = 0;
                break;
            case Direction.BottonLeft:
                xPos = 0;
                yPos = Screen.height - imgDim.y;
                break;
            case Direction.BottonRight:
                xPos = Screen.width - imgDim.x;
                yPos = Screen.height - imgDim.y;
                break;
            case Direction.Centred:
                // With the same sizes, Centred gives xPos (1280 - 200) / 2 = 540.
                xPos = (Screen.width - imgDim.x) / 2;
                yPos = (Screen.height - imgDim.y) / 2;
                break;
        }
    }

    void OnPreRender()
    {
        if (underlayImage != null && ready)
        {
            // A null destination blits to the current render target before the scene is drawn.
            Graphics.Blit(underlayImage, null);
        }
    }

    public Texture overlayImage;
    public Texture underlayImage;
    void OnGUI()
    {
        if (!ready) return;

        if (overlayImage != null)
        {
            if (Event.current.type.Equals(EventType.Repaint))
            {
                Rect rect = new Rect(xPos + offset.x, yPos + offset.y, imgDim.x, imgDim.y);
                // ScaleAndCrop fills the rect while keeping the aspect ratio, cropping any excess.
                // The final argument enables alpha blending.
                GUI.DrawTexture(rect, overlayImage, ScaleMode.ScaleAndCrop, true);
            }
        }
    }
}
