/*
 * Keeps a camera rig centred on a target and zooms its cameras with the target's speed. Start
 * collects every child of the Main Camera child and records its orthographic size. LateUpdate
 * reads the target's averageVelocityVector from RalphController and eases Camera.main and each sub
 * camera toward a zoomed size. That size comes from a manual amount set by ZoomOut, or from the
 * target's speed while autoZoom is on. It then SmoothDamps the rig so the target sits at the view
 * centre. ZoomOut turns manual zoom on and auto zoom off, and ZoomIn does the reverse.
 */
using UnityEngine;

public class SmoothFollow2D : MonoBehaviour
{
    private float dampTime = 0.02f;
    private Vector3 velocity = Vector3.zero;
    public Transform target;
    private Camera[] subCamList;
    private float[] originalOrthoSize;
    private float cameraChangeSpeed = 7f;
    private float offsetSpeed = 0.45f;
    private float cameraClamp = 5f;
    private float velocityX;
    private float velocityY;
    private float borderX;
    private float borderY;
    private bool firstOver;
    private Vector3 ralphVelocity = Vector3.zero;
    private Vector3 borderVelocity = Vector3.zero;
    private Vector3 offSetVelocity = Vector3.zero;
    private bool firstOverY;
    private bool firstOverX;
    private float manualZoomOutAmount;
    public bool doZoom;
    public bool autoZoom = true;

    public void ZoomOut(float zoomAmount)
    {
        manualZoomOutAmount = zoomAmount;
        doZoom = true;
        autoZoom = false;
    }

    public void ZoomIn()
    {
        doZoom = false;
        autoZoom = true;
    }

    // Use this for initialization
    void Start()
    {
        // Sub cameras are the children of the child named Main Camera; each needs a Camera
        // component, and originalOrthoSize shares their indices.
        Transform mainCamera = transform.Find("Main Camera");

        subCamList = new Camera[mainCamera.childCount];
        originalOrthoSize = new float[mainCamera.childCount];

        for (int i = 0; i < mainCamera.childCount; i++)
        {
            Camera subCam = mainCamera.GetChild(i).GetComponent<Camera>();
            subCamList[i] = subCam;
            originalOrthoSize[i] = subCam.orthographicSize;
        }

    }

    void LateUpdate()
    {
        // Nothing moves or zooms while target is unset.
        if (target)
        {
            ralphVelocity = target.GetComponent<RalphController>().averageVelocityVector;
            Vector3 point = Camera.main.WorldToViewportPoint(target.position);

            if (doZoom)
            {
                // Eases toward base size 5 plus the manual amount at rate 2 per second; sub
                // cameras use their own recorded base sizes plus the same amount.
                Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 5f + manualZoomOutAmount, 2f * Time.deltaTime);

                for (int i = 0; i < subCamList.Length; i++)
                {
                    subCamList[i].orthographicSize = Mathf.Lerp(subCamList[i].orthographicSize, originalOrthoSize[i] + manualZoomOutAmount, 2f * Time.deltaTime);
                }
            }

            if (autoZoom)
            {
                // Only speeds above 11.5 zoom out, by speed / 8: at speed 16 the target size is 5
                // + 2 = 7. Below that, sizes ease back to their bases at half the rate.
                if (ralphVelocity.magnitude > 11.5f)
                {
                    Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 5f + ralphVelocity.magnitude / 8f, 2f * Time.deltaTime);

                    for (int i = 0; i < subCamList.Length; i++)
                    {
                        subCamList[i].orthographicSize = Mathf.Lerp(subCamList[i].orthographicSize, originalOrthoSize[i] + ralphVelocity.magnitude / 8f, 2f * Time.deltaTime);
                    }

                }
                else
                {
                    Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, 5f, 1f * Time.deltaTime);

                    for (int i = 0; i < subCamList.Length; i++)
                    {
                        subCamList[i].orthographicSize = Mathf.Lerp(subCamList[i].orthographicSize, originalOrthoSize[i], 1f * Time.deltaTime);
                    }
                }
            }

            // On the first frame the x speed exceeds cameraChangeSpeed, that speed is latched as
            // borderX, and velocityX then eases toward the excess over it. Crossing at 8 and later
            // reaching 12 gives 4. Dropping back below the threshold eases velocityX to 0 and
            // clears the latch. The y axis works the same way.
            if (Mathf.Abs(ralphVelocity.x) > cameraChangeSpeed)
            {
                if (firstOverX == false)
                {
                    borderX = ralphVelocity.x;
                    firstOverX = true;
                }
                velocityX = Mathf.Lerp(velocityX, ralphVelocity.x - borderX, 6f * Time.deltaTime);
            }
            else
            {
                velocityX = Mathf.Lerp(velocityX, 0, 4f * Time.deltaTime);
                firstOverX = false;
            }

            if (Mathf.Abs(ralphVelocity.y) > cameraChangeSpeed)
            {
                if (firstOverY == false)
                {
                    borderY = ralphVelocity.y;
                    firstOverY = true;
                }
                velocityY = Mathf.Lerp(velocityY, ralphVelocity.y - borderY, 6f * Time.deltaTime);
            }
            else
            {
                velocityY = Mathf.Lerp(velocityY, 0, 4f * Time.deltaTime);
                firstOverY = false;
            }

            offSetVelocity = new Vector2(velocityX, velocityY);

            Vector2 clampedOffSetVelocity = offSetVelocity * offsetSpeed;

            clampedOffSetVelocity = Vector2.ClampMagnitude(clampedOffSetVelocity, cameraClamp);

            // Offset from the world point at the view centre, at the target's depth, to the
            // target; adding it to the rig's position centres the target.
            Vector3 delta = target.position - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));

            Vector3 destination = transform.position + delta;
                
                
            // With a smoothTime of 0.02 seconds the rig catches up almost immediately.
            transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
        }
    }
}
