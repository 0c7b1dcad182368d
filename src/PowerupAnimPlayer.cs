/*
 * Moves this effect toward the player every frame. Three seconds after its first Update, it marks
 * the current level's secret as found, stops its particles, grants the power named by powerUp to
 * both RalphController and CarryoverInfo, plays the Powerup sound and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerupAnimPlayer : MonoBehaviour
{

    public GameObject playerTarget { get; set; }

    public string powerUp;

    public float followPlayerSpeed = 0.2f;

    private bool gainStarted;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The step is followPlayerSpeed units per frame and is not scaled by deltaTime, so travel
        // speed depends on frame rate.
        transform.position = Vector3.MoveTowards(transform.position, playerTarget.transform.position, followPlayerSpeed);
        // The coroutine starts from the first Update rather than Start, and only once.
        if (!gainStarted)
        {
            gainStarted = true;
            StartCoroutine(WaitAnimationToGainPower(3f));
        }
    }

    IEnumerator WaitAnimationToGainPower(float cooldown)
    {
        yield return new WaitForSeconds(cooldown);

        //Found off-screen Mineral
        CarryoverInfo.Instance.levelDataList[CarryoverInfo.Instance.currentLevel].foundSecret = true;

        //Stop particle systems being emitted
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem p in particles)
        {
            p.Stop();
        }

        // Only push, crystal and magnet grant anything; other strings still mark the secret, play
        // the sound and destroy the effect.
        switch(powerUp)
        {
            case "push":
                playerTarget.GetComponent<RalphController>().GainPushPower();
                playerTarget.GetComponent<RalphController>().PowerUpFace();
                CarryoverInfo.Instance.hasPushPower = true;
                break;
            case "crystal":
                playerTarget.GetComponent<RalphController>().hasCrystalPower = true;
                playerTarget.GetComponent<RalphController>().PowerUpFace();
                CarryoverInfo.Instance.hasCrystalPower = true;
                break;
            case "magnet":
                playerTarget.GetComponent<RalphController>().hasMagnetPower = true;
                playerTarget.GetComponent<RalphController>().PowerUpFace();
                CarryoverInfo.Instance.hasMagnetPower = true;
                break;
        }

        CarryoverInfo.Instance.GetComponent<AudioManager>().Play("Powerup");

        Destroy(gameObject);
    }
}
