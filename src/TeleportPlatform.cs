/*
 * The first time a Player-tagged collider enters this trigger, moves another platform to the x and
 * y of teleportTo while keeping the platform's own z. doOnce blocks every later entry.
 */
using UnityEngine;

public class TeleportPlatform : MonoBehaviour
{
    public GameObject platformToTeleport;
    public Transform teleportTo;
    bool doOnce;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (doOnce == false)
        {
            if (collision.gameObject.tag == "Player")
            {
                doOnce = true;
                platformToTeleport.transform.position = new Vector3(teleportTo.transform.position.x, teleportTo.transform.position.y, platformToTeleport.transform.position.z);

            }
        }
    }
}
