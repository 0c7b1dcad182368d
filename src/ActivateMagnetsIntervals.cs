/*
 * Once the player first enters the trigger, calls Activate on every listed magnet and repeats this
 * every 1.5 seconds with no end condition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivateMagnetsIntervals : MonoBehaviour
{
    public GameObject[] magnets;
    private bool doOnce;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && !doOnce)
        {
            // Keeps later player entries from starting a second loop alongside the first.
            doOnce = true;
            StartCoroutine(LoopMagnets());
        }
    }

    IEnumerator LoopMagnets()
    {
        foreach (GameObject obj in magnets)
        {
            obj.GetComponent<Magnet>().Activate();
        }
        yield return new WaitForSeconds(1.5f);
        // Each pass starts a fresh copy after its wait and then ends, so one copy runs at a time.
        StartCoroutine(LoopMagnets());
    }
}
