/*
 * Jiggles a platform in place through a fixed pattern of six offsets, repeating until stopShake is
 * set. ShakeThis applies each step and waits shakeInterval, then waits shakeWaitAtEnd and starts a
 * fresh copy of itself. Start begins this unless stopAutoShake is set, and StartShake begins it on
 * request. The first Player collision sets stopShake one second later, and DestroyThisNow removes
 * the object after 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShakePlatform1 : MonoBehaviour
{
    public float shakeInterval = 0.1f;
    public float leftRightShake = 0.08f;
    public float upDownShake = 0.1f;
    public float shakeWaitAtEnd;
    public bool stopShake;
    public bool stopAutoShake;
    private bool doOnce;

    void Start()
    {
        if (stopAutoShake == false)
        {
            StartCoroutine(ShakeThis());
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Calling this while a cycle is running starts a second, overlapping chain.
    /// </summary>
    public void StartShake()
    {
        StartCoroutine(ShakeThis());
    }

    public void DestroyThisNow()
    {
        StartCoroutine(DestroyThis());
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player" && doOnce == false)
        {
            doOnce = true;
            StartCoroutine(StopShake());
        }
    }

    IEnumerator ShakeThis()
    {
        // stopShake is checked only at the start of a cycle, so a cycle in progress finishes and
        // the platform comes back to its rest position.
        if (stopShake == false)
        {
            // In units of the offsets the six steps are +1, -1, -1, +1, -1, +1, which sum to zero,
            // so each cycle ends where it began; keep them balanced when editing.
            transform.position += new Vector3(leftRightShake, upDownShake, 0);
            yield return new WaitForSeconds(shakeInterval);

            transform.position += new Vector3(-leftRightShake, -upDownShake, 0);
            yield return new WaitForSeconds(shakeInterval);

            transform.position += new Vector3(-leftRightShake, -upDownShake, 0);
            yield return new WaitForSeconds(shakeInterval);

            transform.position += new Vector3(leftRightShake, upDownShake, 0);
            yield return new WaitForSeconds(shakeInterval);

            transform.position += new Vector3(-leftRightShake, -upDownShake, 0);
            yield return new WaitForSeconds(shakeInterval);

            transform.position += new Vector3(leftRightShake, upDownShake, 0);
            yield return new WaitForSeconds(shakeWaitAtEnd);
            StartCoroutine(ShakeThis());
        }
    }

    IEnumerator StopShake()
    {
        yield return new WaitForSeconds(1);
        stopShake = true;
    }

    IEnumerator DestroyThis()
    {
        yield return new WaitForSeconds(0.1f);
        Destroy(this.gameObject);
    }
}
