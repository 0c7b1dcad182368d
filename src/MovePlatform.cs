/*
 * Moves the Rigidbody2D along direction every physics step, starting after delayAmount seconds or,
 * when enableOnPlayerTouch is set, once the player collides with it. Entering an edge-tagged
 * trigger either teleports it, stops it, or pauses it and then reverses it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovePlatform : MonoBehaviour
{
    public float speed = 1;
    public Vector2 direction;

    private Rigidbody2D rb;

    public bool enableOnPlayerTouch;
    private bool startMovement;
    private bool reverse;
    public bool stopAtFirstEdge;
    public Transform teleportTo;
    public bool doTeleport;
    public bool wait;
    public bool excludeOtherPlatforms;
    public float waitBetweenCollisionsTime;
    private bool canCollide;

    public float delayAmount;

    private bool enabledByPlayer;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(DelayActivate());
    }

    private void FixedUpdate()
    {
        //If enabled by player touch, enddelayed to ok, and wait not active
        if (enableOnPlayerTouch && enabledByPlayer && !wait)
        {
            rb.MovePosition(rb.position + direction * speed * Time.fixedDeltaTime);
        }
        else if (startMovement && !wait && !enableOnPlayerTouch)
        {
            rb.MovePosition(rb.position + direction * speed * Time.fixedDeltaTime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Re-armed every frame, so only the first edge trigger between two frames is handled and
        // one crossing cannot flip direction twice.
        canCollide = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "edge" && canCollide)
        {
            canCollide = false;
            if (doTeleport)
            {
                transform.position = teleportTo.position;
                return;
            }

            // Runs after canCollide is cleared, so an ignored platform edge still blocks other
            // edges until the next frame.
            if (excludeOtherPlatforms && collision.gameObject.GetComponent<MovePlatform>() != null)
            {
                return;
            }

            if (stopAtFirstEdge)
            {
                // Nothing clears wait on this path, so the platform stays stopped.
                wait = true;
                return;
            }

            wait = true;
            StartCoroutine(Wait(waitBetweenCollisionsTime));
        }
    }

    IEnumerator Wait(float seconds)
    {
        // wait stays true for the whole pause; afterwards movement resumes the opposite way, e.g.
        // (1,0) becomes (-1,0).
        yield return new WaitForSeconds(seconds);
        wait = false;
        direction = -direction;
    }

    IEnumerator DelayActivate()
    {
        yield return new WaitForSeconds(delayAmount);
        startMovement = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Ignored while waiting, and enabledByPlayer is never reset, so a single touch keeps the
        // platform moving.
        if (enableOnPlayerTouch && !wait && collision.gameObject.tag == "Player")
        {
            enabledByPlayer = true;
        }
    }
}
