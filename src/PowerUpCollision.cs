/*
 * On first player contact, plays the Collected animation and after 0.7 seconds spawns the
 * gain-power effect aimed at that player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpCollision : MonoBehaviour
{
    public GameObject gainPowerParticleAnimation;
    bool isBroken;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            if (isBroken)
            {
                return;
            }

            // Set before the delay, so later contacts during the animation start no second
            // coroutine.
            isBroken = true;
            GetComponent<Animator>().SetTrigger("Collected");
            StartCoroutine(GainPowerDelayed(0.7f, other.gameObject));
        }
    }

    IEnumerator GainPowerDelayed(float delay, GameObject player)
    {
        yield return new WaitForSeconds(delay);

        GameObject animation = Instantiate(gainPowerParticleAnimation, transform.position, transform.rotation);
        // The spawned effect follows this target in every Update.
        animation.GetComponent<PowerupAnimPlayer>().playerTarget = player;
    }
}
