using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoController : MonoBehaviour
{
    [SerializeField] float timeout;
    [SerializeField] RawImage target;
    [SerializeField] Image overlayImage;

    /// <summary>
    /// Idle is measured from here; only mouse movement and mouse buttons reset it, never the
    /// keyboard.
    /// </summary>
    float lastActivityTime;
    Vector3 mousePos;
    VideoPlayer vPlayer;
    Color whiteAlpha;
    Color lerpedColor = Color.white;

    // Start is called before the first frame update
    void Start()
    {
        vPlayer = GetComponent<VideoPlayer>();
        lastActivityTime = Time.time;
        target.color = Color.clear;
        overlayImage.color = whiteAlpha;
        whiteAlpha = new Color(1f, 1f, 1f, 0f);
        vPlayer.Stop();
        // Prepare loads the clip ahead so a later Play can start without a load delay.
        vPlayer.Prepare();
    }

    // Update is called once per frame
    void Update()
    {
        if (vPlayer.isPlaying)
        {
            //Set lerp color
            lerpedColor = Color.Lerp(Color.white, whiteAlpha, Mathf.PingPong(Time.time, 1.4f));
            overlayImage.color = lerpedColor;
        }

        //Turn on the video if there is no input detected
        if (IsIdle() && !vPlayer.isPlaying)
        {
            target.color = Color.white;
            overlayImage.color = Color.white;
            Cursor.visible = false;
            vPlayer.Play();
        }
        //Turn off the video if there is input detected
        else if (!IsIdle() && vPlayer.isPlaying)
        {
            target.color = Color.clear;
            overlayImage.color = whiteAlpha;
            Cursor.visible = true;
            vPlayer.Stop();
            // Stop rewinds the clip; it is prepared again for the next idle period.
            vPlayer.Prepare();
        }

        //If the mouse moves any amount, count it as input
        if ((mousePos - Input.mousePosition).magnitude > 5)
        {
            ReportAction();
        }

        //If the mouse is pressed, count it as input
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            ReportAction();
        }

        //Update stored mouse position
        mousePos = Input.mousePosition;
    }

    void ReportAction()
    {
        lastActivityTime = Time.time;
    }

    public void Unload()
    {
        vPlayer.Stop();
    }

    //helper function to determine if idle for long enough
    public bool IsIdle()
    {
        return (Time.time - lastActivityTime) > timeout;
    }
}
