/*
 * When this moving platform hits an object tagged Destructible, it chooses how to break it by the
 * components the object has. A shaking platform is told to shake and destroy itself at once. Any
 * other target slows the platform to 0.75, and a coroutine waits half a second, removes the target
 * and restores the speed captured in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class DestroyPlatform : MonoBehaviour
{
    public Tilemap tilemap;
    private float baseSpeed;

    // Start is called before the first frame update
    void Start()
    {
        // Each delayed removal restores this value, so any speed change made after Start is
        // overwritten when a removal finishes.
        baseSpeed = GetComponent<MovePlatform>().speed;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {

        if (collision.gameObject.tag == "Destructible")
        {
            if (collision.gameObject.GetComponent<ShakePlatform1>() != null)
            {
                collision.gameObject.GetComponent<ShakePlatform1>().StartShake();
                collision.gameObject.GetComponent<ShakePlatform1>().DestroyThisNow();
            }
            else if (collision.gameObject.GetComponent<DestroyMe>() != null)
            {
                GetComponent<MovePlatform>().speed = 0.75f;
                StartCoroutine(DestroyRandomStuff(collision));
            }

            else
            {
                GetComponent<MovePlatform>().speed = 0.75f;
                StartCoroutine(DestroyTiles(collision.contacts));
            }
           
        }

     

    }

    IEnumerator DestroyTiles(ContactPoint2D[] contactPoints)
    {
        yield return new WaitForSeconds(0.5f);
        Vector3 hitPosition = Vector3.zero;

        foreach (ContactPoint2D hit in contactPoints)
        {
            // Steps 0.01 against the contact normal so that a point lying on a tile's edge still
            // maps to a cell.
            hitPosition.x = hit.point.x - 0.01f * hit.normal.x;
            hitPosition.y = hit.point.y - 0.01f * hit.normal.y;
            tilemap.SetTile(tilemap.WorldToCell(hitPosition), null);
        }
        GetComponent<MovePlatform>().speed = baseSpeed;
    }

    IEnumerator DestroyRandomStuff(Collision2D collision)
    {
        yield return new WaitForSeconds(0.5f);
        collision.gameObject.GetComponent<DestroyMe>().DestroyThis();
        GetComponent<MovePlatform>().speed = baseSpeed;
    }
}
