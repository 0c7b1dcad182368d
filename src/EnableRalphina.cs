/*
 * Activates the assigned object the first time a Player-tagged collider enters this trigger;
 * doOnce stops later entries from doing it again.
 */
using UnityEngine;

public class EnableRalphina : MonoBehaviour
{
    public GameObject ralphina;
    private bool doOnce;

    void Start()
    {
        
    }


    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && doOnce == false)
        {
            doOnce = true;
            ralphina.SetActive(true);
        }
    }
}
