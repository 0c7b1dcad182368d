/*
 * When a Player-tagged collider enters, the linked platform is set to player-touch mode and stops
 * waiting.
 */
using UnityEngine;

public class EnableMovePlatform : MonoBehaviour
{
    public MovePlatform movePlatform;


    void Start()
    {
        
    }


    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            movePlatform.enableOnPlayerTouch = true;
            movePlatform.wait = false;
        }
    }
}
