using UnityEngine;

/// <summary>
/// The pull Ralph falls by: each physics step pushes the body by force along currentDirection. A
/// magnet's Pull turns the direction while it lasts; without one it is down again.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class Gravity : MonoBehaviour
{
    public float force = 15f;
    public Vector2 currentDirection = Vector2.down;

    Rigidbody2D rb;
    Vector2 pullDirection;
    int pullFrame = -10;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        // Magnets pull from Update, so a pull made last frame still holds for this frame's steps.
        currentDirection = Time.frameCount - pullFrame <= 1 ? pullDirection.normalized : Vector2.down;
        rb.AddForce(currentDirection * force * rb.mass, ForceMode2D.Force);
    }

    public void Pull(Vector2 direction)
    {
        pullDirection = direction;
        pullFrame = Time.frameCount;
    }
}
