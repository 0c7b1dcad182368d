/*
 * A floor button. The first time the player enters its trigger, it plays a sound, releases a
 * waiting platform, switches on a set of waterfalls, hides itself and starts a timed waterfall
 * sequence. Update picks the sprite from isDown every frame. The trigger handler sets isDown only
 * after ActivateButton runs, so the isDown check lets the first entry through and blocks every
 * later one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level5PlatformWaterfall : MonoBehaviour
{
    public Sprite[] sprites;
    SpriteRenderer render;

    public GameObject[] waterfallsToLoop;
    public GameObject[] waterFallsToTurnOn;
    public GameObject platformObject;

    public bool isDown;
    public bool stop;

    // Start is called before the first frame update
    void Start()
    {
        render = gameObject.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isDown)
        {
            render.sprite = sprites[1];
        }
        else
        {
            render.sprite = sprites[0];
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            Debug.Log("Activated");
            ActivateButton();
            isDown = true;

        }
    }

    public void ActivateButton()
    {
        if (isDown == false)
        {
            CarryoverInfo.Instance.audioManager.Play("ButtonPressed");
            platformObject.GetComponent<MovePlatform>().wait = false;
            foreach (GameObject fall in waterFallsToTurnOn)
            {
                fall.SetActive(true);
            }

            // With the collider and renderer off, the button no longer triggers or shows, though
            // Update keeps assigning sprites.
            GetComponent<PolygonCollider2D>().enabled = false;
            GetComponent<SpriteRenderer>().enabled = false;
            StartCoroutine(WaterLoop(1f));
        }
    }

    IEnumerator WaterLoop(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // With waitTime 1, the sequence first waits one second. Each pass then flashes waterfalls
        // 0 to 3 for a third of a second each, with one-second gaps and 1.5 s after the last, so a
        // pass takes about 5.8 s. waterfallsToLoop needs at least four entries.
        for (int i = 0; i < 3; i++)
        {
            waterfallsToLoop[0].SetActive(true);
            yield return new WaitForSeconds(waitTime / 3);
            waterfallsToLoop[0].SetActive(false);
            yield return new WaitForSeconds(waitTime);
            waterfallsToLoop[1].SetActive(true);
            yield return new WaitForSeconds(waitTime / 3);
            waterfallsToLoop[1].SetActive(false);
            yield return new WaitForSeconds(waitTime);
            waterfallsToLoop[2].SetActive(true);
            yield return new WaitForSeconds(waitTime / 3);
            waterfallsToLoop[2].SetActive(false);
            yield return new WaitForSeconds(waitTime);
            waterfallsToLoop[3].SetActive(true);
            yield return new WaitForSeconds(waitTime / 3);
            waterfallsToLoop[3].SetActive(false);
            yield return new WaitForSeconds(waitTime + 0.5f);
        }

        // After the three passes, the four waterfalls come on one second apart and stay on.
        waterfallsToLoop[0].SetActive(true);
        yield return new WaitForSeconds(waitTime);
        waterfallsToLoop[1].SetActive(true);
        yield return new WaitForSeconds(waitTime);
        waterfallsToLoop[2].SetActive(true);
        yield return new WaitForSeconds(waitTime);
        waterfallsToLoop[3].SetActive(true);
        yield return new WaitForSeconds(waitTime);
    }
}
