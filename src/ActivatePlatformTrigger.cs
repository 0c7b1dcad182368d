/*
 * On each player entry, either adds howMuch to the target's MovePlatform speed or clears its wait
 * flag.
 */
using UnityEngine;

public class ActivatePlatformTrigger : MonoBehaviour
{
    public GameObject platformToMove;
    public bool increaseSpeedInstead;
    public float howMuch;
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
        if (increaseSpeedInstead)
        {
            if (collision.gameObject.tag == "Player")
            {
                // Adds on every entry, so speed 1 with howMuch 0.5 becomes 2 after two entries.
                platformToMove.GetComponent<MovePlatform>().speed += howMuch;
            }
        }
        else
        {
            if (collision.gameObject.tag == "Player")
            {
                platformToMove.GetComponent<MovePlatform>().wait = false;
            }
        }
    }
}
