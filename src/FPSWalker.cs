/*
 * Drives a first-person rig from keyboard, mouse and scroll input. Each Update turns input into a
 * local move vector and a yaw offset, applies the yaw to the body on top of originalRotation and
 * the pitch to the child camera, and moves through the CharacterController with a downward pull
 * unless the rig has been lifted. While input is active, the camera's far clip plane follows the
 * frame time. Viewpoints are Vector4 entries (x, y, z position, w yaw in degrees) that
 * setViewpoint applies in turn, cycling through the array. The Pause key switches to an idle
 * auto-rotation that skips all movement input.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CharacterController))]
public class FPSWalker : MonoBehaviour
{
    float sensitivityX = 7F;
    float sensitivityY = 15F;


    float minimumX = -360F;
    float maximumX = 360F;

    float minimumY = -90F;
    float maximumY = 60F;
    public float rotationX = 0f;
    public float rotationY = 0f;
    public Quaternion originalRotation;

    /// <summary>
    /// Default single viewpoint: position (5, 0, 5) with yaw 222 degrees; Start and reset fall back
    /// to this array.
    /// </summary>
    Vector4[] startVPs = { new Vector4(5, 0, 5, 222) };
    float overallspeed = 6;
    float mouseDensity = 2;
    float gravity = 100;
    Vector4[] viewpoints;

    Vector3 moveDirection = Vector3.zero;
    bool grounded = false;
    CharacterController controller;
    /// <summary>
    /// Static so the static projection helper below can reach it; Start assigns the first Camera
    /// found under this object.
    /// </summary>
    public static Camera mainCam;
    bool isUp = false;
    Vector3 mPosOnDown = Vector3.zero;
    GameObject bgrCube;
    /// <summary>
    /// dblClickCounter measures the time since the Vertical axis was released. dblSpeed multiplies
    /// key movement and grows with each quick re-press.
    /// </summary>
    float dblClickCounter = 0;
    int dblSpeed = 1;
    /// <summary>
    /// Frames slower than this shrink the far clip plane, and faster frames grow it.
    /// </summary>
    float maxdeltatime = 0.0667f; //15 frames per second
    float minLodDist = 12f;
    float maxLodDist = 33f;

    public void Start()
    {

        controller = GetComponent<CharacterController>();
        mainCam = GetComponentInChildren<Camera>();
        viewpoints = startVPs;
        // The viewpoints array must be assigned before this call, because setViewpoint indexes it.
        setNextViewPoint();


        // Make the rigid body not change rotation
        if (rigidbody)
        {
            rigidbody.freezeRotation = true;
        }
        rotationX = 0;
        rotationY = 0;
        bgrCube = GameObject.Find("BgrCube");
        // Requires an object named BgrCube in the scene; otherwise this access throws and Start
        // stops here.
        bgrCube.renderer.enabled = false;
    }

    /// <summary>
    /// Sets the clamp range for the far clip plane, e.g. i = 2 gives 20 to 50 and i = 1 gives 10 to
    /// 25.
    /// </summary>
    public void setPerformance(int i)
    {
        minLodDist = 10 * i;
        maxLodDist = minLodDist + i * 15;
    }

    void Update()
    {
        //while the camera moves, the far clip plane follows the frame rate; otherwise it is reset
        if (Input.anyKey || doAutoRotate || Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // Signed square of the frame-time margin in hundredths of a second. At 30 fps (dt
            // 0.0333), i is about 3.3 and the plane grows by about 11. At 10 fps (dt 0.1), i is
            // about -3.3 and it shrinks by about 11, then the clamp applies.
            float i = maxdeltatime - Time.deltaTime;
            i *= 100;
            mainCam.farClipPlane += i * i * (i < 0 ? -1 : 1);
            mainCam.farClipPlane = Mathf.Clamp(mainCam.farClipPlane, minLodDist, maxLodDist);
        }
        else { 
                  
            // 100 lies outside the default 12 to 33 range, so the first moving frame clamps it
            // back into range.
            mainCam.farClipPlane = 100;
        }
        
        if (Input.GetKeyDown(KeyCode.Pause))
        {
            doAutoRotate = !doAutoRotate;
        }
        if (doAutoRotate)
        {
            autoRotate();
        }
        else
        {
            if ((Input.GetMouseButtonDown(0) && !Zentrale.guiIsActive) || Input.GetMouseButtonDown(2))
            {
                // Drag origin for both left and middle dragging; diff below is measured from here.
                mPosOnDown = Input.mousePosition;
            }


            if ((!Zentrale.guiIsActive && Input.GetMouseButtonUp(0)) || ((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) && (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow))))
            {
                // Commits the current yaw as the new base heading and zeroes the offset, so the
                // next drag starts from where the last one ended.
                originalRotation = transform.localRotation;
                rotationX = 0;
            }


            Vector3 diff = Input.mousePosition - mPosOnDown;

            Vector3 moveDirection = Vector3.zero;
            bool hasUsedMouse = false;

            float speedFactor = (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)) ? 1.3f : 0.3f;
            // Double-tap tracking. While Vertical is released, the counter grows up to 0.5 s. A
            // press while it lies in (0, 0.5) raises dblSpeed and restarts the counter. An idle
            // gap past 0.5 s pins it at 1 and drops dblSpeed to 1. Any other press resets it to 0.
            // Example: release, press 0.2 s later, and dblSpeed becomes 2.
            if (Input.GetAxisRaw("Vertical") == 0 && dblClickCounter <= 0.5f)
            {
                dblClickCounter += Time.deltaTime;
            }
            else if (dblClickCounter < 0.5f && dblClickCounter > 0)//if second (double)click
            {
                dblSpeed++;
                dblClickCounter = 0;
            }
            else if (Input.GetAxisRaw("Vertical") == 0 && dblClickCounter >= 0.5f)//if happened, after one click
            {
                dblClickCounter = 1;
                dblSpeed = 1;
            }
            else//destroy value
            {
                dblClickCounter = 0;
            }
            if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
            {
                // With Ctrl held, Horizontal turns the rig by 4 × speedFactor degrees per frame
                // instead of strafing.
                rotationX += Input.GetAxisRaw("Horizontal") * 4 * speedFactor;
                moveDirection += new Vector3(0, 0, Input.GetAxisRaw("Vertical") * speedFactor * dblSpeed);
            }

            else if (!Zentrale.guiIsActive)
            {

                Vector3 m = new Vector3(Input.GetAxisRaw("Horizontal") * dblSpeed * speedFactor, 0, Input.GetAxisRaw("Vertical") * dblSpeed * speedFactor);
                moveDirection += m;
                if (m.sqrMagnitude != 0)
                {
                    if (Input.GetMouseButton(0))
                    {
                        // Key movement plus left drag sets absolute angles from the drag offset,
                        // e.g. a 100 px horizontal drag gives a yaw of 20 degrees.
                        rotationX = diff.x / 5;
                        rotationY = diff.y / 10;
                        if (Mathf.Abs(diff.y) < 50)
                        {
                            rotationY *= 0.9f;
                        }
                    }

                    // Set whenever keys moved the rig, so the drag-to-walk branch below is skipped
                    // that frame.
                    hasUsedMouse = true;
                }
            }
            if (!hasUsedMouse && Input.GetMouseButton(0) && !Zentrale.guiIsActive)
            {
                // Dragging without keys walks forward or back, e.g. 150 px up gives 1.5, limited
                // to ±2 before the speed scaling.
                moveDirection += new Vector3(0, 0, Mathf.Clamp(diff.y / 100, -2, 2));
                rotationX = diff.x / 5;
                if (Mathf.Abs(diff.y) > 50)
                {
                    rotationY *= 0.9f;
                }
            }
            else if (Input.GetMouseButton(2) && !Zentrale.guiIsActive)
            {
                // Middle drag pans sideways opposite to the horizontal mouse motion and forward or
                // back with the vertical motion.
                moveDirection += new Vector3(-Input.GetAxis("Mouse X"), 0, Input.GetAxis("Mouse Y"));
            }
            if (!Zentrale.guiIsActive)
            {
                rotationY += Input.GetAxis("Mouse ScrollWheel") / 0.5f;

            }

            // Pitch stays within -90 to 60 degrees; yaw uses ±360, so only the one-turn wrap in
            // ClampAngle applies to it.
            rotationY = ClampAngle(rotationY, minimumY, maximumY);
            Quaternion xQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);

            rotationX = ClampAngle(rotationX, minimumX, maximumX);
            Quaternion yQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);

            // Yaw is an offset from originalRotation, not an absolute heading.
            transform.localRotation = originalRotation * yQuaternion;

            // Converted to world space after the yaw is set, so forward follows the new heading.
            moveDirection = transform.TransformDirection(moveDirection);
            moveDirection *= overallspeed;

            //set rotation of BgrCube (boundary sybmbol) towards center
            if (bgrCube.active)
            {
                bgrCube.transform.localRotation = Quaternion.Euler(270, -transform.localEulerAngles.y, 0);
            }
            if (Input.GetKey(KeyCode.PageUp))
            {
                // The PageUp lift latches isUp, so gravity stays off after the key is released.
                moveDirection.y = 300 * Time.deltaTime * speedFactor; isUp = true;
            }
            else if (isUp)//stop movin when air button is released
            {
                moveDirection.y = 0f;
            }

            //if player wants to come back down he presses PageDown
            if (Input.GetKeyDown(KeyCode.PageDown))
            {
                isUp = false;
            }
            // Downward pull applies only while not lifted; PageDown clears the latch.
            if (!isUp) { moveDirection.y -= 300 * Time.deltaTime; }
            controller.Move(moveDirection * Time.deltaTime);
            // Pitch goes on the camera only, so the body and its move direction stay level.
            mainCam.transform.localRotation = xQuaternion;
        }

    }
    /// <summary>
    /// Auto-rotation heading in degrees. It keeps growing and is not derived from the current
    /// heading.
    /// </summary>
    float angle = 0;
    bool doAutoRotate = false;
    /// <summary>
    /// Let Player Rotate when idling
    /// </summary>
    public void autoRotate()
    {
        angle += 6 * Time.deltaTime;
        transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
        // Keeping originalRotation in sync lets normal control resume from the rotated heading.
        originalRotation = transform.localRotation;
    }

    public void setViewpoints(Vector4[] vp)
    {
        // Restarts the sequence, so the next setViewpoint uses the first entry of vp.
        vpCounter = 0;
        viewpoints = vp;
    }
    int vpCounter = 0;

    /// <summary>
    /// Set viewpoint only if second viewpointsetting is going to happen
    /// </summary>
    internal void setFirstViewPoint()
    {

        StartCoroutine(setViewpoint());
    }
    /// <summary>
    /// Set viewpoint only if there are more than one viewpoint
    /// </summary>
    public void setNextViewPoint()
    {
        // Needs an object named Main Camera with a CamScreenFlash component whenever edit mode is
        // off.
        if (!Zentrale.inEditMode) GameObject.Find("Main Camera").GetComponent<CamScreenFlash>().flash(1f, 0.1f);

        StartCoroutine(setViewpoint());
    }
    IEnumerator setViewpoint()
    {

        mainCam.transform.localEulerAngles = Vector3.zero;
        // An empty viewpoints array throws here.
        Vector4 vp = viewpoints[vpCounter];
        transform.position = new Vector3(vp.x, vp.y, vp.z);

        transform.localRotation = Quaternion.AngleAxis(vp.w, Vector3.up);
        originalRotation = transform.localRotation;
        rotationX = 0;
        //now wait for the frame to be fully rendered by unity to do translations on the objects
        yield return new WaitForEndOfFrame();
        RaycastHit hit;
        isUp = !Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 1);
        Debug.Log("isUp " + isUp + " orig " + transform.position);

        // Advances with wrap-around, e.g. with three viewpoints: 0, 1, 2, 0.
        if (vpCounter < viewpoints.Length - 1) vpCounter++;
        else vpCounter = 0;
    }

    internal Vector4[] getViepoints()
    {
        return viewpoints;
    }

    public Vector3 getPosition()
    {
        return transform.position;
    }
    public void reset()
    {
        // Does not move the rig; the next setViewpoint call goes to the default viewpoint.
        vpCounter = 0;
        viewpoints = startVPs;
        mainCam.transform.localEulerAngles = Vector3.zero;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Unwraps only one turn, e.g. 400 becomes 40 and -370 becomes -10, before clamping.
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
    static float currLookUp = 0;
    static float camViewAngle = 0.09f;
    /// <summary>
    /// Shifts the frustum vertically. lookUp 3 becomes 0.03. With a 1080 × 1920 screen, top = 0.09
    /// × 0.5625 + 0.03 ≈ 0.081 and bottom ≈ -0.021. Returns 3 inside the ±0.05 limit and 0.5 at the
    /// limit.
    /// </summary>
    static float setPerspectiveOffCenter(float lookUp)
    {

        float aspectRatio = (float)Screen.height / (float)Screen.width;
        lookUp *= 0.01f;
        lookUp = Mathf.Clamp(lookUp, -0.05f, 0.05f);
        float top = camViewAngle * aspectRatio + lookUp;
        float bottom = -camViewAngle * aspectRatio + lookUp;
        mainCam.projectionMatrix = PerspectiveOffCenter(-camViewAngle, camViewAngle, bottom, top,
                mainCam.nearClipPlane, mainCam.farClipPlane);
        return Mathf.Abs(lookUp) < 0.05f ? 3f : 0.5f;
    }



    /// <summary>
    /// Builds an OpenGL-style glFrustum projection from near-plane extents, so left/right and
    /// bottom/top may be asymmetric.
    /// </summary>
    static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = 2.0F * near / (right - left);
        float y = 2.0F * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0F * far * near) / (far - near);
        float e = -1.0F;
        return new Matrix4x4()
        {
            [0, 0] = x,
            [0, 1] = 0,
            [0, 2] = a,
            [0, 3] = 0,
            [1, 0] = 0,
            [1, 1] = y,
            [1, 2] = b,
            [1, 3] = 0,
            [2, 0] = 0,
            [2, 1] = 0,
            [2, 2] = c,
            [2, 3] = d,
            [3, 0] = 0,
            [3, 1] = 0,
            [3, 2] = e,
            [3, 3] = 0
        };
    }
}
