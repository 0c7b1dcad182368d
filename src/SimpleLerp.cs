/*
 * Eases the object toward its start position plus offset once moveNow is set, and, when repeat is
 * set, back and forth between those two ends. Each frame it covers a fraction, speed times
 * deltaTime, of the remaining gap, so motion slows near each end. The forward flag tracks the
 * direction and flips using the position measured before the move.
 */
using UnityEngine;

public class SimpleLerp : MonoBehaviour
{
    private Vector2 startPos;
    public Vector2 offset;
    private Vector2 endPos;
    private Vector2 nowPos;
    public float speed = 0.1f;
    public bool moveNow;
    private bool forward = true;
    public bool repeat;

    // Use this for initialization
    void Start ()
    {
        startPos = transform.position;
        // The end point is fixed in Start, so later changes to offset have no effect.
        endPos = new Vector2(transform.position.x + offset.x, transform.position.y + offset.y);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Captured before this frame's move and used for the arrival checks below.
        nowPos = transform.position;
        
        if (moveNow == true && forward == true)
        {
            transform.position = Vector2.Lerp(transform.position, endPos, speed * Time.deltaTime);

            // Easing stops short of the point in float steps, so arriving means within 0.01.
            if (Vector2.Distance(nowPos, endPos) < 0.01f && repeat == true)
            {
                forward = false;
            }
        }
        if (moveNow == true && forward == false && repeat == true)
        {
            transform.position = Vector2.Lerp(transform.position, startPos, speed * Time.deltaTime);

            if (Vector2.Distance(nowPos, startPos) < 0.01f)
            {
                forward = true;
            }
        }
    }
}
