/*
 * Runs the intro cutscene. Without a checkpoint, Start plays the timeline, shows the robot and
 * hides the start canvas. With a checkpoint, the sprite is just hidden. Once the timeline stops
 * after starting, Update calls GotHitByEvilRobo every frame, and doOnce makes its sound and
 * knock-back impulse happen only once. Triggers named ForceAdd and ForceAdd2 add fixed impulses,
 * and KillRalphina destroys the object.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class Ralphina_Cinematic_start : MonoBehaviour
{
    public PlayableDirector director;
    bool gameStarted;
    public GameObject roboBoyo;
    public GameObject startCanvas;

    bool doOnce;

    [SerializeField]
    Vector2 force;

    private void Start()
    {
        if (CarryoverInfo.Instance.checkpointUsed)
        {
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            StartUpAnim();
        }

    }

    private void Update()
    {
        // The gameStarted check stops this from firing before the timeline has been started.
        if (director.state != PlayState.Playing && gameStarted)
        {
            GotHitByEvilRobo();
        }
    }

    public void GotHitByEvilRobo()
    {
        if (!doOnce)
        {
            Debug.Log("Afspil lyd");
            CarryoverInfo.Instance.audioManager.Play("Die");
            doOnce = true;

            GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
        }

    }

    public void StartUpAnim()
    {
        gameStarted = true;
        roboBoyo.SetActive(true);
        startCanvas.SetActive(false);
        director.Play();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
        }
    }



    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.name == "ForceAdd")
        {
            // ForceAdd gives a downward impulse of 8; ForceAdd2 gives a rightward impulse of 3.
            Vector2 push = new Vector2(0, -8);
            GetComponent<Rigidbody2D>().AddForce(push, ForceMode2D.Impulse);
        }
        if (collision.gameObject.name == "ForceAdd2")
        {
            Vector2 push = new Vector2(3, 0);
            GetComponent<Rigidbody2D>().AddForce(push, ForceMode2D.Impulse);
        }

        if (collision.gameObject.name == "KillRalphina")
        {
            Destroy(gameObject);
        }
    }
}
